/*
 * An empty MonoBehaviour component that declares no fields or behavior.
 */
using UnityEngine;

public class CameraNumeric : MonoBehaviour {

}
