/*
 * Hides or shows every GameObject in the public array at once; the two methods differ only in the
 * active flag passed.
 */
using UnityEngine;

public class PropellersBlur : MonoBehaviour
{
	public GameObject[] m_propellersBlur;
	
	public void HideBlur()
	{
		for (int i = 0; i < m_propellersBlur.Length; i++) {
			m_propellersBlur[i].gameObject.SetActive(false);
		}
	}
	
	public void ShowBlur()
	{
		for (int i = 0; i < m_propellersBlur.Length; i++) {
			m_propellersBlur[i].gameObject.SetActive(true);
		}
	}
}
