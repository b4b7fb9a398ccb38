/*
 * Runs a tow step at a checkpoint, using either a tow object spawned from Resources or the one
 * inside the game manager's trailer, and reports when the step starts and ends. StartExtension
 * subscribes to the object's events, shows the hook-up prompt, links the object to its button and
 * plays the camera pan. When the object becomes busy, ExtensionStarted is raised; its hook-up or
 * release ends the step, unsubscribes and raises ExtensionEnded. The two ResetState overloads and
 * CleanForRewind restore or clear this wiring around a rewind, and the parameter methods save and
 * load the setup through a dictionary.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ParkingGame.Gameplay;

public class TowTruckCheckpointExtension : MonoBehaviour, ICheckpointExtension {

	/// <summary>
	/// Values serve as indexes into towObjectResourcePath, so None (-1) means nothing is spawned
	/// and the trailer's own tow object is used instead.
	/// </summary>
	public enum TowObjectSource{
		None = -1,
		LotusExige = 0,
		Enzo = 1,
	}
	TowObject myTowObject;
	public TowObjectSource towObjectToSpawn;
	public string[]  towObjectResourcePath;
	public float positionOffset=2.25f;
	public CameraPanAnimationType animationType = CameraPanAnimationType.Right;
	public bool isActive;
	CameraPanAnimation myCameraAnimation;
	bool isRegistered;
	public bool IsRegistered{
		get{ return isRegistered; }
		private set{ isRegistered = value ; }
	}
	
	public bool IsActive{get{return isActive;} private set{isActive=value;}}

	public event Action ExtensionStarted;
	void OnExtensionStarted(){
		if(ExtensionStarted != null){
			ExtensionStarted();
		}
	}

	public event Action ExtensionEnded;
	void OnExtensionEnded(){
		if(ExtensionEnded != null){
			ExtensionEnded();
		}
		if(myCameraAnimation != null){
			myCameraAnimation.EndAnimation();
		}
	}

	public void StartExtension(){
		SignToEvents(true);
		// The prompt appears only when a tow object is spawned.
		if(towObjectToSpawn != TowObjectSource.None){
			CheckPointCounter.instance.SetMessage(Color.white,Color.white,"HOOK UP FRONT OF THE CAR!");
		}
		if(IsRegistered && myTowObject != null){
			myTowObject.SignUpToButton();
		}
		if(myCameraAnimation != null){
			myCameraAnimation.Animate();
		}
	}

	public void StopExtension(){
		CheckPointCounter.instance.Restart();
		if(myTowObject != null)
			myTowObject.UnregisterFromButton();
		SignToEvents(false);
	}

	public void ResetState(){
		if(IsRegistered == true){
			if(IsActive){ //if full state -> onlywhen full load not start extension and set the needed var accodring to the current state
				if(towObjectToSpawn == TowObjectSource.None && myTowObject == null){
		 			myTowObject = GameManager.Instance.Trailer.GetComponentInChildren<TowObject>();
				}
				//set up object to counter momentum
				myTowObject.ObjectBusy += HandleActionBusy;
				myTowObject.TowStateChanged += HandleTowStateChanged;
				myTowObject.ObjectHookedUp += HandleActionEnded;
				myTowObject.ObjectReleased += HandleActionEnded;

				if(myTowObject.TowState == TowedObjectState.Hooked || myTowObject.TowState == TowedObjectState.HookUp){ //if its hooked up currently set it so that it can be released not needing to release it again
					myTowObject.DoAction();
				} //else is not hooked up but only "prepared" so we do not care of it
			}else{
				//only semi state -> do a start extension
				StartExtension();
			}
		}
	}

	/// <summary>
	/// Only stores the flags; the parameterless ResetState reads them, so this must run first for
	/// that method to act on the restored state.
	/// </summary>
	public void ResetState(bool isActive, bool isRegistered){
		this.isActive = isActive;
		IsRegistered = isRegistered;
	}

	public void ElementParametersSaving(Dictionary<object, object> elementParameters){
		// Enums are stored as int, which ElementParametersLoaded unboxes straight back to the enum
		// types.
		elementParameters["towObjectToSpawn"] = (int)towObjectToSpawn;
		elementParameters["positionOffset"] = positionOffset;
		elementParameters["cameraAnimationType"] = (int)animationType;
	}

	public void ElementParametersLoaded(Dictionary<object, object> elementParameters){
		if (elementParameters.ContainsKey("towObjectToSpawn")){
			towObjectToSpawn = (TowObjectSource)elementParameters["towObjectToSpawn"]; //always test if it exists!!!!
		}else{
			// Data saved without this key falls back to enum value 0.
			towObjectToSpawn = TowObjectSource.LotusExige;
		}
		// Unlike the other two keys, positionOffset must be present and boxed as a float, or the
		// lookup or the cast throws.
		positionOffset = ((float) elementParameters["positionOffset"]);
		if(elementParameters.ContainsKey("cameraAnimationType")){
			animationType = ((CameraPanAnimationType) elementParameters["cameraAnimationType"]);
		}
	}

	/// <summary>
	/// Clears both flags and detaches from the events, the button and the camera pan, leaving the
	/// checkpoint as if the step had never begun.
	/// </summary>
	public void ResetObjectState(){
		if(IsRegistered == true){
			SignToEvents(false);
		}
		IsRegistered = false;
		IsActive = false;
		if(myCameraAnimation != null){
			myCameraAnimation.ResetState(this);
		}
		if(myTowObject != null){
			myTowObject.UnregisterFromButton();
		}
	}

	void HandleActionBusy(){
		IsActive=true;
		OnExtensionStarted();
	}

	/// <summary>
	/// Removes the four handlers but leaves IsRegistered set, so ResetState can later add them
	/// again in its active branch.
	/// </summary>
	public void CleanForRewind(){
		if(myTowObject != null && IsRegistered){
			myTowObject.ObjectBusy -= HandleActionBusy;
			myTowObject.TowStateChanged -= HandleTowStateChanged;
			myTowObject.ObjectHookedUp -= HandleActionEnded;
			myTowObject.ObjectReleased -= HandleActionEnded;
		}
	}

	void SignToEvents(TowObject towObjectToSignTo, bool val){
		if(val){
			towObjectToSignTo.ObjectBusy += HandleActionBusy;
			towObjectToSignTo.TowStateChanged += HandleTowStateChanged;
			towObjectToSignTo.ObjectHookedUp += HandleActionEnded;
			towObjectToSignTo.ObjectReleased += HandleActionEnded;
			IsRegistered = true;
		}else{
			towObjectToSignTo.ObjectBusy -= HandleActionBusy;
			towObjectToSignTo.TowStateChanged -= HandleTowStateChanged;
			towObjectToSignTo.ObjectHookedUp -= HandleActionEnded;
			towObjectToSignTo.ObjectReleased -= HandleActionEnded;
			IsRegistered = false;
		}
	}

	public void SignToEvents(bool val){
		// A spawned object is cached in Start. Without one, the trailer's tow object is looked up
		// again on each subscribe, while unsubscribing uses the cached reference.
		if(towObjectToSpawn != TowObjectSource.None){
			SignToEvents(myTowObject,val);
		}else{
			if(val){
				myTowObject = GameManager.Instance.Trailer.GetComponentInChildren<TowObject>();
			}
			if(myTowObject == null){
				Debug.LogError("No TowObject in trailer!");
			}else{ //nullcheck
				SignToEvents(myTowObject,val);
			}
		}
	}

	void HandleTowStateChanged (TowedObjectState previousState, TowedObjectState newState)
	{
	}

	/// <summary>
	/// Hook-up and release both end the step, so after either one the extension is unsubscribed and
	/// must be started again to react to the object.
	/// </summary>
	void HandleActionEnded(){
		isActive = false;
		SignToEvents(false);
		OnExtensionEnded();
		CheckPointCounter.instance.SetMessage(Color.white,Color.white,"CONTINUE YOUR ROUTE",6);
		ExtendableCheckpoint.RefreshCarGearStick();
	}

	void Start () {
		if(towObjectResourcePath != null && towObjectToSpawn!=TowObjectSource.None){
			// Load object
			GameObject objToSpawn = Resources.Load(towObjectResourcePath[(int)towObjectToSpawn]) as GameObject;

			if (objToSpawn == null){
				Debug.LogError("WRONG RESOURCE PATH!");
				enabled = false;
				return;
			}

			// Instantiate the actual object
			objToSpawn = Instantiate(objToSpawn);
			myTowObject = objToSpawn.GetComponent<TowObject>(); // may be null if objToSpawn doesn't have the proper components!
			objToSpawn.transform.rotation = transform.rotation;
			objToSpawn.transform.position = transform.position;
			// The copied rotation makes the spawned object's forward match this transform's, so
			// the default offset of 2.25 puts it 2.25 units behind the checkpoint along that axis.
			objToSpawn.transform.position -= objToSpawn.transform.forward * positionOffset;
		}
		if(ParkingGame.Gameplay.GameManager.Instance != null){
			ParkingGame.Gameplay.GameManager.Instance.LevelLoaded += HandleLevelLoaded;
		}
		if(animationType != CameraPanAnimationType.None){
			myCameraAnimation = new CameraPanAnimation(this,animationType);
		}
	}

	void HandleLevelLoaded(){

	}

	void OnDestroy(){
		//unsubscribe from events -> doing it for safety even tho should be done automatically
		if(myTowObject != null && IsRegistered){
			SignToEvents(false);
		}
		//destroy the spawned object; the trailer's own one stays
		if(myTowObject != null && towObjectToSpawn != TowObjectSource.None)
			Destroy(myTowObject.gameObject);

		//unsubscribe from events
		if(ParkingGame.Gameplay.GameManager.Instance != null){
			ParkingGame.Gameplay.GameManager.Instance.LevelLoaded -= HandleLevelLoaded;
		}
		if(myCameraAnimation != null){
			myCameraAnimation.UnregisterFromEvents();
		}
	}
}
