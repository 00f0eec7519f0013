/*
 * Shows a static about page over the game background and title, with a version label pinned to the
 * top-right corner and a feedback button that opens the phone's email composer. LoadContent must
 * run before Draw, because it sets the version position from a font measurement and fetches the
 * button texture.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Phone.Tasks;
using System;

namespace Doodle.Escape.UI
{
    public class AboutScreen : GameScreen
    {
        private Vector2 _aboutTextPosition;
        private Vector2 _versionNumberPosition;
        private readonly string _screenName;
        private readonly string _versionNumber;
        private Rectangle _feedbackButtonPosition;
        private readonly string _aboutText;
        private Texture2D _feedBackButton;

        public AboutScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(.3);
            TransitionOffTime = TimeSpan.FromSeconds(.3);
            _aboutTextPosition = new Vector2(500, 180);
            _screenName = "About";
            _versionNumber = "version 1.50";
            // The same rectangle is used both to draw the feedback button and to hit-test taps on
            // it, so moving it moves both.
            _feedbackButtonPosition = new Rectangle(640, 417, 150, 53);
            _aboutText =
@"Based around the clever sokoban
puzzles, my aim was to create
a fun and quirky game, that was
hopefully simple and 
frustrating at the same time :)

feedback, good :) or bad :(, is
much appreciated!

Sam Carter";
        }


        public override void LoadContent()
        {
            base.LoadContent();
            // Right-aligns the version string with a 5-pixel margin on an 800-pixel-wide screen;
            // for a string 100 pixels wide, X is 800 - 105 = 695.
            _versionNumberPosition = new Vector2(800 - (FontManager.GameFont.MeasureString(_versionNumber).X + 5), 5);
            _feedBackButton = TextureManager.FeedbackButton;
        }

        public override void HandleInput()
        {
            // Back is checked first, so it wins over a feedback tap in the same frame.
            if (InputManager.IsActionTriggered(InputManager.Action.Back))
            {
                ExitScreen();
            }
            else if (InputManager.IsButtonClicked(_feedbackButtonPosition))
            {
                EmailComposeTask emailcomposer = new EmailComposeTask();
                emailcomposer.To = "feedback@mail.example";
                emailcomposer.Subject = "Doodle Escape - Feedback";
                emailcomposer.Body = "";
                // Opens the system email composer with the recipient and subject filled in and an
                // empty body.
                emailcomposer.Show();
            }
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            spriteBatch.Begin();
            spriteBatch.Draw(TextureManager.GameBackground, PositionManager.GameBackgroundRectangle,Color.White);
            spriteBatch.Draw(TextureManager.GameTitle, PositionManager.GameTitleRectangle, Color.White);
            spriteBatch.DrawString(FontManager.AboutText,_aboutText,_aboutTextPosition,FontManager.GameColor);
            spriteBatch.DrawString(FontManager.GameFont, _screenName, PositionManager.ScreenNamePosition, FontManager.GameColor);
            spriteBatch.DrawString(FontManager.GameFont, _versionNumber, _versionNumberPosition, FontManager.GameColor);
            spriteBatch.Draw(_feedBackButton, _feedbackButtonPosition, Color.White);
            spriteBatch.End();
        }        
    }
}
