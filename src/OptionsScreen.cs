#region Using Declarations
//Utility
using Doodle.Escape.UI.Models;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
//System
using System;
using System.IO.IsolatedStorage;
#endregion

namespace Doodle.Escape.UI
{
    /// <summary>
    /// Runs the options screen, where the player picks gesture or touch-button controls, reassigns
    /// the action on each of four touch slots, and clears saved data. HandleInput tests clicks
    /// against fixed rectangles, updates the fields and saves changes through Settings.SetSetting,
    /// and Draw renders from the same fields. The clear-data confirmation is shared between the two
    /// methods: HandleInput sets the flag, Draw adds elapsed time to _time while it is set, and
    /// HandleInput resets both once more than two seconds have passed. The textures are cached in
    /// LoadContent, so it must run before Draw.
    /// </summary>
    public class OptionsScreen : GameScreen
    {
        #region Fields

        private readonly Rectangle _soundOn;
        private readonly Rectangle _soundOff;
        /// <summary>
        /// Four touch-slot rectangles, indexed in step with _controlsOrder; the input and draw
        /// loops both assume exactly four entries.
        /// </summary>
        private Rectangle[] _controls;
        private readonly Rectangle _controlsGestures;
        private readonly Rectangle _controlsTouch;
        private readonly Rectangle _clearButton;
        private readonly string _screenName;
        private bool _isSoundOn;
        private bool _isGesturesOn;
        /// <summary>
        /// Holds one action index from 0 to 3 per touch button, used to pick a texture from
        /// TextureManager.GameControls.
        /// </summary>
        private int[] _controlsOrder;
        private bool _isDataCleared;
        /// <summary>
        /// Time since data was cleared; it only advances in Draw while _isDataCleared is true.
        /// </summary>
        private TimeSpan _time;
        private Texture2D _radioButton;
        private Texture2D _checkBox;
        private Texture2D _dataCleared;
        private Texture2D _clearData;
        private Texture2D _optionsText;
        #endregion

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public OptionsScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
            _soundOn = new Rectangle(562, 192, 38, 38);
            _soundOff = new Rectangle(630, 192, 38, 38);
            _controls = new[]
                            {
                                new Rectangle(475, 315, 70, 45), new Rectangle(550, 315, 70, 45), 
                                new Rectangle(625, 315, 70, 45), new Rectangle(700, 315, 70, 45)
                            };
            _controlsGestures = new Rectangle(602, 215, 38, 38);
            _controlsTouch = new Rectangle(602, 255, 38, 38);
            _clearButton = new Rectangle(484, 380, 265, 100);

            _screenName = "Options";

            _isSoundOn = Settings.IsSoundOn;
            _isGesturesOn = Settings.IsGesturesOn;
            // HandleInput changes this array in place and then passes the same array back to
            // Settings.SetSetting.
            _controlsOrder = Settings.Controls;
            _isDataCleared = false;
            _time = TimeSpan.Zero;
        }

        public override void LoadContent()
        {
            base.LoadContent();
            _radioButton = TextureManager.RadioButton;
            _checkBox = TextureManager.CheckBox;
            _dataCleared = TextureManager.DataClearedButton;
            _clearData = TextureManager.ClearDataButton;
            _optionsText = TextureManager.OptionsText;
        }

        #endregion

        #region Handle Input

