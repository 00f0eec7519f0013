#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace Doodle.Escape.UI
{
    #region Enums

    /// <summary>
    /// Direction provided by gesture events.
    /// </summary>
    public enum GestureDirection {
        /// <summary>
        /// None is used when a gesture has no direction that counts as a swipe.
        /// </summary>
        Up,
        Down,
        Right,
        Left,
        None
    };

    /// <summary>
    /// Describes the state of the screen
    /// </summary>
    public enum ScreenState
    {
        /// <summary>
        /// Screens go from TransitionOn to Active, then TransitionOff, then Hidden.
        /// </summary>
        TransitionOn,
        Active,
        TransitionOff,
        Hidden,
    }

    #endregion
}
