/*
 * Fills a fixed set of level buttons with a scrolling window over all levels, starting at the last
 * level played. Start and RefreshMenu read that level from PlayerPrefs. UpdateButtons keeps the
 * window in range and writes each button's number, title, description and status. GoUp and GoDown
 * shift the window by one level before redrawing.
 */
using System;
using UnityEngine;

public class LevelSelect : MonoBehaviour
{
    [Serializable]
    public struct LevelSelectButton
    {
        public LevelButton m_lvlBtnScript;
        public UILabel m_Label;
        public UILabel m_Title;
        public UILabel m_ShortDesc;

    }

    [Serializable]
    public struct LevelSelectDescriptions
    {
        public string m_Title;
        public string m_ShortDesc;        
    }

    public LevelSelectButton[] m_buttons;
    public LevelSelectDescriptions[] m_descriptions;
    public int m_totalNumberOfLevels;
    private int m_buttonsOnDisplay;
    private int m_topButtonNumber;
    private bool m_allLevelsUnlocked;

    // Use this for initialization
    void Start()
    {
        m_buttonsOnDisplay = m_buttons.Length;

        m_allLevelsUnlocked = FindObjectOfType<MenusManager>().AllLevelsUnlocked;
        m_topButtonNumber = PlayerPrefs.GetInt("LastLevelPlayed", 0);

        UpdateButtons();
    }

    public void RefreshMenu()
    {
        m_topButtonNumber = PlayerPrefs.GetInt("LastLevelPlayed", 0);
        UpdateButtons();
    }

    public void UpdateButtons()
    {
        // Keeps the window inside the level list: with 20 levels and 5 buttons, a last-played
        // index of 18 becomes 15, so the buttons show levels 16 to 20.
        m_topButtonNumber = m_topButtonNumber > (m_totalNumberOfLevels - m_buttonsOnDisplay) ? m_totalNumberOfLevels - m_buttonsOnDisplay : m_topButtonNumber;

        int routeNumFrom = m_topButtonNumber;
        for (int k = 0; k < m_buttonsOnDisplay; k++)
        {
            m_buttons[k].m_Label.text = (routeNumFrom + 1).ToString();
            m_buttons[k].m_lvlBtnScript.Awake();       // to reset the button
            // m_descriptions is indexed by level, so it needs an entry for every level the window
            // can reach.
            m_buttons[k].m_Title.text = m_descriptions[routeNumFrom].m_Title;
            m_buttons[k].m_ShortDesc.text = m_descriptions[routeNumFrom].m_ShortDesc;
            
            string levelKey = MenusManager.RouteKey + routeNumFrom.ToString();
            // With no saved status, the button gets status 0 only when all levels are unlocked,
            // and -1 otherwise.
            if (!PlayerPrefs.HasKey(levelKey))   // first time playing, no level has been completed
            {               
                m_buttons[k].m_lvlBtnScript.SetStatus(m_allLevelsUnlocked && routeNumFrom < m_totalNumberOfLevels ? 0 : -1);
            }
            else
            {
                m_buttons[k].m_lvlBtnScript.SetStatus(PlayerPrefs.GetInt(levelKey));
            }   

            routeNumFrom += 1;
            
            
        }       
    }

    public void GoDown() //need to change the route from and to by 1
    {
        // Moves one level forward unless the last button already shows the final level.
        m_topButtonNumber = m_topButtonNumber < (m_totalNumberOfLevels - m_buttonsOnDisplay) ? m_topButtonNumber + 1 : m_topButtonNumber;
        UpdateButtons();
    }

    public void GoUp()
    {
        m_topButtonNumber = m_topButtonNumber > 0 ? m_topButtonNumber - 1 : m_topButtonNumber;
        UpdateButtons();
    }
}
