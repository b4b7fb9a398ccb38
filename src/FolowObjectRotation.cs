/*
 * Each late frame, copies the anchor's local Euler angle on each chosen axis into this object's
 * local rotation, keeping its own angles on the other axes.
 */
using UnityEngine;

public class FolowObjectRotation : MonoBehaviour {

	public Transform anchor;
	public bool axisX;
	public bool axisY;
	public bool axisZ;

	Vector3 rotation;

	void LateUpdate () {
		if (anchor)
		{
			rotation = transform.localRotation.eulerAngles;

			if (axisX)
				rotation.x = anchor.localRotation.eulerAngles.x; 

			if (axisY)
				rotation.y = anchor.localRotation.eulerAngles.y; 

			if (axisZ)
				rotation.z = anchor.localRotation.eulerAngles.z; 

			transform.localRotation = Quaternion.Euler(rotation);
		}
	}
}
