using System.Collections.Generic;

/// <summary>
/// The history of one value as the times at which it changed, in time order.
/// </summary>
public class ValueChangeTracker<T>
{
    readonly T initialValue;
    readonly List<float> changeTimes = new List<float>();
    readonly List<T> changeValues = new List<T>();

    public ValueChangeTracker(T initialValue)
    {
        this.initialValue = initialValue;
    }

    /// <summary>
    /// Drops the changes recorded after that time, then adds the value unless it is already the
    /// one in force.
    /// </summary>
    public void AddChange(float time, T value)
    {
        RemoveToTime(time);
        if (!EqualityComparer<T>.Default.Equals(GetValue(time), value))
        {
            changeTimes.Add(time);
            changeValues.Add(value);
        }
    }

    /// <summary>
    /// The value of the last change at or before that time, or the initial value.
    /// </summary>
    public T GetValue(float time)
    {
        for (int i = changeTimes.Count - 1; i >= 0; i--)
        {
            if (changeTimes[i] <= time)
            {
                return changeValues[i];
            }
        }
        return initialValue;
    }

    /// <summary>
    /// Drops every change after that time.
    /// </summary>
    public void RemoveToTime(float time)
    {
        int count = changeTimes.Count;
        while (count > 0 && changeTimes[count - 1] > time)
        {
            count--;
        }
        changeTimes.RemoveRange(count, changeTimes.Count - count);
        changeValues.RemoveRange(count, changeValues.Count - count);
    }
}
