using UnityEngine;

/// <summary>
/// Marks the point a towed object is hooked to, or hooks with.
/// </summary>
public class AnchorPoint : MonoBehaviour
{
}
