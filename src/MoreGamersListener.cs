/*
 * Keeps one listener alive across scene loads and destroys later copies. While enabled, it stores
 * the click URL and image of the latest banner and logs events when m_debug is set.
 */
using UnityEngine;
using System;

using MG.Enums;
using MG.Events;
using MG.Utils;

public class MoreGamersListener : MonoBehaviour
{
	#region stuff
	[SerializeField]
	bool			m_debug;

	string			m_URLToOpen;
	Texture2D		m_adTexture;
	#endregion stuff

	/// <summary>
	/// Static, so it holds for the whole run and every later copy destroys itself.
	/// </summary>
	static bool 	instanceCreated = false;
	void Awake()
	{
		if (instanceCreated) 
		{
			Destroy(gameObject);
		} 
		else 
		{
			DontDestroyOnLoad(gameObject);
			instanceCreated = true;
				
			m_URLToOpen	= null;
			m_adTexture	= null;
				
		}
	}

	void OnEnable()
	{
		MoreGamers.OnBannerReceived			+= OnBannerReceivedHandler;
		MoreGamers.OnBannerFailedToLoad		+= OnBannerFailedToLoadHandler;
	}

	void OnDisable()
	{
		// Detaches from the static events so a disabled listener is not called.
		MoreGamers.OnBannerReceived			-= OnBannerReceivedHandler;
		MoreGamers.OnBannerFailedToLoad		-= OnBannerFailedToLoadHandler;
	}

	void OnBannerReceivedHandler(object sender,EventBannerArgs args)
	{
		if(m_debug)
			Debug.Log("Ad received: " + args.ClickURL);

		m_URLToOpen	= args.ClickURL;
		m_adTexture = args.Image;
	}
	
	void OnBannerFailedToLoadHandler(object sender,EventArgs args)
	{
		if(m_debug)
			Debug.Log("Ad failed to load");
	}
}
