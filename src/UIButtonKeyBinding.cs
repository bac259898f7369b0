using UnityEngine;

/// <summary>
/// Attaching this script to a widget will let you bind one of your keys to it, resulting in a simulated button click.
/// Example: binding TAB to cycle through input fields in a form or WASD for an arrow pad.
/// </summary>

[AddComponentMenu("Game/UI/Button Key Binding")]
public class UIButtonKeyBinding : MonoBehaviour
{
	public KeyCode keyCode;

	void Update ()
	{
		// Skipped while a text field has focus, so typing does not fire buttons.
		if (!UICamera.inputHasFocus && keyCode != KeyCode.None)
		{
			if (Input.GetKeyDown(keyCode)) SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			// Release sends OnPress false before OnClick, in the same order as a pointer click.
			if (Input.GetKeyUp(keyCode)) SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			if (Input.GetKeyUp(keyCode)) SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		}
	}
}
