using System.Collections;
using ParkingGame.Gameplay;
using ParkingGame.Common;
using UnityEngine;
using ParkingGame.Gameplay.Record;
using System;

/// <summary>
/// Moves a car between free, hooked and released states on the player's trailer, switching input,
/// joint, colliders and layers. ReapplyState and StopRewind rebuild each state from a recorded one.
/// </summary>
public class TowObject : MonoBehaviour {
	
	// Transform and Rigidbody
	
	private Transform originalParent;
	private Transform myTransform;
	private Rigidbody myRigidbody;
	
	// RESET
	private Vector3 startPosition;
	private Quaternion startRotation;
	
    /// <summary>
    /// Read myState directly to skip the TowStateChanged event that the TowState setter raises.
    /// </summary>
    private TowedObjectState myState;
	/// <summary>
	/// True while EnablePlayerInput has input switched off. The menu handlers do nothing while it
	/// is false.
	/// </summary>
	private bool active = false;
	
	// External
	public TowObjectWheels myWheels;
	private Vehicle playerCar;
	private Trailer trailerToHookUpTo;
	private BoxCollider trailerCollider;
	private Vector3 originalPosition;
	private Vector3 originalSize;
	private Transform trailerTransform;
	private Transform trailerBodyTransform;
	private Transform carAnchorPoint;
	private TouchScreenCarController carController;
	private Rigidbody carAnchorRigidbody;
	
	// Colliders and Layers
	
	public GameObject staticColliders;
	private SpringJoint jointToConnectTo;
	public bool jointConnected = false;
	/// <summary>
	/// Awake fills these from the staticColliders and slidingColliders objects. SetTrailerCollider
	/// copies element 0, so the static set must not be empty.
	/// </summary>
	private BoxCollider[] myStaticColliders;
	public GameObject slidingColliders;
	private BoxCollider[] mySlidingColliders;
	
	private TowObjectSlideDown slideDownCollider;
	
	/// <summary>
	/// The local position of this object's own AnchorPoint child, used as the spring joint's
	/// anchor.
	/// </summary>
	private Vector3 myAnchorLocalPosition;

	// COROUTINES
	private IEnumerator activeCoroutine;

	/// <summary>
	/// Seconds the rigidbody stays non-kinematic during release, so the car can slide off before it
	/// is frozen again.
	/// </summary>
	public float timeToWaitForDrop = 1.5f;
	private int defaultLayer;
	private int layerWhenActive;
	private TrailerController trailerController;
	
	/// <summary>
	/// Invoked when hooked up.
	/// </summary>
	public event Action ObjectHookedUp;
	/// <summary>
	/// Invoked when released.
	/// </summary>
	public event Action ObjectReleased;
	/// <summary>
	/// Invoked when busy with action.
	/// </summary>
	public event Action ObjectBusy;

	/// <summary>
	/// Gets the tow state.
	/// </summary>
	/// <value>The state of the tow.</value>
	public TowedObjectState TowState { get { return myState; } private set  { OnTowStateChanged(myState, value); myState = value;} }

	/// <summary>
	/// Invoked when tow state changed (first param - previous state, second param - new state).
	/// </summary>
	public event Action<TowedObjectState, TowedObjectState> TowStateChanged;

	/// <summary>
	/// Called once when tow state changed.
	/// </summary>
	/// <param name="previousTowState">Previous tow state.</param>
	/// <param name="newTowState">New tow state.</param>
	private void OnTowStateChanged(TowedObjectState previousTowState, TowedObjectState newTowState)
	{
		// Subscribers see the old state here, because the setter assigns myState only after this
		// returns.
		if (TowStateChanged != null)
			TowStateChanged(previousTowState, newTowState);
	}
	
	/// <summary>
	/// Called once when object hooked up.
	/// </summary>
	private void OnObjectHookedUp()
	{
        TowState = TowedObjectState.Hooked;

        EnableColliders(true);


        if (ObjectHookedUp != null)
			ObjectHookedUp();
	}
	
	/// <summary>
	/// Called once when object dropped.
	/// </summary>
	private void OnObjectReleased()
    {
        TowState = TowedObjectState.Released;

        EnableColliders(true);

        if (ObjectReleased != null)
			ObjectReleased();
	}
	
	/// <summary>
	/// Called once when object busy doing animation/action.
	/// </summary>
	private void OnObjectBusy()
	{
        TowState = TowedObjectState.Busy;

        // Hides the tow button so DoAction cannot be started again while an action runs.
        UnregisterFromButton();

        if (ObjectBusy != null)
			ObjectBusy();
	}
	
