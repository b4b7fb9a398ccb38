using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows each message for displayTime seconds as a line of the exSpriteFont on its object, the
/// newest last.
/// </summary>
public class MessageDisplayManager : MonoBehaviour
{
    public static MessageDisplayManager Instance { get; private set; }

    public float displayTime = 2;

    readonly List<string> messages = new List<string>();
    exSpriteFont font;

    void Awake()
    {
        Instance = this;
        font = GetComponent<exSpriteFont>();
    }

    public void DisplayMessage(string text)
    {
        StartCoroutine(ShowMessage(text));
    }

    IEnumerator ShowMessage(string text)
    {
        messages.Add(text);
        font.text = string.Join("\n", messages);
        yield return new WaitForSeconds(displayTime);
        messages.Remove(text);
        font.text = string.Join("\n", messages);
    }
}
