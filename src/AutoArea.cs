using UnityEngine;

public class AutoArea : MonoBehaviour 
{
	private AircraftUserInput m_userInput;

	private bool m_enabled;

	void Start () 
	{
		m_enabled = true;
	
	}
	void OnEnable()
	{
		m_enabled = true;
	}


	void OnTriggerEnter(Collider other)
	{
		if (m_enabled)
		{
			// Every entry while enabled switches to auto mode with propellers off and blur hidden.
			// Input is cached from the first collider that enters.
			FindObjectOfType<AircraftController>().m_usePropellers = false;


			if (m_userInput == null)
			{
				m_userInput = other.GetComponentInParent<AircraftUserInput>();
			}

			FindObjectOfType<PropellersBlur>().HideBlur();

			if (m_userInput != null)
				m_userInput.InAutoMode = true;
		}
	}

	void OnTriggerExit(Collider other)
	{
		if (m_enabled && m_userInput != null && other.GetComponentInParent<AircraftUserInput>() == m_userInput)
		{
			// Exit acts once per enable, when the aircraft whose input was found on entry leaves.
			// It hands control back with throttle zeroed.
			m_enabled = false;
			m_userInput.InAutoMode = false;
			m_userInput.ZeroThrottle = true;

			FindObjectOfType<AircraftController>().m_usePropellers = false;


			FindObjectOfType<PropellersBlur>().HideBlur();
		}
	}


}
