using UnityEngine;

/// <summary>
/// A text on the HUD, shown by the exSpriteFont on the same object.
/// </summary>
public class Label : MonoBehaviour
{
    string text = string.Empty;

    public string Text
    {
        get { return text; }
        set
        {
            text = value;
            exSpriteFont font = GetComponent<exSpriteFont>();
            if (font != null)
            {
                font.text = value;
            }
        }
    }
}
