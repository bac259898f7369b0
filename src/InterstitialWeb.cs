/*
 * Shows a full-screen interstitial panel that pauses the game, counts down a wait, then offers a
 * close button. ShowInterstitial activates the panel and starts a frame counter. While the panel
 * is active, Update advances that counter and holds Time.timeScale at zero. HideInterstitial
 * restores normal time and deactivates the panel.
 */
using UnityEngine;

public class InterstitialWeb : MonoBehaviour
{
    public GameObject m_closeBtn;
    public GameObject m_arrow;
    public UILabel m_countdownLabel;
    public float m_timeOfInterstitial;
    public bool m_forceAd;
    private int m_timeStart;
    private int m_currentTime;
    private bool m_showingInterstitial;
    private AdManager.SimpleCallBack m_callBack;

    private void Awake()
    {
        m_showingInterstitial = false;
    }

    public void ShowInterstitial(AdManager.SimpleCallBack callBack)
    {
        Time.timeScale = 0.0f;
        m_callBack = callBack;
        this.gameObject.SetActive(true);
        m_showingInterstitial = true;
        m_timeStart = 0;
        // Runs the stored callback at once, so m_callBack must be assigned above first; the close
        // button then stays hidden until the countdown ends.
        HideCloseBtn();
        DisplayLabel(true);
    }

    public void HideInterstitial()
    {
        Time.timeScale = 1f;
        m_arrow.SetActive(true);
        m_showingInterstitial = false;
        this.gameObject.SetActive(false);
    }

    private void HideCloseBtn()
    {
        m_callBack();
        m_closeBtn.SetActive(false);
    }

    private void ShowCloseBtn()
    {
        m_closeBtn.SetActive(true);
    }

    private void DisplayLabel(bool display)
    {
        if (!display)
            m_countdownLabel.text = "Try out some of our new games!";
        else
            m_countdownLabel.gameObject.SetActive(display);
    }

    private void Update()
    {
        if (Time.timeScale != 0)
            Time.timeScale = 0;

        if (m_arrow.activeSelf)
            m_arrow.SetActive(false);

        if (m_showingInterstitial)
        {
            m_timeStart++;
            // Counts frames, not seconds, treating 60 frames as one second, so it keeps advancing
            // while timeScale is zero; after 120 frames with m_timeOfInterstitial 5 the label
            // reads 3.
            m_currentTime = m_timeStart / 60;
            m_countdownLabel.text = "Please wait : " + (m_timeOfInterstitial - m_currentTime).ToString();

            // Strictly greater: with 5, the button appears when the count reaches 6, and
            // DisplayLabel(false) then replaces the countdown text.
            if (m_currentTime > m_timeOfInterstitial)
            {
                ShowCloseBtn();
                DisplayLabel(false);
            }
        }
    }
}
