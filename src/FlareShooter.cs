/*
 * Fires flares upward on a timer as a countdown. StartShooting runs only when not already active
 * and waits one interval before the first flare. Each cycle spawns a flare, waits, and repeats
 * until the count reaches m_numberRounds, when GameOver stops shooting and ends the game through
 * the aircraft. While active, Update shows the progress on a label.
 */
using UnityEngine;
using System.Collections;

public class FlareShooter : MonoBehaviour 
{

	public int m_numberRounds;
	public float m_timeBetweenRounds;
	public float m_speed;
	public GameObject m_flare;

	public UILabel m_messageLabel;

	private int m_currentRound;
	private bool m_active;

	void Awake () 
	{
		// The count is reset only here, so starting again after StopShooting carries on from the
		// earlier count.
		m_currentRound = 0;
	}

	public void StartShooting()
	{
		if (!m_active)
		{
			m_active = true;
			StartCoroutine(DelayStart());
		}
	}

	public void StopShooting()
	{
		print ("Current round:" + m_currentRound);
	
		m_active = false;	
		StopAllCoroutines();
	}

	IEnumerator DelayStart()
	{

		yield return new WaitForSeconds(m_timeBetweenRounds);
		StartCoroutine(StartShootingCycle());
	}

	IEnumerator StartShootingCycle()
	{
		// The count rises before firing, so with m_numberRounds 3 the game ends after the third
		// flare's wait.
		m_currentRound++;

		GameObject flare = (GameObject)Instantiate(m_flare, transform.position + Vector3.up*2, Quaternion.identity);
		flare.transform.parent = transform;
		flare.rigidbody.AddForce(Vector3.up * m_speed);


		yield return new WaitForSeconds(m_timeBetweenRounds);

		if (m_currentRound >= m_numberRounds)
		{
			GameOver();
		}

		// GameOver has already cleared m_active through StopShooting, so no further cycle starts
		// after the last round.
		if (m_active)
		{
			StartCoroutine(StartShootingCycle());
		}
	}

	private void GameOver()
	{
		StopShooting();
		FindObjectOfType<AircraftController>().GameOver("You did not get to the runway in time");
	}

	void Update()
	{
		if (m_messageLabel != null && m_active)
		{
			// Clamped so the label never shows more rounds than the total.
			if (m_currentRound > m_numberRounds)
			{
				m_currentRound = m_numberRounds;
			}

			m_messageLabel.text = "Flares: " + m_currentRound + "/" + m_numberRounds;
		}
	}
}
