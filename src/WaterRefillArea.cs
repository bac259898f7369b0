/*
 * Tracks whether the aircraft is inside the refill zone and drives the water effects. Leaving the
 * zone while refilling ends the game. WaterDropStart shows the dispenser and arms a single use.
 * WaterDropEnd then hides the dispenser and wins the mission once for each arming.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class WaterRefillArea : MonoBehaviour 
{
	public bool m_refilling;
	public bool m_insideArea;

	private bool m_oneTime;

	void Awake()
	{
		m_refilling = false;
		m_insideArea = false;
	}


	void OnTriggerEnter()
	{
		m_insideArea = true;
		print ("Inside");
	}
	void OnTriggerExit()
	{
		print ("Outside");
		m_insideArea = false;

		// Calling RefillEnd before the aircraft leaves clears m_refilling and avoids the game
		// over.
		if (m_refilling)
		{
			FindObjectOfType<AircraftController>().GameOver("You have to stay close to the ocean to refill your entire tank.");
		}
	}
	public void RefillStart()
	{
		FindObjectOfType<ComponentHolder>().ShowWaterAbsorber(true);
		m_refilling = true;
	}

	public void RefillEnd()
	{
		FindObjectOfType<ComponentHolder>().ShowWaterAbsorber(false);
		m_refilling = false;
	}

	public void WaterDropStart()
	{
		FindObjectOfType<ComponentHolder>().ShowWaterDispencer(true);
		m_oneTime = true;
	}

	public void WaterDropEnd()
	{
		if (m_oneTime)
		{
			m_oneTime = false;
			FindObjectOfType<ComponentHolder>().ShowWaterDispencer(false);

			FindObjectOfType<FlightRoutesManager>().WinMissionNow();
		}
	}

}
