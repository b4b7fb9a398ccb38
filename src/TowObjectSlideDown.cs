using UnityEngine;

/// <summary>
/// A collider the car slides down on release. It is reparented out of the object and returned
/// afterwards.
/// </summary>
public class TowObjectSlideDown : MonoBehaviour {

	private Transform myTransform;
	private Vector3 defaultPosition;
	private Quaternion defaultRotation;
	private Collider myCollider;
	private int slideLayer;

	/// <summary>
	/// Get original position/rotation, find collider and disable it by default.
	/// </summary>
	void Awake() 
    {
		myTransform = transform;
		defaultPosition = myTransform.localPosition;
		defaultRotation = myTransform.localRotation;
		myCollider = GetComponent<Collider>();
		myCollider.enabled = false;
		// Layer SlideDown is set again after each move, so the collider always stays on that
		// layer.
		slideLayer = LayerMask.NameToLayer("SlideDown");
		gameObject.layer = slideLayer;
	}
	
	/// <summary>
	/// Enables/disables the collider.
	/// </summary>
	/// <param name="val">If set to <c>true</c> enable collider.</param>
	public void EnableCollider(bool val)
    {
		myCollider.enabled = val;
	}

	/// <summary>
	/// Sets the new parent, lowers it slightly, disables collider.
	/// </summary>
	/// <param name="newParent">New parent.</param>
	public void SetSlide(Transform newParent)
    {
		myTransform.parent = newParent;
		// Moved 0.1 units down in world space after reparenting, keeping its world pose otherwise.
		myTransform.position -= Vector3.up * 0.1f;
		EnableCollider(false);
		gameObject.layer = slideLayer;
	}

	/// <summary>
	/// Sets the new parent, returns to original position/rotation, disables collider.
	/// </summary>
	/// <param name="newParent">New parent.</param>
	public void ReturnSlide(Transform newParent)
    {
		myTransform.parent = newParent;
		// The saved local pose is only correct when newParent is the object it was read under in
		// Awake.
		myTransform.localPosition = defaultPosition;
		myTransform.localRotation = defaultRotation;
		EnableCollider(false);
		gameObject.layer = slideLayer;
	}
}
