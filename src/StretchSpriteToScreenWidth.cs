/*
 * Sizes the attached exSprite to the screen's pixel width and height on Awake.
 */
using UnityEngine;

public class StretchSpriteToScreenWidth : MonoBehaviour {

    void Awake()
    {
        exSprite sprite = GetComponent<exSprite>();

        sprite.width = Screen.width;
        sprite.height = Screen.height;
    }
}
