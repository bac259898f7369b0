using UnityEngine;

/// <summary>
/// Sits on the aircraft and holds the parts that missions show and hide.
/// </summary>
public class ComponentHolder : MonoBehaviour
{
    public GameObject m_waterAbsorber;
    public GameObject m_waterDispencer;

    public void ShowWaterAbsorber(bool show)
    {
        m_waterAbsorber.SetActive(show);
    }

    public void ShowWaterDispencer(bool show)
    {
        m_waterDispencer.SetActive(show);
    }
}
