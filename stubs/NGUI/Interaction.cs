// Stand-in for NGUI 2's interaction scripts: UIButtonColor and TweenColor tween the target widget's
// colour, UIButtonMessage sends its function on click while enabled, UICheckbox and UISlider send
// their function when their value changes, UIPopupList holds its items and selection.
using System.Collections.Generic;
using UnityEngine;

/// <summary>NGUI's base for scripts that run on real time rather than scaled time.</summary>
public class IgnoreTimeScale : MonoBehaviour
{
}

public class TweenColor : MonoBehaviour
{
    public Color from = Color.white;
    public Color to = Color.white;
    public float duration = 1f;

    float mFactor;

    /// <summary>The colour of the widget on this object.</summary>
    public Color color
    {
        get
        {
            UIWidget widget = GetComponent<UIWidget>();
            return widget != null ? widget.color : to;
        }
        set
        {
            UIWidget widget = GetComponent<UIWidget>();
            if (widget != null) widget.color = value;
        }
    }

    void Update()
    {
        mFactor = duration > 0f ? Mathf.Clamp01(mFactor + Time.unscaledDeltaTime / duration) : 1f;
        color = Color.Lerp(from, to, mFactor);
        if (mFactor >= 1f) enabled = false;
    }

    /// <summary>Tweens the widget on the object from its current colour to the given one.</summary>
    public static TweenColor Begin(GameObject go, float duration, Color color)
    {
        TweenColor tc = go.GetComponent<TweenColor>();
        if (tc == null) tc = go.AddComponent<TweenColor>();
        tc.from = tc.color;
        tc.to = color;
        tc.duration = duration;
        tc.mFactor = 0f;
        tc.enabled = true;
        if (duration <= 0f)
        {
            tc.color = color;
            tc.enabled = false;
        }
        return tc;
    }
}

public class UIButtonColor : MonoBehaviour
{
    public GameObject tweenTarget;
    public Color hover = new Color(0.6f, 1f, 0.2f, 1f);
    public Color pressed = Color.grey;
    public float duration = 0.2f;

    protected Color defaultColor = Color.white;
    protected bool mStarted;

    void Start()
    {
        if (!mStarted)
        {
            mStarted = true;
            Init();
        }
    }

    /// <summary>Takes the target widget's colour as the default one.</summary>
    protected void Init()
    {
        if (tweenTarget == null) tweenTarget = gameObject;
        UIWidget widget = tweenTarget.GetComponent<UIWidget>();
        if (widget != null) defaultColor = widget.color;
    }

    protected virtual void OnEnable()
    {
        if (mStarted) TweenColor.Begin(tweenTarget, duration, defaultColor);
    }

    public virtual void OnHover(bool isOver)
    {
        Start();
        TweenColor.Begin(tweenTarget, duration, isOver ? hover : defaultColor);
    }

    public virtual void OnPress(bool isPressed)
    {
        Start();
        TweenColor.Begin(tweenTarget, duration, isPressed ? pressed : defaultColor);
    }
}

public class UIButtonMessage : MonoBehaviour
{
    public GameObject target;
    public string functionName;

    /// <summary>Sends the function to the target (or this object) with the clicked object.</summary>
    void OnClick()
    {
        if (!enabled || string.IsNullOrEmpty(functionName)) return;
        GameObject receiver = target != null ? target : gameObject;
        receiver.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
    }
}

public class UICheckbox : MonoBehaviour
{
    public GameObject eventReceiver;
    public string functionName = "OnActivate";

    [SerializeField] bool mChecked;

    public bool isChecked
    {
        get { return mChecked; }
        set
        {
            if (mChecked == value) return;
            mChecked = value;
            NGUITools.Notify(eventReceiver, functionName, value);
        }
    }

    void OnClick()
    {
        if (enabled) isChecked = !isChecked;
    }
}

public class UISlider : MonoBehaviour
{
    public GameObject eventReceiver;
    public string functionName = "OnSliderChange";

    [SerializeField] float rawValue = 1f;

    public float sliderValue
    {
        get { return rawValue; }
        set
        {
            float v = Mathf.Clamp01(value);
            if (rawValue == v) return;
            rawValue = v;
            NGUITools.Notify(eventReceiver, functionName, v);
        }
    }
}

public class UIPopupList : MonoBehaviour
{
    public List<string> items = new List<string>();
    public GameObject eventReceiver;
    public string functionName = "OnSelectionChange";

    [SerializeField] string mSelectedItem;

    public string selection
    {
        get { return mSelectedItem; }
        set
        {
            if (mSelectedItem == value) return;
            mSelectedItem = value;
            NGUITools.Notify(eventReceiver, functionName, value);
        }
    }
}
