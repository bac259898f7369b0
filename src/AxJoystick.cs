/*
 * Drives a joystick thumb from a touch and reports its offset. On the first press, OnPress records
 * the thumb's start position, the area it may move in, and per-axis scale factors. OnPress and
 * OnDrag then cast the touch onto a plane facing the widget and clamp the thumb to that area.
 * SetTargetPosition sends the offset, normalized and optionally curved, to eventReceiver via
 * SendMessage. The start data is computed only on the first press and is shared by every later
 * press, drag and reset.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Interaction/Ax Joystick")]
public class AxJoystick : IgnoreTimeScale
{
    /// <summary>
    /// Sentinel for touchID meaning no touch has arrived yet; it is never restored after release.
    /// </summary>
    private const int InitialFlag = 9999999;
    
    public bool xAxis = true;
    public bool yAxis = true;
    public Transform thumb;
    public bool resetOnUnpress = true;
    /// <summary>
    /// Shapes the output curve with the sign kept: 1 leaves it linear, 2 turns an offset of 0.5
    /// into 0.25.
    /// </summary>
    public float exponentialCoef = 1f;
    public GameObject eventReceiver;
    public string functionName = "OnJoystickChange";
    private int touchID = InitialFlag;
    private Plane intersPlane;
    private bool isPressed;
    private Vector3 originalThumbPos;
    private Vector2 minBounds;
    private Vector2 maxBounds;
    private Vector2 factorNormalize;
    public void ResetThumbPos()
    {
        // Before the first press originalThumbPos has not been recorded, so a reset is skipped.
        if (this.touchID != InitialFlag)
        {
            this.SetTargetPosition(true);
        }
    }
    
	void OnPress(bool pressed)
    {
        if (base.enabled && NGUITools.GetActive(gameObject) && (this.thumb != null))
        {
            if (pressed)
            {
                if (!this.isPressed)
                {
                    if (this.touchID == InitialFlag)
                    {
                        this.originalThumbPos = this.thumb.position;
                        Bounds bounds = NGUIMath.CalculateAbsoluteWidgetBounds(this.thumb);
                        Vector2 thumbExtents = bounds.extents;
                        bounds = NGUIMath.CalculateAbsoluteWidgetBounds(base.transform);
                        this.minBounds = bounds.min;
                        this.maxBounds = bounds.max;
                        // Shrinking the background bounds by the thumb's half-size keeps the whole
                        // thumb inside; for a background spanning x -100..100 and thumb extents of
                        // 20, the thumb centre is held to -80..80.
                        this.minBounds += thumbExtents;
                        this.maxBounds -= thumbExtents;
                        // Each factor is the reciprocal of the longer reach from start to edge, so
                        // the farther edge maps to 1; with start 0 and range -80..80, a thumb at x
                        // 40 reports 0.5.
                        this.factorNormalize = new Vector2(1.0f / Mathf.Max(this.originalThumbPos.x - this.minBounds.x, this.maxBounds.x - this.originalThumbPos.x), 1.0f / Mathf.Max(this.originalThumbPos.y - this.minBounds.y, this.maxBounds.y - this.originalThumbPos.y));
                    }
                    this.touchID = UICamera.currentTouchID;
                    this.isPressed = true;
                    // The plane's normal is the widget's back direction, and it passes through the
                    // hit point, so later touches project onto the joystick's surface.
                    this.intersPlane = new Plane((base.transform.rotation * Vector3.back), UICamera.lastHit.point);
                    this.SetTargetPosition(false);
                }
            }
            else if (this.isPressed && (this.touchID == UICamera.currentTouchID))
            {
                this.isPressed = false;
                if (this.resetOnUnpress)
                {
                    this.SetTargetPosition(true);
                }
            }
        }
    }

	void OnDrag(Vector2 delta)
    {
        if (((this.isPressed && (this.touchID == UICamera.currentTouchID)) && base.enabled) && (NGUITools.GetActive(gameObject) && (this.thumb != null)))
        {
            // Lets UICamera judge this touch's click by how far it has moved.
            UICamera.currentTouch.clickNotification = UICamera.ClickNotification.BasedOnDelta;
            this.SetTargetPosition(false);
        }
    }

    private void SetTargetPosition(bool reset = false)
    {
        if (!reset)
        {
            float distanceToPoint = 0f;
            Ray ray = UICamera.currentCamera.ScreenPointToRay(UICamera.currentTouch.pos);
            // If the ray misses the plane, the thumb stays put but the current offset is still
            // sent.
            if (this.intersPlane.Raycast(ray, out distanceToPoint))
            {
                 Vector3 position = this.thumb.position;
                Vector3 touchPoint = ray.GetPoint(distanceToPoint);
                if (this.xAxis)
                {
                    position.x = Mathf.Clamp(touchPoint.x, this.minBounds.x, this.maxBounds.x);
                }
                if (this.yAxis)
                {
                    position.y = Mathf.Clamp(touchPoint.y, this.minBounds.y, this.maxBounds.y);
                }
                this.thumb.position = position;
            }
        }
        else
        {
            this.thumb.position = this.originalThumbPos;
        }
        if ((this.eventReceiver != null) && (!string.IsNullOrEmpty(this.functionName) && Application.isPlaying))
        {
            // Converting to Vector2 drops z, so only the in-plane offset is reported.
            Vector2 messagedelta = this.thumb.position - this.originalThumbPos;
            messagedelta.x *= this.factorNormalize.x;
            messagedelta.y *= this.factorNormalize.y;
            if (this.exponentialCoef != 1f)
            {
                float signX = Mathf.Sign(messagedelta.x);
                float signY = Mathf.Sign(messagedelta.y);
                // Multiplying by the value and its sign squares the magnitude and keeps the
                // direction; -0.5 becomes -0.25.
                if (this.exponentialCoef == 2f)
                {
                    messagedelta.x *= messagedelta.x * signX;
                    messagedelta.y *= messagedelta.y * signY;
                }
                else
                {
                    messagedelta.x = Mathf.Pow(Mathf.Abs(messagedelta.x), this.exponentialCoef) * signX;
                    messagedelta.y = Mathf.Pow(Mathf.Abs(messagedelta.y), this.exponentialCoef) * signY;
                }
            }
            // With DontRequireReceiver, a receiver lacking the method causes no error.
            this.eventReceiver.SendMessage(this.functionName, messagedelta,SendMessageOptions.DontRequireReceiver );
        }
    }
}