	/// <summary>
	/// Called once when game starts or restarts - sets the original values, and register for events.
	/// </summary>
	void Awake()
	{
		// GetComponents reads the BoxColliders on each object itself, not on its children.
		myTransform = transform;
		myStaticColliders = staticColliders.GetComponents<BoxCollider>();
		mySlidingColliders = slidingColliders.GetComponents<BoxCollider>();
		myWheels = GetComponentInChildren<TowObjectWheels>();
		// Unitialized until HandleVehicleLoaded finds a car, trailer and anchor. DoAction ignores
		// this state.
		TowState = TowedObjectState.Unitialized;

		myRigidbody = GetComponent<Rigidbody>();
		if (myRigidbody == null)
		{
			Debug.LogError("Object has no rigidbody attached!");
			this.enabled = false;
			return;
		}
		slideDownCollider = GetComponentInChildren<TowObjectSlideDown>();
		myAnchorLocalPosition = GetComponentInChildren<AnchorPoint>().transform.localPosition;
		jointToConnectTo = GetComponent<SpringJoint>();
		// The joint starts with a world-space connectedAnchor and no body, so it holds the object
		// where it is until ConnectJoint runs.
		jointToConnectTo.anchor = myAnchorLocalPosition;
		jointToConnectTo.connectedAnchor = myTransform.position;
		// Kinematic until hooking begins, so the parked car does not move by physics.
		myRigidbody.isKinematic = true;
		defaultLayer = gameObject.layer;

		// Layer used during hooking and while hooked. defaultLayer is restored on release and
		// reset.
		layerWhenActive = LayerMask.NameToLayer("Vehicle");
	}

	/// <summary>
	/// Called once at start - sets initial position, and register/unregister from events.
	/// </summary>
	void Start()
	{
		startPosition = transform.position;
		startRotation = transform.rotation;
		originalParent = transform.parent;

		if (GameManager.Instance != null)
		{
			GameManager.Instance.VehicleLoaded += HandleVehicleLoaded;
			GameManager.Instance.GameRestart += HandleGameRestart;
			// Finishing the game resets the object the same way a restart does.
			GameManager.Instance.GameFinished += HandleGameRestart;
		}

		if (MenuManager.Instance != null)
		{
			MenuManager.Instance.MenuOpened += HandleMenuOpened;
			MenuManager.Instance.MenuClosed += HandleMenuClosed;
		}
	}

	/// <summary>
	/// Handles the menu opened/closed.
	/// </summary>
	/// <param name="obj">Object.</param>
	void HandleMenuOpened(MenuWindow obj)
	{
		if (!active) return;
		if (obj.name == "PauseMenu")
		{
			// The pause menu needs touches and the camera while input is blocked. HandleMenuClosed
			// blocks them again.
			DragObserver.BlockTouches = false;
			DragObserver.Instance.Cam.enabled = true;
		}
	}

	/// <summary>
	/// Handles the menu opened/closed.
	/// </summary>
	void HandleMenuClosed()
	{
		DragObserver.BlockTouches = true;
		DragObserver.Instance.Cam.enabled = false;
	}

	/// <summary>
	/// Handles the menu opened/closed.
	/// </summary>
	/// <param name="obj">Object.</param>
	void HandleMenuClosed(MenuWindow obj)
	{
		// Only the pause menu changes input here, and only while a tow action has input switched
		// off.
		if (!active) return;
		if (obj.name == "PauseMenu")
		{
			HandleMenuClosed();
		}
	}
	
	/// <summary>
	/// Unregister from events.
	/// </summary>
	void OnDestroy()
	{
		if (GameManager.Instance != null)
		{
			GameManager.Instance.VehicleLoaded -= HandleVehicleLoaded;
			GameManager.Instance.GameRestart -= HandleGameRestart;
			GameManager.Instance.GameFinished -= HandleGameRestart;
		}

		if (MenuManager.Instance != null)
		{
			MenuManager.Instance.MenuOpened -= HandleMenuOpened;
			MenuManager.Instance.MenuClosed -= HandleMenuClosed;
		}
	}
	
