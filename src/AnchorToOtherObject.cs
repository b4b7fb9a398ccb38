/*
 * Keeps this object glued to an object found by tag, copying its world position each frame and its
 * rotation too unless individualRotation is set; it also runs in the editor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AnchorToOtherObject : MonoBehaviour
{
    /// <summary>
    /// The tag being used to locate the anchor object.
    /// </summary>
    public string anchorTag = string.Empty;

    /// <summary>
    /// gets the anchor object's transform
    /// </summary>
    private Transform AnchorTransform
    {
        get
        {
            // Searches by tag only while no transform is cached, so a missing anchor is retried
            // each frame and a found one is kept.
            if (anchorTransform == null)
            {
                GameObject anchorGameObject = GameObject.FindWithTag(anchorTag);
                if (anchorGameObject != null)
                {
                    anchorTransform = anchorGameObject.transform;
                }
            }
            return anchorTransform;
        }
    }

    private Transform anchorTransform;

    public bool individualRotation;

    void LateUpdate()
    {
        if (AnchorTransform != null)
        {
            transform.position = AnchorTransform.position;
            if (!individualRotation)
            {
                transform.rotation = AnchorTransform.rotation;
            }
        }
    }
}
