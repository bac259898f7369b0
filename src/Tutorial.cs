using UnityEngine;

/// <summary>
/// The tutorial of route 0: its EventTriggers send the steps, each shown on the tutorial's label with
/// a sound. The level number is kept here for analytics.
/// </summary>
public class Tutorial : MonoBehaviour
{
    /// <summary>
    /// The steps that route 0's triggers send, in flight order.
    /// </summary>
    public enum TutorialSteps
    {
        TakeOff,
        GearUp,
        Checkpoints,
        GearDown,
        Landing
    }

    public static Tutorial instance;

    /// <summary>
    /// The level that analytics names; 99 is free flight.
    /// </summary>
    public static int LevelNumber;

    public UILabel m_label;

    /// <summary>
    /// The text of each step, by its index in TutorialSteps.
    /// </summary>
    public string[] m_stepTexts =
    {
        "Hold the throttle up and the aircraft lifts off past take-off speed.",
        "Raise the gear once you are airborne.",
        "Fly through the checkpoints; the arrow points at the next one.",
        "Lower the gear before landing.",
        "Touch down on the runway, brake and stop in the marked area."
    };

    private bool m_ready;

    void Awake()
    {
        instance = this;
        m_label.gameObject.SetActive(false);
    }

    /// <summary>
    /// Starts the tutorial over, ready for its steps.
    /// </summary>
    public void InitializeTutorial()
    {
        m_ready = true;
        m_label.text = string.Empty;
        m_label.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows the step a trigger sends and sounds it.
    /// </summary>
    public void ShowStep(TutorialSteps step)
    {
        if (!m_ready)
            return;

        m_label.text = m_stepTexts[(int)step];
        m_label.gameObject.SetActive(true);

        var sounds = FindObjectOfType<AircraftSounds>();
        if (sounds != null)
            sounds.PlayOpenTutorialSound();
    }

    /// <summary>
    /// Hides the tutorial until it is initialized again.
    /// </summary>
    public void DisableTutorial()
    {
        m_ready = false;
        m_label.gameObject.SetActive(false);
    }
}
