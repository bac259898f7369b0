/*
 * Drops an agent from a plane and flies a second plane toward a target with an up-and-down swing.
 * Start records where that plane begins and ends, then hides it. FindPlane shows the plane, finds
 * the aircraft and starts an endless five-second toggle. In Update, setting dropAgent spawns the
 * agent once, points the follow camera at it and wins the mission. The agent then eases toward
 * m_targetToLand, and the plane keeps moving for as long as m_cargoPlane is set.
 */
using UnityEngine;
using System.Collections;

public class AgentDrop : MonoBehaviour 
{

	public Transform m_cargoPlane;
	public Transform m_relativePositionTarget;
	public GameObject m_agentPrefab;
	public Transform m_targetToLand;

	public Transform m_plane;
	public Transform m_targetForPlane;
	public float agentDropSpeed;
	public float planeSpeed;
	public bool dropAgent;
	private bool oneTimeDrop;

	public float m_manouverForce = 1f;
	private float m_yForce = 1;
	private bool m_case = true;

	private GameObject m_currentAgent;


 
	private Vector3 m_planeInitialPos;
	private Vector3 m_planeFinalPos;

	private Vector3 m_planeDirection;

	void Start () 
	{
		oneTimeDrop = true;
		m_planeInitialPos = m_plane.transform.position;
		m_planeFinalPos = m_targetForPlane.position;
		// The end point sits 160 units below m_targetForPlane, so FixedTargetLerp moves the plane
		// downward as well as toward the target.
		m_planeFinalPos.y -= 160;
		m_plane.gameObject.SetActive(false);
		m_initialForward = transform.forward;
	}

	public void DeployAgent()
	{
		if (oneTimeDrop)
		{
			oneTimeDrop = false;

			// oneTimeDrop is cleared first, so later calls and later dropAgent flags never spawn a
			// second agent.
			m_currentAgent = (GameObject) Instantiate(m_agentPrefab, transform.position, Quaternion.identity);

			FindObjectOfType<SmoothFollow>().Target = m_currentAgent.transform;

			FindObjectOfType<FlightRoutesManager>().WinMissionNow();
		}
	}

	public void FindPlane()
	{
		m_plane.gameObject.SetActive(true);

		m_cargoPlane = FindObjectOfType<AircraftController>().transform;

		StartCoroutine(ChangeBehaviour());
	}

	private IEnumerator ChangeBehaviour()
	{
		// Each run starts a fresh coroutine after its wait, so m_case flips every 5 seconds until
		// this behaviour's coroutines are stopped.
		m_case = !m_case;
		yield return new WaitForSeconds(5);
		StartCoroutine(ChangeBehaviour());
	}

	// Update is called once per frame
	void Update () 
	{
		if (dropAgent)
		{
			DeployAgent();
			dropAgent = false;
		}

		if (m_currentAgent != null)
		{
			// Zeroing planeSpeed every frame while an agent exists halts UpDownBehaviourV2's
			// translation and pitching.
			planeSpeed = 0;

			Vector3 direction = m_targetToLand.transform.position - m_currentAgent.transform.position;

			// The agent moves by a fixed fraction of the gap that remains, so it slows as it nears
			// the target: 10 units away with agentDropSpeed 2 and deltaTime 0.02, it moves 0.4
			// units this frame.
			direction *= Time.deltaTime * agentDropSpeed;
			Vector3 newPos = m_currentAgent.transform.position + direction;

			m_currentAgent.transform.position = newPos;
		}

		if (m_cargoPlane != null)
		{
			UpDownBehaviourV2();

		}
	}
	private Vector3 m_initialForward;

	void FixedTargetLerp()
	{

		float total = ( m_relativePositionTarget.position - transform.position).magnitude;
		float currentDist = (m_relativePositionTarget.position - m_cargoPlane.position).magnitude;
		
		// With this object 200 units from the reference and the cargo plane 50, alpha is 0.25; a
		// zero total gives the midpoint, and Vector3.Lerp clamps alpha to 0..1.
		float lerpAlpha = total > 0 ? (currentDist / total) : 0.5f;

		m_plane.transform.position = Vector3.Lerp(m_planeInitialPos, m_planeFinalPos, lerpAlpha);
	}

	void UpDownBehaviourV2()
	{


		// m_yForce bounces between -1 and 1: crossing a bound resets it to ±0.9 and reverses
		// m_manouverForce, so with a force of 1 it takes about two seconds to travel from one
		// bound to the other.
		if (m_yForce < -1)
		{
			m_yForce = -0.9f;
			m_manouverForce *= -1f;
		}
		if (m_yForce > 1)
		{
			m_yForce = 0.9f;
			m_manouverForce *= -1f;
		}
		
		m_yForce += m_manouverForce * Time.deltaTime;

		m_planeDirection = m_plane.forward + new Vector3(0, m_yForce, 0);

		if (planeSpeed != 0)
		{
			// The nose only pitches while the plane is moving, so a stopped plane keeps its last
			// attitude.
			m_plane.Rotate(Vector3.left, -(m_yForce/4));
		}


		// The direction is in world space: the plane's forward with the swing added.
		m_plane.Translate(m_planeDirection * Time.deltaTime * planeSpeed, Space.World);
	}

	/// <summary>
	/// Like UpDownBehaviourV2, but the swing is sideways along x from this object's forward, and
	/// the sign flips without resetting m_yForce.
	/// </summary>
	void LeftRightBehvaiour()
	{
		if (m_yForce < -1 || m_yForce > 1)
		{
			m_manouverForce *= -1f;
		}
		
		m_yForce += m_manouverForce * Time.deltaTime;
		
		m_planeDirection = transform.forward + new Vector3(m_yForce, 0, 0);
		
		m_plane.Translate(m_planeDirection * Time.deltaTime * planeSpeed, Space.World);

	}
}
