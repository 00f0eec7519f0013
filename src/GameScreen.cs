using System;
using System.Linq;
using Microsoft.Xna.Framework;
using System.IO;

namespace Doodle.Escape.UI
{
    public abstract class GameScreen
    {
        #region Time Properties
        //defaults
        TimeSpan transitionOnTime = TimeSpan.Zero;

        TimeSpan transitionOffTime = TimeSpan.Zero;

        /// <summary>
        /// 1 means fully transitioned off and 0 fully on, so a new screen starts hidden and slides
        /// in.
        /// </summary>
        float transitionPosition = 1;
        
        public TimeSpan TransitionOnTime
        {
            get { return transitionOnTime; }
            protected set { transitionOnTime = value; }
        }

        public TimeSpan TransitionOffTime
        {
            get { return transitionOffTime; }
            protected set { transitionOffTime = value; }
        }

        public float TransitionPosition
        {
            get { return transitionPosition; }
            protected set { transitionPosition = value; }
        }
        #endregion

        bool isPopup = false;

        public bool IsPopup
        {
            get { return isPopup; }
            protected set { isPopup = value; }
        }


        /// <summary>
        /// Position 0 gives 255 (opaque), 1 gives 0, and 0.5 gives 127 because the cast truncates
        /// 127.5.
        /// </summary>
        public byte TransitionAlpha
        {
            get
            {
                //xna expects value between 0-255, stored in byte
                return (byte)(255 - TransitionPosition * 255);
            }
        }

        ScreenState screenState = ScreenState.TransitionOn;

        public ScreenState ScreenState //can be Active, TransitionOn, TransitionOff or Hidden
        {
            get { return screenState; }
            protected set { screenState = value; }
        }

        //the screen should be removed when it ends its transition
        bool isExiting = false;

        public bool IsExiting
        {
            get { return isExiting; }
            protected internal set
            {
                // allows screen to publish event once its exited
                bool isBeingExited = isExiting == false && value == true;
                isExiting = value;

                //publish event when leaving active
                if (isBeingExited && Exiting != null)
                    Exiting(this, EventArgs.Empty);
            }
        }

        bool otherScreenHasFocus;

        //Is Screen Running?
        public bool IsActive
        {
            get
            {
                // A screen still transitioning on already counts as active and may take input.
                return !otherScreenHasFocus &&
                    (ScreenState == ScreenState.TransitionOn ||
                    ScreenState == ScreenState.Active);
            }
        }

        ScreenManager screenManager;

        public ScreenManager ScreenManager
        {
            get { return screenManager; }
            internal set // set only from screen manager
            {
                screenManager = value;
            }


        }

        public event EventHandler Exiting;


        // methods

        public virtual void LoadContent() { }

        public virtual void UnloadContent() { }

        public virtual void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            //track if other screen has focus to determine if input can be accepted
            this.otherScreenHasFocus = otherScreenHasFocus;

            // Exiting wins over being covered; the screen is removed once its position reaches 1.
            if (IsExiting)
            {
                // If the screen is going away to die, it should transition off.
                screenState = ScreenState.TransitionOff;

                // finished transition update, remove when hidden
                if(!UpdateTransition(gameTime, transitionOffTime, 1))
                {
                    ScreenManager.RemoveScreen(this);
                }

            }

            else if (coveredByOtherScreen)
            {
                // if another screen is transitioning on, make sure
                // this screen is off
                if (UpdateTransition(gameTime, transitionOffTime, 1))
                {
                    screenState = ScreenState.TransitionOff;
                }
                    
                else
                {
                    ScreenState = ScreenState.Hidden;
                }
            }

            else
            {
                // Direction -1 moves the position toward 0; Active is set only after reaching it.
                if(UpdateTransition(gameTime, transitionOnTime, -1))
                {
                    // currently still transitioning
                    screenState = ScreenState.TransitionOn;
                }
                else
                {
                    screenState = ScreenState.Active;
                }
            }
        }


        //method creates a transitioning animation and keeps track
        //if it has finished so we can remove it.
        bool UpdateTransition(GameTime gameTime, TimeSpan time, int direction)
        {
            //how far we need to go in either time or position
            //time, direction
            float transitionDelta;

            // A zero duration would divide by zero, so the whole range is covered in one update
            // instead.
            if(time == TimeSpan.Zero)
            {
                transitionDelta = 1;
            }
            else
            {
                // For example, 16.7 ms elapsed over a 500 ms transition gives a step of about
                // 0.033, roughly 30 frames.
                transitionDelta = (float)(gameTime.
                        ElapsedGameTime.TotalMilliseconds / time.TotalMilliseconds);
            }

            transitionPosition += transitionDelta * direction;

            //check whether the transition is finished
            if ((transitionPosition <= 0) || (transitionPosition >= 1))
            {
                // clamping function is used to avoid below/above 0/1 discrepances
                transitionPosition = MathHelper.Clamp(transitionPosition, 0, 1);
                return false;
            }
            return true;
            
        }




        public virtual void HandleInput()
        { }

        public virtual void Draw(GameTime gameTime)
        { }

        public virtual void Serialize(Stream stream)
        { }

        public virtual void Deserialize(Stream stream)
        { }

        public void ExitScreen()
        {
            //if screen is removed immediately, remove it
            //otherwise signal that removal is pending and IsExiting code handles it
            IsExiting = true;
            // With no off transition the screen is removed now; otherwise Update removes it when
            // the fade ends.
            if (TransitionOffTime == TimeSpan.Zero)
            {
                ScreenManager.RemoveScreen(this);
            }
        }


    }
}
