/*
 * Launches missiles at random angles on a timer. StartShooting records the launcher's rotation,
 * creates a RocketParent object beside it to hold the missiles, and starts the cycle. Each cycle
 * turns the launcher from that recorded rotation, spawns a missile above it and pushes it along
 * the launcher's up axis, then waits and repeats while active. Setting m_autoShoot starts shooting
 * once from Update.
 */
using UnityEngine;
using System.Collections;

public class MissileShooter : MonoBehaviour 
{

	public float m_timeBetweenRounds;
	public float m_speed;
	public GameObject m_flare;

	public bool m_autoShoot;

	private bool m_active;
	private GameObject m_parent;
	private Vector3 m_initialRotation;
	
	void Awake () 
	{
		m_active = false;

	}

	void OnEnable()
	{
		m_active = false;
	}

	public void StartShooting()
	{
		if (!m_active)
		{
			m_active = true;
			m_initialRotation = transform.rotation.eulerAngles;

			// A new RocketParent is made on each start after a stop, so missiles from earlier runs
			// keep their own parent.
			m_parent = new GameObject();
			m_parent.name = "RocketParent";
			m_parent.transform.parent = transform.parent;
			StartCoroutine(StartShootingCycle());
		}
	}

	public void StopShooting()
	{
		m_active = false;	
		StopAllCoroutines();
	}

	void Update()
	{
		if (m_autoShoot)
		{
			m_autoShoot = false;
			StartShooting();
		}
	}

	IEnumerator DelayStart()
	{

		yield return new WaitForSeconds(m_timeBetweenRounds);
		StartCoroutine(StartShootingCycle());
	}

	IEnumerator StartShootingCycle()
	{
		// The roll always starts from the recorded rotation, so the random offsets don't build up;
		// the integer Random.Range gives -30 to 29 degrees.
		transform.rotation = Quaternion.Euler(m_initialRotation + new Vector3(0, 0, Random.Range(-30, 30)));
		Vector3 missileRotation = transform.rotation.eulerAngles;
		// The missile spawns with an x rotation 90 degrees below the launcher's.
		missileRotation.x -= 90;

		GameObject missile = (GameObject)Instantiate(m_flare, transform.position + (Vector3.up * 10), Quaternion.Euler(missileRotation));
		missile.transform.parent = m_parent.transform;

		Vector3 missileDirection = transform.up;
		missile.rigidbody.AddForce(missileDirection * m_speed);


		yield return new WaitForSeconds(m_timeBetweenRounds);

		// StopShooting ends the cycle during its wait.
		if (m_active)
		{
			StartCoroutine(StartShootingCycle());
		}
	}


}
