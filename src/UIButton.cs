using UnityEngine;

/// <summary>
/// Very simple UI button script that relies on a BoxCollider instead of a UIPanel for its bounds.
/// </summary>

[AddComponentMenu("NGUI/Interaction/Button")]
public class UIButton : UIButtonColor
{
	public Color disabledColor = Color.grey;
	
	protected override void OnEnable ()
	{
		//OnEnable() is called when script reloads - use the opportunity to update button on/off state
		if (isEnabled)
		{
			base.OnEnable();
		}
		else
		{
			UpdateColor(false, true);
		}
	}
	
	public override void OnHover (bool isOver)
	{
		if (isEnabled)
			base.OnHover(isOver);
	}
	
	public override void OnPress (bool isPressed)
	{
		if (isEnabled)
			base.OnPress(isPressed);
	}
	
	public bool isEnabled
	{
		get
		{
			// Enabled state is the collider's state; with no collider the button reads as
			// disabled.
			Collider col = this.collider;
			return (col && col.enabled);
		}
		
		set
		{
			Collider col = this.collider;
			// Without a collider, setting has no effect.
			if (!col) return;
			
			if (col.enabled != value)
			{
				col.enabled = value;
				UpdateColor(value, false);
			}
		}
	}
		
	/// <summary>
	/// Update the button's color based on whether isEnabled is set to true or false.
	/// </summary>
	
	public void UpdateColor (bool shouldBeEnabled, bool immediate)
	{
		if(tweenTarget)
		{
			// Save the starting state on first change
			if (!mStarted)
			{
				mStarted = true;
				Init();
			}
			
			Color c = shouldBeEnabled ? defaultColor : disabledColor;
			
			TweenColor tc = TweenColor.Begin(tweenTarget, 0.15f, c);
			
			// Snap straight to the colour and stop the tween.
			if (immediate)
			{
				tc.color = c;
				tc.enabled = false;
			}
		}
	}
}