	/// <summary>
	/// Called on game start - sets the original values, and uses external difference from player car and trailer to hook up this object.
	/// </summary>
	void HandleVehicleLoaded()
	{
		// Resets to the start pose. This runs on every vehicle load, so a restart puts the object
		// back where it began.
		TowState = TowedObjectState.Unitialized;
		// RESET
		myTransform.position = startPosition;
		myTransform.rotation = startRotation;
		EnableColliders(true);
		SetLayer(defaultLayer);
		slideDownCollider.EnableCollider(false);

		// A hook or release still running from the last session would otherwise keep moving the
		// object.
		if (activeCoroutine != null)
		{
			StopCoroutine(activeCoroutine);
			activeCoroutine = null;
		}

		DisableRigidbody();
		DisconnectJoint();

		if (GameManager.Instance != null)
		{
			playerCar = GameManager.Instance.Vehicle;
			trailerToHookUpTo = GameManager.Instance.Trailer;
		}

		// Without a car or trailer the component disables itself and stays Unitialized.
		if (playerCar == null || trailerToHookUpTo == null)
		{
			Debug.LogError("No car/trailer to hook up to!");
			this.enabled = false;
			return;
		}

		trailerTransform = trailerToHookUpTo.transform;
		trailerCollider = trailerTransform.GetComponentInChildren<BoxCollider>();
		trailerController = playerCar.GetComponentInParent<TrailerController>();
		carController = playerCar.GetComponentInChildren<TouchScreenCarController>();

		if (trailerCollider != null)
		{
			// Saved so ReturnTrailerCollider can undo SetTrailerCollider. Only size and world
			// position are saved, and the rotation is restored to identity.
			originalPosition = trailerCollider.transform.position;
			originalSize = trailerCollider.size;
		}

		AnchorPoint anchorPoint = trailerTransform.GetComponentInChildren<AnchorPoint>();

		if (anchorPoint != null)
		{
			carAnchorPoint = anchorPoint.transform;
			carAnchorRigidbody = anchorPoint.GetComponent<Rigidbody>();
		} 
		else
		{
			Debug.LogError("No anchor to connect to!");
			this.enabled = false;
			return;
		}

		myWheels.Init(trailerTransform);

		// Assumes the trailer's first child has a child. The object is parented to that grandchild
		// when hooked.
		trailerBodyTransform = trailerTransform.GetChild(0).GetChild(0);

        // Only now does DoAction accept input.
        TowState = TowedObjectState.Free;
    }
	
	/// <summary>
	/// Returns the object from the trailer, restores input and stops the running action.
	/// </summary>
	void HandleGameRestart()
    {
        // Only a hooked object is under the trailer and holds its wheels and collider, so only
        // then are they given back.
        if (myState == TowedObjectState.Hooked)
        {
            ReturnSlideDownCollider();
            SetLayer(defaultLayer);
            ReturnWheelsToObject();
            ReturnTrailerCollider();

            transform.parent = originalParent;
        }

        if (active)
        {
            EnablePlayerInput(true);
        }

        if (activeCoroutine != null)
        {
            StopCoroutine(activeCoroutine);
            activeCoroutine = null;
        }

        // Sets the field directly, so no TowStateChanged event is raised.
        myState = TowedObjectState.Unitialized;
	}
	
	/// <summary>
	/// Attach wheels to car and hide them from this object.
	/// </summary>
	private void AssignWheelsToTrailer()
	{
        myWheels.SetWheelActive(false);

        myWheels.AssignWheelsToTrailer();
	}

	/// <summary>
	/// Returns the wheels to object.
	/// </summary>
	private void ReturnWheelsToObject()
	{
		myWheels.ReturnWheelsToObject();

        myWheels.SetWheelActive(true);
	}

	/// <summary>
	/// Connect with a spring joint to player car's anchor point.
	/// </summary>
	private void ConnectJoint()
	{
		// With no anchor rigidbody the joint keeps its current body, and the anchor point is still
		// used for the positions.
		if (carAnchorRigidbody != null)
		{
			jointToConnectTo.connectedBody = carAnchorRigidbody;
		}

		// Use local anchor point on other rigidbody, or the world point when there is none
		Vector3 newAnchor = jointToConnectTo.connectedBody != null ? jointToConnectTo.connectedBody.transform.InverseTransformPoint(carAnchorPoint.position) : carAnchorPoint.position;
		jointToConnectTo.connectedAnchor = newAnchor;
		// Get distance between two anchor points
		jointToConnectTo.maxDistance = Vector3.Distance
		(
			myTransform.TransformPoint(myAnchorLocalPosition),
			carAnchorPoint.position
		);
		jointConnected = true;
	}
	
