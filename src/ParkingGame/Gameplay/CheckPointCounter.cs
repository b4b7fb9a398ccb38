/*
 * Shows and clears the HUD message text through the exSpriteFont on the same object, which can be
 * reached through the static instance set in Awake. A message given with seconds starts a
 * ClearAfter coroutine that empties the text after that delay. A new message or Restart stops any
 * pending coroutine first, so an older timer cannot wipe a newer message.
 */
using System.Collections;
using UnityEngine;

namespace ParkingGame.Gameplay
{
    /// <summary>
    /// The HUD's message line, shown by the exSpriteFont on its object; a timed message clears
    /// itself.
    /// </summary>
    public class CheckPointCounter : MonoBehaviour
    {
        public static CheckPointCounter instance;

        exSpriteFont font;

        void Awake()
        {
            instance = this;
            font = GetComponent<exSpriteFont>();
        }

        public void SetMessage(Color color, Color outlineColor, string text)
        {
            StopCoroutine("ClearAfter");
            font.topColor = color;
            font.outlineColor = outlineColor;
            SetText(text);
            SetFontActive(true);
        }

        public void SetMessage(Color color, Color outlineColor, string text, float seconds)
        {
            SetMessage(color, outlineColor, text);
            StartCoroutine("ClearAfter", seconds);
        }

        IEnumerator ClearAfter(float seconds)
        {
            yield return new WaitForSeconds(seconds);
            // Only the text is emptied; the font stays enabled until SetFontActive(false).
            SetText(string.Empty);
        }

        public void Restart()
        {
            StopCoroutine("ClearAfter");
            SetText(string.Empty);
        }

        public string GetText()
        {
            return font.text;
        }

        public void SetText(string text)
        {
            font.text = text;
        }

        public void SetFontActive(bool active)
        {
            font.enabled = active;
        }
    }
}
