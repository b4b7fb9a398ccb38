/*
 * Connects a trailer to a cabin by creating and removing a CharacterJoint at runtime. Start copies
 * the settings of the joint placed in the scene, destroys that joint and freezes the trailer.
 * While the trailer is inactive, Update keeps it placed behind the cabin. EnableTrailer switches
 * between that state and a live one with a fresh joint, visible renderers and a physics-driven
 * rigidbody, and RecalculateJoint reapplies the saved settings to a live joint.
 */
using UnityEngine;
using ParkingGame.Gameplay;

public class TrailerController : MonoBehaviour {

	Trailer myTrailer;
	Transform myTrailerTransform;
	Rigidbody myTrailerRigidbody;
	public MeshRenderer[]  meshRenderersToSwitch;

	CharacterJoint cabinJoint;
	Transform cabinTransform;
	
	Transform myTrailerParent;
	
	Quaternion startingLocalRotation;

	Vector3 positionOffset;
	float positionDistanceOffset;

	public bool isActive;

	void Start () {
		myTrailer = GetComponentInChildren<Trailer>();
		myTrailerTransform = myTrailer.transform;
		myTrailerRigidbody = myTrailerTransform.GetComponent<Rigidbody>();
		myTrailerParent=myTrailerTransform.parent;
		cabinJoint = GetComponentInChildren<CharacterJoint>();
		cabinTransform=cabinJoint.transform;
		
		//attempt to support change in slider
		SaveCharacterJointSettings(cabinJoint);
		Destroy(cabinJoint);
		
		//for setting the position offset
		positionDistanceOffset = Vector3.Distance(cabinTransform.position,myTrailerTransform.position);
		myTrailerRigidbody.isKinematic = true;
		
		isActive = false;
		if(ParkingGame.Gameplay.GameManager.Instance != null){
			ParkingGame.Gameplay.GameManager.Instance.LevelLoaded += HandleLevelLoaded;
		}
	}

	void HandleLevelLoaded(){
		EnableTrailer(false);
		// Needed because EnableTrailer returns early when already inactive, which would leave the
		// trailer object active.
		myTrailer.gameObject.SetActive(false);
	}

	void Update () {
		if(isActive == true){
			return;
		}
		CalculateOffset();
	}

	void CalculateOffset(){
		myTrailerTransform.localRotation = cabinTransform.localRotation;
		myTrailerTransform.position = cabinTransform.position-cabinTransform.forward*positionDistanceOffset;
	}

	void OnDestroy(){
		if(ParkingGame.Gameplay.GameManager.Instance != null){
			ParkingGame.Gameplay.GameManager.Instance.LevelLoaded -= HandleLevelLoaded;
		}
	}

	public void EnableTrailer(bool val){
		// A call with the current state does nothing, so the joint is never created twice.
		if(val != isActive){
			// Placing the trailer first means the new joint connects at the usual distance behind
			// the cabin.
			CalculateOffset();
			if(val){
				CreateCharacterJoint();
			}else{
				// Unity's bool check on cabinJoint is false once the component is destroyed, so a
				// joint that was already removed is skipped.
				if(cabinJoint)
					Destroy(cabinJoint);
			}
			
			if(meshRenderersToSwitch != null){
				for(int i=0;i<meshRenderersToSwitch.Length;i++){
					meshRenderersToSwitch[i].enabled=val;
				}
			}
			
			if(myTrailer != null){
				myTrailer.gameObject.SetActive(val);
				EnableRigidbody(val);
			}
			
			if(val){
				// The stored connected anchor is converted from the cabin's local space to world
				// space before it is applied.
				cabinJoint.connectedBody = myTrailerRigidbody;
				cabinJoint.connectedAnchor = cabinTransform.TransformPoint(connectedAnchor);
				cabinJoint.autoConfigureConnectedAnchor = true;
			}
			
			isActive = val;
		}
	}
	
	public void EnableRigidbody(bool val){
		myTrailerRigidbody.isKinematic = !val;
	}

	Vector3 anchor;
	Vector3 connectedAnchor;
	Vector3 axis;
	Vector3 swingAxis;
	SoftJointLimit lowTwistLimit;
	SoftJointLimit highTwistLimit;
	SoftJointLimit swing1;
	SoftJointLimit swing2;

	void SaveCharacterJointSettings(CharacterJoint jointToSave){
		anchor=jointToSave.anchor;
		connectedAnchor=jointToSave.connectedAnchor;
		axis = jointToSave.axis;
		swingAxis= jointToSave.swingAxis;
		lowTwistLimit = jointToSave.lowTwistLimit;
		highTwistLimit = jointToSave.highTwistLimit;
		swing1 = jointToSave.swing1Limit;
		swing2 = jointToSave.swing2Limit;
	}

	void LoadCharacterJointSettings(){
		cabinJoint.anchor=anchor;
		cabinJoint.axis = axis;
		cabinJoint.swingAxis = swingAxis;
		cabinJoint.lowTwistLimit = lowTwistLimit;
		cabinJoint.highTwistLimit = highTwistLimit;
		cabinJoint.swing1Limit = swing1;
		cabinJoint.swing2Limit = swing2;
		cabinJoint.autoConfigureConnectedAnchor = false;
	}

	void CreateCharacterJoint(){
		//changing the anchor is not a problem due to repositioning
		cabinJoint = cabinTransform.gameObject.AddComponent<CharacterJoint>();
		LoadCharacterJointSettings();
	}

	//chanes to slider values are currently depending on CharacterJoint not updated when changed runtime 
	public void RecalculateJoint(){
		if(isActive){
			LoadCharacterJointSettings();
			cabinJoint.connectedBody = myTrailerRigidbody;
			cabinJoint.connectedAnchor = cabinTransform.TransformPoint(connectedAnchor);
			cabinJoint.autoConfigureConnectedAnchor = true;
		}
	}
}
