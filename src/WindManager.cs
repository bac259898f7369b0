/*
 * Pushes the latest rigidbody to enter this trigger with side gusts, applied as acceleration.
 * OnTriggerEnter takes the body and restarts the gust coroutine. That coroutine flips direction,
 * sets a target force, then waits a random gust time and a random pause before repeating.
 * FixedUpdate pushes only during gusts, easing toward the target.
 */
using System.Collections;
using UnityEngine;

public class WindManager : MonoBehaviour
{
	public float m_sideWindPower = 10f;
	public float m_minimumWindTime;
	public float m_maximumWindTime;
	public float m_maxSideWindPower;
	bool m_applyingWind;
	float m_direction = 1f;
	Rigidbody m_rigidBody;
	float m_windTime;
	Vector3 m_currentWindForce;
	Vector3 m_targetWindForce;

	void OnTriggerEnter(Collider other)
	{
		// One gust loop: another collider of the same body, or its re-entry, keeps the running one.
		Rigidbody body = other.GetComponentInParent<Rigidbody>();
		if (body == m_rigidBody)
			return;
		m_rigidBody = body;
		StopAllCoroutines();
		StartCoroutine(ApplyWind());
	}

	IEnumerator ApplyWind()
	{	
		// Flips before each gust, so the first gust uses -1.
		m_direction *= -1f;
		m_applyingWind = true;
		m_windTime = Random.Range(m_minimumWindTime, m_maximumWindTime);
		m_targetWindForce = Vector3.Cross(
			m_rigidBody.transform.forward,
			new Vector3(m_sideWindPower, m_sideWindPower / 3, m_sideWindPower / 2)
		) * m_direction;
		yield return new WaitForSeconds(m_windTime);
		m_applyingWind = false;
		m_windTime = Random.Range(m_minimumWindTime, m_maximumWindTime);
		yield return new WaitForSeconds(m_windTime);
		StartCoroutine(ApplyWind());
	}
	

	void FixedUpdate()
	{
		if (m_rigidBody != null && m_applyingWind)
		{
			// A faster body raises the power, up to the maximum: power 10 at speed 25 gives 25.
			// This shapes only the next gust's target.
			float speedRatio = m_rigidBody.velocity.magnitude/m_sideWindPower;
			if(speedRatio >1)
				m_sideWindPower *= speedRatio;
			
			m_sideWindPower = m_sideWindPower > m_maxSideWindPower ? m_maxSideWindPower : m_sideWindPower;
			m_currentWindForce = Vector3.Lerp(
				m_currentWindForce,
				m_targetWindForce,
				Time.deltaTime
			);
			m_rigidBody.AddForce(
				m_currentWindForce,
				ForceMode.Acceleration
			);
		}
	}
}
