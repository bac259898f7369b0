/*
 * Shows the aircraft's progress toward a target as the width of a light sprite. The width is the
 * starting width times the aircraft's distance from m_from, divided by the distance from m_from to
 * m_target. With a total of 100 and the aircraft 25 away, the light is 25% of its starting width.
 * Enable and disable show or hide the object and start or stop the light's blinking.
 */
using UnityEngine;

public class WaterRefillTank : MonoBehaviour 
{
	public UISprite m_frontLight;

	public Transform m_from;
	public Transform m_target;

	public AircraftController m_controller;

	private float m_totalDist;
	private float m_currentDist;
	private float m_initialSize;
	// Use this for initialization
	void Start () 
	{
		m_totalDist = Vector3.Distance(m_from.position, m_target.position);

		m_initialSize = m_frontLight.transform.localScale.x;
	
	}
	public void EnableObject()
	{
		gameObject.SetActive(true);
		m_frontLight.GetComponent<SpriteColorChange>().EnableColorChange();
	}
	
	public void DisableObject()
	{
		m_frontLight.GetComponent<SpriteColorChange>().StopColorChange();
		gameObject.SetActive(false);
	}

	// Update is called once per frame
	void Update () 
	{
		UpdateSprites();
	}
	private void UpdateSprites()
	{
		if (m_controller == null)
		{
			// When no controller is assigned, one is looked up and this frame is skipped.
			m_controller = FindObjectOfType<AircraftController>();
			return;
		}

		m_currentDist = Vector3.Distance(m_controller.transform.position, m_from.position);

		// The ratio is not clamped, so the light grows wider than its starting size once the
		// aircraft is farther from m_from than m_target is.
		m_frontLight.transform.localScale = new Vector3(m_initialSize * (m_currentDist/m_totalDist), m_frontLight.transform.localScale.y, 1);
	}
}
