using UnityEngine;

/// <summary>
/// Small helpers shared by the game's scripts.
/// </summary>
public static class Useful
{
    /// <summary>
    /// The part of a position that ChangeTransformLocalPos sets.
    /// </summary>
    public enum ElemName { X, XY }

    /// <summary>
    /// A receiver object and the function it is sent on aircraft warnings. With no receiver object
    /// the warning goes to the sender itself, so a receiver on the aircraft survives the copy of
    /// receivers from one aircraft to the next.
    /// </summary>
    [System.Serializable]
    public struct EventReceivers
    {
        public GameObject ReceiverObject;
        public string FunctionName;

        public void SendMessage(AircraftSounds.WarnType warnType, GameObject sender)
        {
            GameObject receiver = ReceiverObject != null ? ReceiverObject : sender;
            if (receiver == null || string.IsNullOrEmpty(FunctionName))
                return;

            receiver.SendMessage(FunctionName, warnType, SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Whether flight is steered with the on-screen joysticks and buttons.
    /// </summary>
    public static bool UseTouchControls;

    /// <summary>
    /// True on desktop players and in the editor.
    /// </summary>
    public static bool IsDesktopApp
    {
        get
        {
            switch (Application.platform)
            {
                case RuntimePlatform.WindowsPlayer:
                case RuntimePlatform.WindowsEditor:
                case RuntimePlatform.OSXPlayer:
                case RuntimePlatform.OSXEditor:
                case RuntimePlatform.LinuxPlayer:
                    return true;
                default:
                    return false;
            }
        }
    }

    /// <summary>
    /// The frame's seconds, whatever the time scale.
    /// </summary>
    public static float RealDT { get { return Time.unscaledDeltaTime; } }

    /// <summary>
    /// Sets the named parts of a transform's local position and keeps the others.
    /// </summary>
    public static void ChangeTransformLocalPos(Transform trans, ElemName elem, float x, float y = 0f)
    {
        Vector3 pos = trans.localPosition;
        pos.x = x;
        if (elem == ElemName.XY)
            pos.y = y;
        trans.localPosition = pos;
    }
}
