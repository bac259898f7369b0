/*
 * Forwards trigger events as SendMessage calls to a list of listeners, on enter, on exit or on
 * both. The m_oneShot setting uses a single m_sent flag that enter and exit share, so in one-shot
 * mode only the first event of either kind sends anything.
 */
using UnityEngine;

/// <summary>
/// Generalized script to send messages to anything that requires it in a trigger event.
/// </summary>
[RequireComponent(typeof(BoxCollider))]
public class EventTrigger : MonoBehaviour 
{
	[System.Serializable]
	public struct Listeners
	{
		public GameObject m_reciever;
		public string m_functionName;
		public Tutorial.TutorialSteps m_objectName;
		public bool m_sendObject;
		public bool m_enableDisabledGO;
	}

	public Listeners[] m_listeners;

	public bool m_oneShot;
	public bool m_onTriggerEnter = true;
	public bool m_onTriggerExit;

	private bool m_sent;


	void OnTriggerEnter(Collider other)
	{
		if (!m_onTriggerEnter) return;

		if (m_oneShot && !m_sent)
		{
			m_sent = true;
			SendMessages();
		}
		else if (!m_oneShot)
		{
			SendMessages();
		}
	}

	void OnTriggerExit(Collider other)
	{
		if (!m_onTriggerExit) return;

		if (m_oneShot && !m_sent)
		{
			m_sent = true;
			SendMessages();
		}
		else if (!m_oneShot)
		{
			SendMessages();
		}
	}

	private void SendMessages()
	{
		foreach(Listeners listener in m_listeners)
		{
			// Plain listeners can be activated first and are only messaged while active; listeners
			// with m_sendObject get m_objectName as the argument, whatever their active state.
			if (!listener.m_sendObject)
			{
				if (listener.m_enableDisabledGO)
				{
					listener.m_reciever.SetActive(true);
				}
			
				if (listener.m_reciever.activeSelf)
					listener.m_reciever.SendMessage(listener.m_functionName);
			}
			else
			{
				listener.m_reciever.SendMessage(listener.m_functionName, listener.m_objectName);
			}
		}
	}




}
