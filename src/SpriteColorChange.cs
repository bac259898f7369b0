/*
 * Makes a UI sprite pulse between its starting colour and m_finalColor. EnableColorChange starts
 * ChangeWay, which flips the direction every m_blinkSpeed seconds. Meanwhile Update eases the
 * colour toward whichever end is current. StopColorChange restores the starting colour and stops
 * the flipping.
 */
using UnityEngine;
using System.Collections;

public class SpriteColorChange : MonoBehaviour 
{
	public float m_colorChangeSpeed;
	public float m_blinkSpeed;
	public Color m_finalColor;

	private Color m_initialColor;
	private UISprite m_sprite;

	public bool m_enabled;

	private bool m_towards = true;
	void Awake () 
	{

		m_enabled = false;
		m_sprite = GetComponent<UISprite>();
		m_initialColor = m_sprite.color;
	}

	public void EnableColorChange()
	{
		m_enabled = true;
		StartCoroutine(ChangeWay());
	}

	public void StopColorChange()
	{
		m_enabled = false;
		// Restores the colour immediately and ends the running ChangeWay.
		m_sprite.color = m_initialColor;
		// Resetting the direction makes the next enable start by moving toward m_finalColor.
		m_towards = true;
		StopAllCoroutines();
	}

	IEnumerator ChangeWay()
	{
		yield return new WaitForSeconds(m_blinkSpeed);

		m_towards = !m_towards;

		if (m_enabled)
		{
			StartCoroutine(ChangeWay());
		}
	}

	// Update is called once per frame
	void Update () 
	{
		if (m_enabled)
		{
			if (m_towards)
			{
				// Each frame closes a fixed share of the remaining gap; with speed 5 and deltaTime
				// 0.02 that is 10%, so the colour may not reach either end before the next flip.
				m_sprite.color = Color.Lerp(m_sprite.color, m_finalColor, m_colorChangeSpeed*Time.deltaTime);
			}
			else
			{
				m_sprite.color = Color.Lerp(m_sprite.color, m_initialColor, m_colorChangeSpeed*Time.deltaTime);
			}
		}
	}
}
