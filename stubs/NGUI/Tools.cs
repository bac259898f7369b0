// Stand-in for NGUI 2's UICamera (the current touch, which the host sets as it presses, drags and
// releases widgets), NGUITools, NGUIMath and Localization (which holds its languages).
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public enum ClickNotification { None, Always, BasedOnDelta }

    public class MouseOrTouch
    {
        public Vector2 pos;
        public ClickNotification clickNotification = ClickNotification.Always;
    }

    public static int currentTouchID = -1;
    public static MouseOrTouch currentTouch;
    public static Camera currentCamera;
    public static RaycastHit lastHit;
    public static bool inputHasFocus;
}

public static class NGUITools
{
    public static bool GetActive(GameObject go) { return go != null && go.activeInHierarchy; }

    public static void SetActive(GameObject go, bool state) { go.SetActive(state); }

    /// <summary>Sends a control's new value to its receiver, when it has one.</summary>
    internal static void Notify(GameObject receiver, string functionName, object value)
    {
        if (receiver != null && !string.IsNullOrEmpty(functionName))
            receiver.SendMessage(functionName, value, SendMessageOptions.DontRequireReceiver);
    }
}

public static class NGUIMath
{
    /// <summary>The world bounds of the active widgets under a transform; each is a quad the size of its scale.</summary>
    public static Bounds CalculateAbsoluteWidgetBounds(Transform trans)
    {
        UIWidget[] widgets = trans.GetComponentsInChildren<UIWidget>();
        if (widgets.Length == 0) return new Bounds(trans.position, Vector3.zero);
        bool first = true;
        Bounds b = new Bounds();
        foreach (UIWidget w in widgets)
        {
            Transform t = w.transform;
            Vector3 scale = t.lossyScale;
            Vector3 right = t.right * (scale.x * 0.5f), up = t.up * (scale.y * 0.5f);
            foreach (Vector3 corner in new[] { t.position - right - up, t.position + right + up, t.position - right + up, t.position + right - up })
            {
                if (first) { b = new Bounds(corner, Vector3.zero); first = false; }
                else b.Encapsulate(corner);
            }
        }
        return b;
    }
}

public class Localization : MonoBehaviour
{
    static Localization mInstance;

    public TextAsset[] languages;

    [SerializeField] string mLanguage;

    public static Localization instance
    {
        get
        {
            if (mInstance == null) mInstance = FindObjectOfType<Localization>();
            return mInstance;
        }
    }

    public string currentLanguage { get { return mLanguage; } set { mLanguage = value; } }
}
