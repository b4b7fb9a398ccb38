using UnityEngine;

/// <summary>
/// One mission's button: the level it starts and its saved result, and one child object for each
/// shown state, named after the state (missionButtonState).
/// </summary>
public class MissionButton : MonoBehaviour
{
    public missionButtonState State;
    public string LevelName;
    public int Score;
    public int StarCount;
    public float Time;
    public string Description;
    public int Reward;
    public float Distance;

    /// <summary>Selects this button's mission.</summary>
    public void ClickButton()
    {
        MissionsManager.instance.SetCurrentHighlightMission(LevelName);
    }

    public void SetActiveState(missionButtonState state)
    {
        SetStateObjectActive(state.ToString(), true);
    }

    public void SetInactiveState(missionButtonState state)
    {
        SetStateObjectActive(state.ToString(), false);
    }

    public void DeactiveAllStates()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(false);
        }
    }

    /// <summary>Shows unlocked with no stars, else driven bronze, silver or gold by the stars.</summary>
    public void setProperStateDependOnStarsCount()
    {
        switch (StarCount)
        {
            case 0:
                SetActiveState(missionButtonState.unlocked);
                break;
            case 1:
                SetActiveState(missionButtonState.unlockedDrivenBronze);
                break;
            case 2:
                SetActiveState(missionButtonState.unlockedDrivenSilver);
                break;
            default:
                SetActiveState(missionButtonState.unlockedDrivenGold);
                break;
        }
    }

    void SetStateObjectActive(string stateName, bool active)
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            if (transform.GetChild(i).name == stateName)
            {
                transform.GetChild(i).gameObject.SetActive(active);
            }
        }
    }
}
