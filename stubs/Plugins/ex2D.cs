// Stand-in for the ex2D sprite plug-in (not available here): a sprite with size, tint and scale
// that takes an atlas element's size, the atlas, and a text sprite.
using UnityEngine;

public class exAtlas : Object
{
    [System.Serializable]
    public class Element
    {
        public string name;
        public int width;
        public int height;
    }

    public Element[] elements = new Element[0];
}

public class exSprite : MonoBehaviour
{
    public float width;
    public float height;
    public Color color = Color.white;
    public Vector2 scale = Vector2.one;
    public exAtlas atlas { get; private set; }
    public int index { get; private set; }

    public void SetSprite(exAtlas newAtlas, int newIndex, bool useTextureOffset)
    {
        atlas = newAtlas;
        index = newIndex;
        width = newAtlas.elements[newIndex].width;
        height = newAtlas.elements[newIndex].height;
    }
}

public class exSpriteFont : MonoBehaviour
{
    public string text = "";
    public Color topColor = Color.white;
    public Color outlineColor = Color.white;
}
