/// <summary>
/// The recorded history of one object, held by its recorder (IObjectStateRecorder.ObjectState).
/// </summary>
public interface IObjectState
{
}