	/// <summary>
	/// Disconnect the joint.
	/// </summary>
	private void DisconnectJoint()
	{
		jointToConnectTo.connectedBody = null;
		// With an unlimited maxDistance the spring never pulls. connectedAnchor is then set to the
		// anchor's world point, which keeps it at rest.
		jointToConnectTo.maxDistance = float.MaxValue;
		jointToConnectTo.connectedAnchor = myTransform.TransformPoint(jointToConnectTo.anchor);
		jointConnected = false;
	}

	/// <summary>
	/// Sets the rigidbody to interpolate and not be kinematic.
	/// </summary>
	private void EnableRigidbody()
	{
		myRigidbody.interpolation = RigidbodyInterpolation.Interpolate;

		myRigidbody.isKinematic = false;
	}

	/// <summary>
	/// Sets the rigidbody to not interpolate and be kinematic.
	/// </summary>
	private void DisableRigidbody()
	{
		// Set kinematic before turning off interpolation, so the body stops moving before
		// interpolation changes.
		myRigidbody.isKinematic = true;

		myRigidbody.interpolation = RigidbodyInterpolation.None;
	}

	/// <summary>
	/// Resets the object's position in the trailer.
	/// </summary>
	private void ResetObjectsPositionInTrailer()
	{
		Vector3 newPosition = myTransform.localPosition;
		// Centres the object across the trailer and sets its height from the trailer body's first
		// child. The z position is left as it was.
		newPosition.x = 0;

		if (trailerBodyTransform != null)
			newPosition.y = trailerBodyTransform.GetChild(0).localPosition.y;

		transform.localPosition = newPosition;

		transform.localRotation = Quaternion.identity;
	}

	/// <summary>
	/// Sets the slide down collider.
	/// </summary>
	private void SetSlideDownCollider()
	{
		slideDownCollider.SetSlide(originalParent);
		slideDownCollider.EnableCollider(true);
	}

	/// <summary>
	/// Returns the collider to original position, so vehicle can be used again.
	/// </summary>
	private void ReturnSlideDownCollider()
	{
		slideDownCollider.ReturnSlide(myTransform);
		slideDownCollider.EnableCollider(false);
	}

	/// <summary>
	/// Sets the layer to all inner gameobjects.
	/// </summary>
	/// <param name="layer">Layer.</param>
	private void SetLayer(int layer)
    {
        // Changes only these two objects, not their children or this object's own layer.
        staticColliders.layer = layer;
        slidingColliders.layer = layer;
    }
	
	/// <summary>
	/// Sets the trailer collider to be firstCollider's position, size and rotation.
	/// </summary>
	private void SetTrailerCollider()
	{
		if (trailerCollider != null)
		{
			// The trailer's own collider takes the shape of static collider 0, so the load
			// collides as part of the trailer.
			trailerCollider.transform.position = myStaticColliders[0].transform.position;
			trailerCollider.transform.rotation = myStaticColliders[0].transform.rotation;
			trailerCollider.center = myStaticColliders[0].center;
			trailerCollider.size = myStaticColliders[0].size;
			trailerCollider.enabled = true;
		}
	}

	/// <summary>
	/// Returns the trailer collider to original position, size, rotation and disables it.
	/// </summary>
	private void ReturnTrailerCollider()
	{
		if (trailerCollider != null)
		{
			trailerCollider.enabled = false;
			trailerCollider.size = originalSize;
			trailerCollider.transform.position = originalPosition;
			// Rotation goes back to identity rather than to a saved value.
			trailerCollider.transform.rotation = Quaternion.identity;
		}
	}

	/// <summary>
	/// Enables the colliders - if not active, we use static, otherwise sliding colliders.
	/// </summary>
	/// <param name="active">If set to <c>true</c> active - static collider is enabled, sliding disabled.</param>
	private void EnableColliders(bool active)
	{
		// Both branches do the same thing: static colliders get the value and sliding colliders
		// get its opposite.
		if (active)
		{
			for (int i = 0; i < myStaticColliders.Length; ++i)
			{
				myStaticColliders[i].enabled = active;
			}

			for (int j = 0; j < mySlidingColliders.Length; ++j)
			{
				mySlidingColliders[j].enabled = !active;
			}
		}
		else
		{
			for (int i = 0; i< myStaticColliders.Length; ++i)
			{
				myStaticColliders[i].enabled = active;
			}

			for (int j = 0; j < mySlidingColliders.Length; ++j)
			{
				mySlidingColliders[j].enabled = !active;
			}
		}
	}
	
