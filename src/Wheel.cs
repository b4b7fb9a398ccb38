using UnityEngine;

/// <summary>
/// A wheel of a trailer; its first child is the slot a towed car's wheel sits in.
/// </summary>
public class Wheel : MonoBehaviour
{
}
