/*
 * Shakes the follow camera while a rigidbody on this rough patch moves faster than 2 units per
 * second. The time between bumps is 8 divided by the speed, so a speed of 16 gives 0.5. Below that
 * speed, or with no contact, the shake is stopped every frame.
 */
using UnityEngine;

public class RoughRoad : MonoBehaviour 
{
	public SmoothFollow m_smoothFollow;
	public SmoothFollow.RoadBumpSettings m_roadSettings;

	private Rigidbody m_rigidBody;

	
	private bool inContact;
	void OnTriggerEnter(Collider other)
	{
		// The most recent entering collider's rigidbody replaces any earlier one, and any exit
		// ends contact.
		m_rigidBody = other.GetComponentInParent<Rigidbody>();
		m_smoothFollow.LoadRoadSettings(m_roadSettings);
		inContact = true;
	}

	void OnTriggerExit(Collider other)
	{
		m_smoothFollow.StopShake();
		inContact = false;
	}

	void Update()
	{
		if (m_rigidBody != null && inContact)
		{
			if (m_rigidBody.velocity.magnitude > 2)
			{
				if (m_rigidBody.velocity.magnitude != 0)
				{
					m_smoothFollow.m_roadBumpSettings.roadBumpinessTime = 8 / m_rigidBody.velocity.magnitude;
				}
				m_smoothFollow.StartShake();
			}
			else
			{
				m_smoothFollow.StopShake();
			}
		}
		else
		{
			m_smoothFollow.StopShake();
		}
	}



}
