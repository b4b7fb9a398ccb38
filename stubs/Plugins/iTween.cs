// Stand-in for the iTween animation plug-in (not available here): a plain component.
using UnityEngine;

public class iTween : MonoBehaviour { }
