/*
 * Shows the Play menu with two 200 by 200 buttons, one opening the level picker and one opening
 * the level creator picker. The Back action closes the screen; otherwise taps are checked against
 * both buttons. In trial mode, the creator button shows a purchase prompt instead of opening its
 * screen. LoadContent places each label under the right side of its button, using font
 * measurements.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;

namespace Doodle.Escape.UI
{
    public class PlayPickerScreen : GameScreen
    {
        private readonly string _screenName;
        private readonly Rectangle _play;
        private readonly Rectangle _create;
        private Vector2 _playStringVector;
        private Vector2 _createStringVector;

        private readonly string _playString;
        private readonly string _createString;

        private Texture2D _playButton;
        private Texture2D _createButton;

        public PlayPickerScreen()
        {
            // The screen fades in and out over 0.3 seconds.
            TransitionOnTime = TimeSpan.FromSeconds(0.3);
            TransitionOffTime = TimeSpan.FromSeconds(0.3);
            _screenName = "Play";
            _play = new Rectangle(162, 142, 200, 200);
            _create = new Rectangle(451, 142, 200, 200);
            _playString = "levels";
            _createString = "create";
        }

        public override void LoadContent()
        {
            base.LoadContent();
            _playButton = TextureManager.PlayButton;
            _createButton = TextureManager.EdgeDotted;
            // Right-aligns each label 15 pixels inside its button's right edge, just below the
            // button: for the create button (right edge 651), an 80-pixel text starts at x = 556,
            // y = 342.
            _createStringVector = new Vector2(_create.X + _create.Width - 15 - FontManager.GameFont.MeasureString(_createString).X, _create.Y + _create.Height);
            _playStringVector = new Vector2(_play.X + _play.Width - 15 - FontManager.GameFont.MeasureString(_playString).X, _play.Y + _play.Height);

        }

        public override void HandleInput()
        {
            // Back takes precedence, so no button taps are checked on a frame that closes the
            // screen.
            if (InputManager.IsActionTriggered(InputManager.Action.Back))
            {
                ExitScreen();
            }
            else
            {
                CheckCreatePlayTouch();
            }
        }

        private void CheckCreatePlayTouch()
        {
            if (InputManager.IsButtonClicked(_create))
            {
                if (Guide.IsTrialMode)
                {
                    // Offers OK (index 0, the default) and Cancel, with
                    // PuzzleGame.PurchaseFullGame as the callback; the return keeps the creator
                    // screen from opening.
                    Guide.BeginShowMessageBox("Full Game Only", "Click OK to purchase the full game.", new[] { "OK", "Cancel" }, 0, MessageBoxIcon.None, PuzzleGame.PurchaseFullGame, null);
                    return;
                }
                ScreenManager.AddScreen(new CreatorLevelPickerScreen());
            }
            // Checked independently of the create button, but the two rectangles do not overlap,
            // so one tap can match at most one.
            if (InputManager.IsButtonClicked(_play))
            {
                ScreenManager.AddScreen(new LevelPickerScreen());
            }
        }

        public override void Draw(GameTime gameTime)
        {
            var spriteBatch = ScreenManager.SpriteBatch;

            // Begin and End bracket all the draws, which go from back to front: background, title,
            // buttons, then labels.
            spriteBatch.Begin();
            spriteBatch.Draw(TextureManager.GameBackground, PositionManager.GameBackgroundRectangle, Color.White);
            spriteBatch.DrawString(FontManager.GameFont, _screenName, PositionManager.ScreenNamePosition, FontManager.GameColor);
            spriteBatch.Draw(_createButton, _create, Color.White);
            spriteBatch.Draw(_playButton, _play, Color.White);
            spriteBatch.DrawString(FontManager.GameFont, _createString, _createStringVector, FontManager.GameColor);
            spriteBatch.DrawString(FontManager.GameFont, _playString, _playStringVector, FontManager.GameColor);
            spriteBatch.End();
        }
    }
}
