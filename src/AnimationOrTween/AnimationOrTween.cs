using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace AnimationOrTween {
    /// <summary>
    /// Animation direction.
    /// </summary>
    public enum Direction
    {
        /// <summary>
        /// Play the animation in reverse.
        /// </summary>
        Reverse = -1,
        /// <summary>
        /// Automatically toggle the animation between forward and reverse modes.
        /// </summary>
        Toggle = 0,
        /// <summary>
        /// Play the animation forward.
        /// </summary>
        Forward = 1,
    }

    /// <summary>
    /// Possible actions are performed when an object animation is stopped.
    /// </summary>
    public enum DisableCondition
    {
        /// <summary>
        /// The game object is disabled if the animation was playing in the reverse mode.
        /// </summary>
        DisableAfterReverse = -1,
        /// <summary>
        /// The game object is left enabled regardless.
        /// </summary>
        DoNotDisable = 0,
        /// <summary>
        /// The game object is disabled if the animation was playing in the forward mode.
        /// </summary>
        DisableAfterForward = 1,
    }

    /// <summary>
    /// Possible actions are performed when an object animation is started.
    /// </summary>
    public enum EnableCondition
    {
        /// <summary>
        /// The game object's state is left unchanged.
        /// </summary>
        DoNothing = 0,
        /// <summary>
        /// If disabled, the object will be activated and the animation will be immediately performed.
        /// </summary>
        EnableThenPlay = 1,
    }
}