	/// <summary>
	/// Signs to button.
	/// </summary>
	public void SignUpToButton()
    {
		if (TowGUIButton.Instance != null)
			TowGUIButton.Instance.ShowButton(this);
	}
	
	/// <summary>
	/// Remove from button
	/// </summary>
	public void UnregisterFromButton()
	{
		if (TowGUIButton.Instance != null)
			TowGUIButton.Instance.HideButton(this);
	}

	/// <summary>
	/// Does the desired action - if on lot and near player, we hook up. Otherwise we can release the hooked object.
	/// </summary>
	public void DoAction()
	{
		// Ignored while uninitialized or busy, so a second press cannot start a second coroutine.
		if (TowState != TowedObjectState.Unitialized && TowState != TowedObjectState.Busy)
		{
			if (TowState == TowedObjectState.Hooked)
				ReleaseHook();
			else
				HookUp();
		}
	}

	/// <summary>
	/// Hooks up the object via coroutine.
	/// </summary>
	private void HookUp()
	{
		// The trailer is enabled before the joint connects, so the spring pulls against an active
		// trailer.
		trailerController.EnableTrailer(true);
		EnableRigidbody();
		ConnectJoint();
		OnObjectBusy();
		// The target distance is 0, so the object is pulled right up to the anchor.
		activeCoroutine = CutDistanceShort(0);
		StartCoroutine(activeCoroutine);
	}
	
	/// <summary>
	/// Releases the hook via coroutine.
	/// </summary>
	private void ReleaseHook()
	{
		ReturnWheelsToObject();
		// It is unparented before the busy state so it can fall free of the trailer body.
		transform.parent = originalParent;
		OnObjectBusy();
		activeCoroutine = WaitForCarToDrop(timeToWaitForDrop);
		StartCoroutine(activeCoroutine);
	}
	
	/// <summary>
	/// Coroutine that takes care of the hooking procedure.
	/// </summary>
	/// <returns>The short distance (until its maximum distance is reached).</returns>
	/// <param name="distanceToGoFor">Distance to go for.</param>
	private IEnumerator CutDistanceShort(float distanceToGoFor)
    {
        EnablePlayerInput(false);

        SetLayer(layerWhenActive);

        EnableColliders(true);

        // A one-second pause before the pull starts.
        yield return new WaitForSeconds(1f);

        float currentDistance = jointToConnectTo.maxDistance;

        while (currentDistance > distanceToGoFor)
        {
            // Shrinks at 1.5 units per second of fixed time. For example, a 3-unit gap closes in
            // about 2 s, or 100 fixed steps at 0.02 s each.
            currentDistance -= Time.fixedDeltaTime * 1.5f;

            // Clamped so the value never goes below the target.
            if (currentDistance < distanceToGoFor)
            {
                currentDistance = distanceToGoFor;
            }

			jointToConnectTo.maxDistance = currentDistance;

            yield return new WaitForFixedUpdate();
		}

		// Kinematic before parenting, so physics cannot move it off the trailer body.
		DisableRigidbody();

		myTransform.parent = trailerBodyTransform;

		// One physics step passes before the local position is set.
		yield return new WaitForFixedUpdate();

		ResetObjectsPositionInTrailer();

		AssignWheelsToTrailer();

		OnObjectHookedUp();

		// Cleared before the state changes and the last delay. Stopping it later still leaves the
		// trailer collider, input and joint steps from here on undone.
		activeCoroutine = null;

        yield return new WaitForSeconds(1f);

        SetTrailerCollider();

        EnablePlayerInput(true);

		// Once parented and kinematic, the joint is no longer needed and is let go.
		DisconnectJoint();
	}

	/// <summary>
	/// Coroutine that takes care of the release procedure.
	/// </summary>
	/// <returns>The for car to drop.</returns>
	/// <param name="timeToWaitForDrop">Time to wait for drop.</param>
	private IEnumerator WaitForCarToDrop(float timeToWaitForDrop)
	{
		EnablePlayerInput(false);

		// The trailer collider is removed first so it cannot hold up the falling object.
		ReturnTrailerCollider();

		yield return new WaitForSeconds(1f);

		SetLayer(defaultLayer);

        // The sliding colliders replace the static ones while the object comes down the slide.
        EnableColliders(false);

		SetSlideDownCollider();

		trailerController.EnableTrailer(false);

		// The physics step takes in the collider and layer changes before the body goes dynamic.
		yield return new WaitForFixedUpdate();

        EnableRigidbody();

        yield return new WaitForSeconds(timeToWaitForDrop);

		DisableRigidbody();

		ReturnSlideDownCollider();

		activeCoroutine = null;

		OnObjectReleased();

        yield return new WaitForSeconds(1f);

        EnablePlayerInput(true);
	}

