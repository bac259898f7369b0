// Stand-in for NGUI 2's widgets and panels: labels, sprites and textures hold their text, colour, sprite
// name and texture; a widget's size is its transform's scale; UIRoot keeps the list of roots.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    [SerializeField] Color mColor = Color.white;

    public Color color { get { return mColor; } set { mColor = value; } }
}

public class UILabel : UIWidget
{
    [SerializeField] string mText = "";

    public string text { get { return mText; } set { mText = value ?? ""; } }
}

public class UISprite : UIWidget
{
    [SerializeField] string mSpriteName = "";

    public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }
}

public class UITexture : UIWidget
{
    [SerializeField] Texture mTexture;

    public Texture mainTexture { get { return mTexture; } set { mTexture = value; } }
}

public class UIPanel : MonoBehaviour
{
}

public class UIRoot : MonoBehaviour
{
    public static List<UIRoot> list = new List<UIRoot>();

    /// <summary>The UI's height in virtual pixels, whatever the screen's.</summary>
    public int manualHeight = 720;

    void OnEnable() { list.Add(this); }
    void OnDisable() { list.Remove(this); }
}
