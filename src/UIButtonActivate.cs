using UnityEngine;

/// <summary>
/// This script, when added to a button, will set the active state of the target object when clicked.
/// </summary>

[AddComponentMenu("NGUI/Interaction/Button Activate")]
public class UIButtonActivate : MonoBehaviour
{
	public GameObject target;
	public bool state = true;

	void OnClick ()
	{
		// Without a target this does nothing; state chooses show or hide.
		if (target != null) NGUITools.SetActive(target, state);
	}
}