	/// <summary>
	/// Helper method that enables/disables player input.
	/// </summary>
	/// <param name="val">If set to <c>true</c> enables player input.</param>
	private void EnablePlayerInput(bool val)
	{
        // active marks that input is locked. The menu handlers check it.
        active = !val;

        DragObserver.Instance.Cam.enabled = val;
		DragObserver.BlockTouches = !val;
		carController.canDrive = val;
		PlayerInput.Instance.IsEnabled = val;

		// Runs only when input comes back.
		if (val)
			ExtendableCheckpoint.RefreshCarGearStick();
	}

	/// <summary>
	/// Invoked when player rewinds.
	/// </summary>
	public void StopRewind()
	{
		// After this, the recorded state decides what restarts. The handle is not cleared here.
		if (activeCoroutine != null)
			StopCoroutine(activeCoroutine);

		if (TowState == TowedObjectState.Hooked)
		{
			SetTrailerCollider();
		}
		else if (TowState == TowedObjectState.Busy)
		{
			ReturnTrailerCollider();

			// jointConnected comes from the record. If it is set, hooking was under way and is
			// restarted. If not, the release is restarted.
			if (jointConnected)
			{
				if (trailerController != null)
				{
					trailerController.EnableTrailer(true);
				}
				SetLayer(defaultLayer);
				EnableColliders(true);
				ReturnSlideDownCollider();
				ConnectJoint();
				// These restarted coroutines are not stored in activeCoroutine, so a later stop
				// does not reach them.
				StartCoroutine(CutDistanceShort(0));
				OnObjectBusy();
			}
			else
			{
				StartCoroutine(WaitForCarToDrop(timeToWaitForDrop));
				OnObjectBusy();
			}
		}
		else
		{
			ReturnTrailerCollider();
		}
	}

	/// <summary>
	/// Reapplies the state - this is for rewinding.
	/// </summary>
	/// <param name="newState">New state.</param>
	public void ReapplyState(TowedObjectState newState)
	{ 
		// Applied only when the recorded state differs, so replaying frames in the same state does
		// nothing.
		if (myState != newState)
		{			
			if (newState == TowedObjectState.Hooked)
			{
				if (trailerController != null)
				{
					trailerController.EnableTrailer(true);
				}
				SetLayer(layerWhenActive);
				DisableRigidbody();
				myTransform.parent = trailerBodyTransform;
				ReturnSlideDownCollider();
				ResetObjectsPositionInTrailer();
				AssignWheelsToTrailer();
				OnObjectHookedUp();
				SetTrailerCollider();
			}
			else if (newState == TowedObjectState.Busy)
			{
				ReturnTrailerCollider();
				ReturnWheelsToObject();
                transform.parent = originalParent;
				EnableRigidbody();

				// jointConnected comes from the record: set, the record was taken during hooking, so
				// the joint is reconnected. Otherwise it was a release, so the slide is set up.
				if (jointConnected)
				{
					if (trailerController != null)
					{
						trailerController.EnableTrailer(true);
					}
					SetLayer(defaultLayer);
					EnableColliders(true);
					ReturnSlideDownCollider();
					ConnectJoint();
				}
				else
				{
					if (trailerController != null)
					{
						trailerController.EnableTrailer(false);
					}
					SetLayer(defaultLayer);
					EnableColliders(false);
					SetSlideDownCollider();
					DisconnectJoint();
				}

				OnObjectBusy();
			}
			else
			{
				if (newState == TowedObjectState.Released || newState == TowedObjectState.Unitialized || newState == TowedObjectState.Free)
                {
                    ReturnWheelsToObject();
                    transform.parent = originalParent;
                    SetLayer(defaultLayer);
                    ReturnSlideDownCollider(); 
					DisableRigidbody();
					DisconnectJoint();
					EnableColliders(true);
					ReturnTrailerCollider();

					if (trailerController != null)
					{
						trailerController.EnableTrailer(false);
					}
					if (newState == TowedObjectState.Released)
					{
						OnObjectReleased();
					}
				}
			}

			// Set last, so the state change event follows the OnObjectHookedUp and
			// OnObjectReleased calls.
			TowState = newState;
		}
	}
}
