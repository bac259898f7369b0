using UnityEngine;

/// <summary>
/// Very simple script that aids in creating a rudimentary language menu -- just pop it onto the same object
/// as the UIPopupList component.
/// </summary>

[RequireComponent(typeof(UIPopupList))]
[AddComponentMenu("NGUI/Interaction/Language Selection")]
public class LanguageSelection : MonoBehaviour
{
	UIPopupList mList;

	void Start ()
	{
		mList = GetComponent<UIPopupList>();
		// The list is filled before the receiver is set; selections then reach OnLanguageSelection
		// by name.
		UpdateList();
		mList.eventReceiver = gameObject;
		mList.functionName = "OnLanguageSelection";
	}

	/// <summary>
	/// Refresh the list of languages using Localization.instance.languages.
	/// </summary>

	void UpdateList ()
	{
		// With no languages the popup keeps its existing items.
		if (Localization.instance != null && Localization.instance.languages != null && Localization.instance.languages.Length > 0)
		{
			mList.items.Clear();

			for (int i = 0, imax = Localization.instance.languages.Length; i < imax; ++i)
			{
				TextAsset ta =  Localization.instance.languages[i];
				// Null entries are skipped, so item positions may not match the languages array.
				if (ta != null) mList.items.Add(ta.name);
			}
			mList.selection = Localization.instance.currentLanguage;
		}
	}

	void OnLanguageSelection (string language)
	{
		if (Localization.instance != null) Localization.instance.currentLanguage = language;
	}
}
