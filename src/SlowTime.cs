/*
 * Writes m_timeScale to Time.timeScale only when it differs from the last value written; the cache
 * starts at 0, so an initial 0 is never written.
 */
using UnityEngine;

public class SlowTime : MonoBehaviour 
{
	[Range(0, 1)]
	public float m_timeScale;

	private float m_previousTimeScale;

	void Update () 
	{
		if (m_timeScale != m_previousTimeScale)
		{
			Time.timeScale = m_timeScale;
			m_previousTimeScale = m_timeScale;
		}
	}
}
