using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Doodle.Escape.UI
{
    /// <summary>
    /// All members are static. Initialize must run before Update or any query, because Gestures and
    /// actionMaps stay null until then.
    /// </summary>
    public static class InputManager
    {
        public enum Action
        {
            MainMenu,
            Ok,
            Back,
            ExitGame,

            MoveCharacterUp,
            MoveCharacterDown,
            MoveCharacterLeft,
            MoveCharacterRight,
            PageLeft,
            PageRight,

            TotalActionCount
        }

        public static string GetActionName(Action action)
        {
            int actionIndex = (int)action;
            // actionNames has one entry per Action before TotalActionCount, so TotalActionCount
            // itself or a cast out-of-range integer throws here.
            if (actionIndex < 0 || actionIndex >= actionNames.Length)
            {
                throw new ArgumentException("action");
            }

            return actionNames[actionIndex];
        }

        /// <summary>
        /// Indexed by the Action value, so the order must match the enum exactly. A new action
        /// needs its name inserted at the same position.
        /// </summary>
        private static readonly string[] actionNames =
        {
            "Main Menu",
            "Ok",
            "Back",
            "Exit Game",

            "Move Character - Up",
            "Move Character - Down",
            "Move Character - Left",
            "Move Character - Right",
            "Page Screen Left",
            "Page Screen Right"
        };

        private static TouchCollection currentTouchState;
        /// <summary>
        /// Gets the current state of the touch screen.
        /// </summary>
        public static TouchCollection CurrentTouchState
        {
            get { return currentTouchState; }
        }

        private static TouchCollection previousTouchState;
        public static List<GestureSample> Gestures { get; set; }

        #region Desktop Mouse and Escape

        // A desktop has no touch screen and no Back key, and MonoGame makes no gestures from the
        // mouse. A click can be shorter than a frame, so SDL's events are read as SDL queues them.
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int SdlEventWatch(IntPtr userData, IntPtr sdlEvent);

        [DllImport("libSDL2-2.0.so.0", CallingConvention = CallingConvention.Cdecl)]
        private static extern void SDL_AddEventWatch(SdlEventWatch watch, IntPtr userData);

        // Held in a field so that it lives as long as SDL may call it.
        private static readonly SdlEventWatch eventWatch = WatchEvents;

        private const int SdlKeyDown = 0x300;
        private const int SdlMouseButtonDown = 0x401;
        private const int SdlMouseButtonUp = 0x402;
        private const int SdlEscape = 27;
        private const int SdlLeftButton = 1;

        /// <summary>
        /// A release that has moved less than this from the press, in pixels on each axis, is a tap.
        /// </summary>
        private const float TapDistance = 10;
        /// <summary>
        /// A drag released within this time of its press is a flick.
        /// </summary>
        private static readonly TimeSpan FlickTime = TimeSpan.FromSeconds(0.2);

        private static Vector2 mousePressPosition;
        private static TimeSpan mousePressTime;
        // What the mouse and Escape did since the last Update, handed on by Update.
        private static readonly List<GestureSample> mouseGestures = new List<GestureSample>();
        private static bool escapeQueued;
        private static bool escapePressed;

        /// <summary>
        /// Reads one SDL event. A left click becomes a Tap at the press point; a press, move and
        /// release becomes a HorizontalDrag or VerticalDrag along the larger axis, with Delta on
        /// that axis only, at the release point, or a Flick of that kind, at zero as on the phone,
        /// when released within FlickTime. Escape counts when it goes down, not as it repeats.
        /// </summary>
        internal static int WatchEvents(IntPtr userData, IntPtr sdlEvent)
        {
            // The layouts of SDL_KeyboardEvent and SDL_MouseButtonEvent.
            int type = Marshal.ReadInt32(sdlEvent);
            TimeSpan time = TimeSpan.FromMilliseconds((uint)Marshal.ReadInt32(sdlEvent, 4));
            if (type == SdlKeyDown && Marshal.ReadByte(sdlEvent, 13) == 0 && Marshal.ReadInt32(sdlEvent, 20) == SdlEscape)
            {
                escapeQueued = true;
            }
            else if ((type == SdlMouseButtonDown || type == SdlMouseButtonUp) && Marshal.ReadByte(sdlEvent, 16) == SdlLeftButton)
            {
                Vector2 position = new Vector2(Marshal.ReadInt32(sdlEvent, 20), Marshal.ReadInt32(sdlEvent, 24));
                Vector2 delta = position - mousePressPosition;
                bool horizontal = Math.Abs(delta.X) >= Math.Abs(delta.Y);
                Vector2 axisDelta = horizontal ? new Vector2(delta.X, 0) : new Vector2(0, delta.Y);
                if (type == SdlMouseButtonDown)
                {
                    mousePressPosition = position;
                    mousePressTime = time;
                }
                else if (Math.Abs(delta.X) < TapDistance && Math.Abs(delta.Y) < TapDistance)
                    mouseGestures.Add(new GestureSample(GestureType.Tap, time, mousePressPosition, Vector2.Zero, Vector2.Zero, Vector2.Zero));
                else if (time - mousePressTime <= FlickTime)
                    mouseGestures.Add(new GestureSample(GestureType.Flick, time, Vector2.Zero, Vector2.Zero, axisDelta, Vector2.Zero));
                else
                    mouseGestures.Add(new GestureSample(horizontal ? GestureType.HorizontalDrag : GestureType.VerticalDrag,
                        time, position, Vector2.Zero, axisDelta, Vector2.Zero));
            }
            return 1;
        }

        #endregion

        /// <summary>
        /// Checks if the back button on the window phone is pressed.
        /// </summary>
        /// <returns></returns>
        private static bool IsBackPressed()
        {
            GamePadState pad = GamePad.GetState(PlayerIndex.One);
            return pad.Buttons.Back == ButtonState.Pressed || escapePressed;
        }

        /// <summary>
        /// Checks if the start button on the window phone is pressed.
        /// </summary>
        /// <returns></returns>
        private static bool IsStartPressed()
        {
            GamePadState pad = GamePad.GetState(PlayerIndex.One);
            return pad.Buttons.Start == ButtonState.Pressed;
        }



        public class WindowsPhoneGesture
        {
            public GestureType Type { get; set; }
            public GestureDirection Direction { get; set; }
            public bool IsBackGesture { get; set; }
            public bool IsStartGesture { get; set; }

            public WindowsPhoneGesture()
            {
                this.Type = GestureType.None;
                this.Direction = GestureDirection.None;
            }
        }

        public class ActionMap
        {
            public WindowsPhoneGesture PhoneInput = new WindowsPhoneGesture();

            public ActionMap() { }
        }

        public static ActionMap[] ActionMaps
        {
            get { return actionMaps; }
        }

        private static ActionMap[] actionMaps;

        private static void ResetActionMaps()
        {
            // One slot per action, indexed by enum value. Every action needs an entry here, or
            // IsActionPressed and IsActionTriggered dereference null.
            actionMaps = new ActionMap[(int)Action.TotalActionCount];

            actionMaps[(int)Action.MainMenu] = new ActionMap();
            actionMaps[(int)Action.MainMenu].PhoneInput.IsBackGesture = true;

            actionMaps[(int)Action.Ok] = new ActionMap();

            actionMaps[(int)Action.Back] = new ActionMap();
            actionMaps[(int)Action.Back].PhoneInput.IsBackGesture = true;

            actionMaps[(int)Action.ExitGame] = new ActionMap();
            actionMaps[(int)Action.ExitGame].PhoneInput.IsStartGesture = true;

            actionMaps[(int)Action.MoveCharacterUp] = new ActionMap();
            actionMaps[(int)Action.MoveCharacterUp].PhoneInput.Direction = GestureDirection.Up;
            actionMaps[(int)Action.MoveCharacterUp].PhoneInput.Type = GestureType.VerticalDrag;

            actionMaps[(int)Action.MoveCharacterDown] = new ActionMap();
            actionMaps[(int)Action.MoveCharacterDown].PhoneInput.Direction = GestureDirection.Down;
            actionMaps[(int)Action.MoveCharacterDown].PhoneInput.Type = GestureType.VerticalDrag;

            actionMaps[(int)Action.MoveCharacterLeft] = new ActionMap();
            actionMaps[(int)Action.MoveCharacterLeft].PhoneInput.Direction = GestureDirection.Left;
            actionMaps[(int)Action.MoveCharacterLeft].PhoneInput.Type = GestureType.HorizontalDrag;

            actionMaps[(int)Action.MoveCharacterRight] = new ActionMap();
            actionMaps[(int)Action.MoveCharacterRight].PhoneInput.Direction = GestureDirection.Right;
            actionMaps[(int)Action.MoveCharacterRight].PhoneInput.Type = GestureType.HorizontalDrag;

            actionMaps[(int)Action.PageLeft] = new ActionMap();
            actionMaps[(int)Action.PageLeft].PhoneInput.Direction = GestureDirection.Left;
            actionMaps[(int)Action.PageLeft].PhoneInput.Type = GestureType.Flick;

            actionMaps[(int)Action.PageRight] = new ActionMap();
            actionMaps[(int)Action.PageRight].PhoneInput.Direction = GestureDirection.Right;
            actionMaps[(int)Action.PageRight].PhoneInput.Type = GestureType.Flick;
        }


        public static bool IsActionPressed(Action action)
        {
            return IsActionMapPressed(actionMaps[(int)action]);
        }

        public static bool IsActionTriggered(Action action)
        {
            return IsActionMapTriggered(actionMaps[(int)action]);
        }

        private static bool IsActionMapPressed(ActionMap actionMap)
        {
            bool isPressed = false;

            // Start is tested before Back. Both read the live button state, so the result stays
            // true on every frame the button is held, and no gesture is consumed.
            if (actionMap.PhoneInput.IsStartGesture)
            {
                isPressed = IsStartPressed();
            }
            else if (actionMap.PhoneInput.IsBackGesture)
            {
                isPressed = IsBackPressed();
            }
            else if (Gestures.Count > 0)
            {
                // Only the newest gesture of the frame is compared; earlier ones in the list are
                // never matched here. A match is removed so a later check in the same frame cannot
                // fire on the same gesture.
                GestureSample gesture = Gestures[Gestures.Count - 1];
                if (gesture.GestureType == actionMap.PhoneInput.Type
                    && gesture.GetDirection() == actionMap.PhoneInput.Direction)
                {
                    Gestures.Remove(gesture);
                    isPressed = true;
                }
            }

            return isPressed;
        }

        /// <summary>
        /// Behaves the same as IsActionMapPressed; neither compares against the previous frame.
        /// </summary>
        private static bool IsActionMapTriggered(ActionMap actionMap)
        {
            bool isTriggered = false;

            if (actionMap.PhoneInput.IsStartGesture)
            {
                isTriggered = IsStartPressed();
            }
            else if (actionMap.PhoneInput.IsBackGesture)
            {
                isTriggered = IsBackPressed();
            }
            else if (Gestures.Count > 0)
            {
                GestureSample gesture = Gestures[Gestures.Count - 1];
                if (gesture.GestureType == actionMap.PhoneInput.Type && gesture.GetDirection() == actionMap.PhoneInput.Direction)
                {
                    Gestures.Remove(gesture);
                    isTriggered = true;
                }
            }

            return isTriggered;
        }


        public static void Initialize()
        {
            // Only these four gesture types are queued by the touch panel; any other type never
            // reaches Gestures.
            TouchPanel.EnabledGestures = GestureType.Tap | GestureType.HorizontalDrag | GestureType.VerticalDrag | GestureType.Flick;
            ResetActionMaps();

            Gestures = new List<GestureSample>();
            SDL_AddEventWatch(eventWatch, IntPtr.Zero);
        }

        public static void Update()
        {
            // Gestures hold only this frame's input. Anything no caller consumed is dropped here.
            Gestures.Clear();

            previousTouchState = currentTouchState;
            currentTouchState = TouchPanel.GetState();

            // Drain the whole queue so stale gestures do not spill into the next frame.
            while (TouchPanel.IsGestureAvailable)
            {
                Gestures.Add(TouchPanel.ReadGesture());
            }

            Gestures.AddRange(mouseGestures);
            mouseGestures.Clear();
            escapePressed = escapeQueued;
            escapeQueued = false;
        }
        
        public static bool IsButtonClicked(Rectangle position)
        {
            return IsButtonClicked(new Rectangle[] { position });
        }

        public static bool IsButtonClicked(params Rectangle[] positions)
        {
            // Any queued gesture counts, whether a tap, drag or flick, as long as its position
            // lies inside one of the rectangles. With no rectangles, the result is false.
            foreach (GestureSample gesture in Gestures)
            {
                foreach (Rectangle position in positions)
                {
                    if (position.Contains((int)gesture.Position.X, (int)gesture.Position.Y))
                    {
                        // Removing from the list being enumerated is only allowed because the
                        // method returns at once, before the enumerator advances again.
                        Gestures.Remove(gesture);
                        // Short, light vibration as feedback for the press.
                        GamePad.SetVibration(PlayerIndex.One, 0.1f, 0.1f);
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
