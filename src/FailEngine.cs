/*
 * Simulates repeated engine failure after a lightning strike. StrikeLightning finds the aircraft,
 * shows the lightning and starts a loop. RestartEngines blinks the engine light for
 * m_engineRestartTime, then BrakeEngineIn gives m_normalFlightTime of normal flight before failing
 * again. While failing, Update forces the aircraft's throttle to 0 every frame.
 */
using UnityEngine;
using System.Collections;

public class FailEngine : MonoBehaviour 
{
	public float m_engineRestartTime;
	public float m_normalFlightTime;

	public GameObject m_lightning;

	public SpriteColorChange m_engineLight;

	private AircraftController m_plane;

	private bool m_failingEngine;

	void Start () 
	{
		print ("NO");
		m_engineLight.transform.parent.gameObject.SetActive(true);
		m_failingEngine = false;

	}

	public void StrikeLightning()
	{
		m_plane = FindObjectOfType<AircraftController>();

		m_lightning.SetActive(true);
		m_failingEngine = true;
		StartCoroutine(RestartEngines());
	}

	private IEnumerator RestartEngines()
	{
		m_engineLight.EnableColorChange();


		yield return new WaitForSeconds(m_engineRestartTime);

		m_failingEngine = false;
		StartCoroutine(BrakeEngineIn());

	}

	private IEnumerator BrakeEngineIn()
	{
		m_engineLight.StopColorChange();

		yield return new WaitForSeconds(m_normalFlightTime);

		m_failingEngine = true;
		StartCoroutine(RestartEngines());
	}

	void Update () 
	{
		if (m_failingEngine)
		{
			// m_failingEngine only becomes true in paths that run after StrikeLightning, so
			// m_plane is already assigned here.
			m_plane.Throttle = 0;
		}

	}
	void OnEnable()
	{
		m_engineLight.transform.parent.gameObject.SetActive(true);
	}

	void OnDisable()
	{
		m_engineLight.transform.parent.gameObject.SetActive(false);
	}
}