        /// <summary>
        /// Handles user input.  
        /// </summary>
        public override void HandleInput()
        {
            if (InputManager.IsActionTriggered(InputManager.Action.Back))
            {
                ExitScreen();
                // Returning here skips every other click check on the frame the screen starts to
                // close.
                return;
            }
            // Slots can only be reassigned in touch mode, which matches Draw showing them only in
            // that mode.
            if (!_isGesturesOn)
                for (int i = 0; i < 4; i++)
                {
                    if (InputManager.IsButtonClicked(_controls[i]))
                    {
                        // Cycles 0, 1, 2, 3 and back to 0. For example, a slot at 3 gives 3 + 1 =
                        // 4, which is at least 4, so it wraps to 0 and stays a valid GameControls
                        // index.
                        _controlsOrder[i] = _controlsOrder[i] + 1 >= 4 ? 0 : _controlsOrder[i] + 1;
                        // The whole order array is saved after each click.
                        Settings.SetSetting("controls", _controlsOrder);
                    }
                }
            // Each mode button sets its mode directly instead of toggling it, so clicking the
            // selected one again only saves the same value.
            if (InputManager.IsButtonClicked(_controlsTouch))
            {
                _isGesturesOn = false;
                Settings.SetSetting("gesture", _isGesturesOn);
            }
            if (InputManager.IsButtonClicked(_controlsGestures))
            {
                _isGesturesOn = true;
                Settings.SetSetting("gesture", _isGesturesOn);
            }
            if (InputManager.IsButtonClicked(_clearButton))
            {
                // While the confirmation is showing, more clicks on the button are ignored.
                if (!_isDataCleared)
                {
                    // The && short-circuits: if the first flush returns false,
                    // CreatorIsolatedStorage.Flush is not called and the flag stays false, so the
                    // button can be clicked again.
                    if (Models.IsolatedStorage.Flush() && CreatorIsolatedStorage.Flush())
                    {
                        _isDataCleared = true;
                    }
                }
            }
            // At 60 frames per second Draw adds about 16.7 ms per frame, so after roughly 120
            // frames the total goes past 2 s and the button goes back to its normal texture.
            if (_isDataCleared && _time.TotalSeconds > 2)
            {
                _isDataCleared = false;
                _time = TimeSpan.Zero;
            }
        }
        #endregion

        #region Draw

        /// <summary>
        /// Draws the Screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // The timer depends on Draw being called. HandleInput sets it back to zero.
            if (_isDataCleared)
                _time += gameTime.ElapsedGameTime;
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            spriteBatch.Begin();
            // The background is drawn first so that everything drawn later in this Begin/End pass
            // shows on top of it.
            spriteBatch.Draw(TextureManager.GameBackground, PositionManager.GameBackgroundRectangle, Color.White);
            spriteBatch.Draw(TextureManager.GameTitle, PositionManager.GameTitleRectangle, Color.White);
            spriteBatch.Draw(_optionsText, PositionManager.GameBackgroundRectangle, Color.White);
            spriteBatch.DrawString(FontManager.GameFont, _screenName, PositionManager.ScreenNamePosition, FontManager.GameColor);
            DrawPlayerControls(spriteBatch);
            DrawClearButton(spriteBatch);
            if (!_isGesturesOn)
            {
                DrawControlPositions(spriteBatch);
            }
            spriteBatch.End();
        }

        private void DrawSoundControls(SpriteBatch spriteBatch)
        {
            if (_isSoundOn)
            {
                spriteBatch.Draw(_radioButton, _soundOn, Color.White);
                spriteBatch.Draw(_checkBox, _soundOff, Color.White);
            }
            else
            {
                spriteBatch.Draw(_checkBox, _soundOn, Color.White);
                spriteBatch.Draw(_radioButton, _soundOff, Color.White);
            }
        }

        private void DrawPlayerControls(SpriteBatch spriteBatch)
        {
            // The radio-button texture marks the selected mode and the check-box texture marks the
            // other one.
            if (_isGesturesOn)
            {
                spriteBatch.Draw(_radioButton, _controlsGestures, Color.White);
                spriteBatch.Draw(_checkBox, _controlsTouch, Color.White);
            }
            else
            {
                spriteBatch.Draw(_checkBox, _controlsGestures, Color.White);
                spriteBatch.Draw(_radioButton, _controlsTouch, Color.White);
            }
        }

        private void DrawClearButton(SpriteBatch spriteBatch)
        {
            // Shows the cleared texture until HandleInput resets the flag, about two seconds after
            // a successful clear.
            if (_isDataCleared)
            {
                spriteBatch.Draw(_dataCleared, _clearButton, Color.White);
            }
            else
            {
                spriteBatch.Draw(_clearData, _clearButton, Color.White);
            }
        }

        private void DrawControlPositions(SpriteBatch spriteBatch)
        {
            for (int i = 0; i < 4; i++)
            {
                // Each slot draws the texture for the action it currently has, so every stored
                // index must be a valid index into GameControls.
                spriteBatch.Draw(TextureManager.GameControls[_controlsOrder[i]], _controls[i], Color.White);
            }
        }
        #endregion
    }
}
