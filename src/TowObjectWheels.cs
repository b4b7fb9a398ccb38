/*
 * Drives the visual wheels of a towed object and moves them between the object and a trailer.
 * Start caches the first child of each WheelCollider as the mesh to spin, and Init collects the
 * trailer's wheel slots. While wheelsInPlace is true, Update spins those meshes from the
 * colliders' rpm. AssignWheelsToTrailer reparents the meshes onto the trailer slots and stops the
 * spinning, and ReturnWheelsToObject puts them back under their colliders and resumes it.
 */
using UnityEngine;

public class TowObjectWheels : MonoBehaviour {

	public WheelCollider[]  frontWheels;
	public WheelCollider[]  backWheels;
	Transform[]  frontWheelsRotation;
	Transform[]  backWheelsRotation;
	public Transform[] trailerPlacesForWheels;
	bool wheelsInPlace = false;
  public WheelCollider[] allWheels;

	/// <summary>
	/// True only when every front and back wheel touches ground; with no wheels the loops do
	/// nothing and it returns true.
	/// </summary>
	public bool IsGrounded{
		get{
			//if there is any wheel that is not grounded, return false
			for(int i=0;i<frontWheels.Length;i++){
				if(frontWheels[i].isGrounded == false){
					return false;
				}
			}
			for(int i=0;i<backWheels.Length;i++){
				if(backWheels[i].isGrounded == false){
					return false;
				}
			}
			//else return true
			return true;
		}
		private set{}
	}


	public float AvarageWheelRPM{
		get{
			float val=0f;
			for(int i=0;i<frontWheels.Length;i++){
				val+=frontWheels[i].rpm;
			}

			for(int i=0;i<backWheels.Length;i++){
				val+=backWheels[i].rpm;
			}
			// Plain mean over all wheels, e.g. rpms 100, 100, 80, 80 give 360/4 = 90; with no
			// wheels this is 0/0, which gives NaN for floats.
			return val/(frontWheels.Length+backWheels.Length);
		}
		private set{}
	}

	public int NumberOfWheels{
		get{
			return frontWheels.Length+backWheels.Length;
		}
		private set{}
	}

	void Start () {
		if(frontWheels == null || backWheels == null){
			Debug.LogError("No wheels assigned!");
			enabled = false;
			return;
		}
		//find wheels rotation gameobjects
		frontWheelsRotation = new Transform[frontWheels.Length];
		backWheelsRotation = new Transform[backWheels.Length];
		for(int i=0;i<frontWheels.Length;i++){
			frontWheelsRotation[i] = frontWheels[i].transform.GetChild(0);
		}
		for(int i=0;i<backWheels.Length;i++){
			backWheelsRotation[i] = backWheels[i].transform.GetChild(0);
		}
	}

	public void Init(Transform trailerTransform){
		if(frontWheels != null && backWheels != null){
			//find wheels in places set, Set is a child of Wheels object so
			Wheel[] wheelTrailerPlaces = trailerTransform.GetComponentsInChildren<Wheel>();
			if(wheelTrailerPlaces != null){
				trailerPlacesForWheels = new Transform[wheelTrailerPlaces.Length];
				for(int i=0;i<wheelTrailerPlaces.Length;i++){
					trailerPlacesForWheels[i] = wheelTrailerPlaces[i].transform.GetChild(0);
				}
			}else{
				Debug.LogWarning("No wheel scripts attached to Trailer!");
			}
		}
		wheelsInPlace = true;
	}

	//rotate wheels to make it look like the actually using them
	void Update () {
		if(wheelsInPlace){
			// Update reads indexes 0 and 1 of each array, so it needs at least two front and two
			// back wheels while spinning is on. rpm/60 gives turns per second and *360 gives
			// degrees per second, e.g. 120 rpm is 720 degrees per second, which is then scaled by
			// the frame time.
			frontWheelsRotation[0].Rotate( ((frontWheels[0].rpm/60f)*360f ) * Time.deltaTime, 0, 0);
			frontWheelsRotation[1].Rotate( ((frontWheels[1].rpm/60f)*360f ) * Time.deltaTime, 0, 0); //60seconds * 360degrees = degrees per second
			
			backWheelsRotation[0].Rotate( ((backWheels[0].rpm/60f)*360f ) * Time.deltaTime, 0, 0);
			backWheelsRotation[1].Rotate( ((backWheels[1].rpm/60f)*360f ) * Time.deltaTime, 0, 0);
		}
	}


	public void SetWheelActive(bool val){
		for(int i =0; i <allWheels.Length;i++){
			allWheels[i].enabled = val;
		}
	}

	public void AssignWheelsToTrailer(){
		// Slots 0 and 1 take the front wheels and slots from 2 on take the back wheels, so with
		// fewer than four slots nothing is moved.
		if(trailerPlacesForWheels == null || trailerPlacesForWheels.Length < 4){
			return;
		}
		if(frontWheels != null){
			for(int i=0;i<frontWheels.Length;i++){
				trailerPlacesForWheels[i].parent.position = frontWheelsRotation[i].position; //move trailer holding to position of wheel
				// Parenting the mesh to the slot and zeroing its local position leaves it exactly
				// on the slot, which was just moved onto the wheel.
				frontWheelsRotation[i].parent = trailerPlacesForWheels[i];
				frontWheelsRotation[i].localPosition = Vector3.zero;
			}
		}

		if(backWheels != null){
			for(int i=0;i<backWheels.Length;i++){
				trailerPlacesForWheels[i+2].parent.position = backWheelsRotation[i].position; //move trailer holding to position of wheel
				backWheelsRotation[i].parent = trailerPlacesForWheels[i+2];
				backWheelsRotation[i].localPosition = Vector3.zero;
			}
		}
		// Spinning stays off while the meshes sit on the trailer; ReturnWheelsToObject turns it
		// back on.
		wheelsInPlace = false;
	}

	public void ReturnWheelsToObject(){
		if(frontWheels == null || backWheels == null){
			return;
		}
		//assign wheels op object
		for (int i=0; i<frontWheelsRotation.Length; i++) {
			frontWheelsRotation[i].parent = frontWheels[i].transform;
			frontWheelsRotation[i].localPosition = Vector3.zero;
		}
		for (int i=0; i<backWheelsRotation.Length;i++) {
			backWheelsRotation[i].parent = backWheels[i].transform;
			backWheelsRotation[i].localPosition = Vector3.zero;
		}
		wheelsInPlace = true;
	}

}
