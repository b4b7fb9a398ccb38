/*
 * Records and replays whether a trailer controller is active, for the rewind system. The recorder
 * registers with GameStateRecorder only when recording is enabled, and InitObject must create the
 * state before the other methods use it. RecordFrame stores each change of isActive with its time,
 * and SetFrame applies the value for a given time through EnableTrailer.
 */
using UnityEngine;

public class TrailerControllerState : IObjectState{
	public ValueChangeTracker<bool> scriptEnabledChanges;
	public float waypointChangeTime;
}

public class TrailerControllerStateRecorder : MonoBehaviour, IObjectStateRecorder {
	
	TrailerControllerState checkpointState;
	TrailerController checkpoint;
	bool lastIsActiveValue; //isActive
	
	public float BufferLengthSeconds {get;private set;}
	
	public IObjectState ObjectState{
		get{
			return checkpointState;
		}}
	
	void Awake() {
		if(GameStateRecorder.Instance != null && GameStateRecorder.Instance.RecordingEnabled)
		{
			checkpoint = GetComponent<TrailerController>();
			lastIsActiveValue = false;
			GameStateRecorder.Instance.RegisterRecorder(this);
		}
	}
	
	void OnDestroy()
	{
		if(GameStateRecorder.Instance!= null){
			GameStateRecorder.Instance.DeregisterRecorder(this);
		}
	}
	
	public void Reset()
	{
		lastIsActiveValue = false;
		checkpointState.scriptEnabledChanges.RemoveToTime(0);
	}
	
	public void InitObject(float bufferLengthSeconds)
	{
		BufferLengthSeconds = bufferLengthSeconds;
		checkpointState = new TrailerControllerState();
		// The tracker starts from false, the same value as lastIsActiveValue, so the first change
		// recorded is the trailer turning on.
		checkpointState.scriptEnabledChanges = new ValueChangeTracker<bool>(false);
	}
	
	public void StartRewind(float time)
	{
		RecordFrame(time);

		if(!checkpoint.isActive){ //make sure its deactivated
			checkpoint.EnableTrailer(false);
		}
	}
	
	public void StopRewind(float time)
	{
		lastIsActiveValue = checkpoint.isActive;
		// The changes recorded after that time no longer count.
		checkpointState.scriptEnabledChanges.RemoveToTime(time);
	}
	
	public void RecordFrame(float time)
	{
		// Only transitions are stored: a trailer that stays active for many frames adds a single
		// entry, at the frame it turned on.
		if(checkpoint!=null && lastIsActiveValue!=checkpoint.isActive){
			lastIsActiveValue = checkpoint.isActive;
			checkpointState.scriptEnabledChanges.AddChange(time,checkpoint.isActive);
		}
	}
	
	public void SetFrame(float time)
	{
		lastIsActiveValue = checkpointState.scriptEnabledChanges.GetValue(time);
		if(lastIsActiveValue != checkpoint.isActive){
			checkpoint.EnableTrailer(lastIsActiveValue);
			checkpoint.isActive = lastIsActiveValue;
		}
	}
}
