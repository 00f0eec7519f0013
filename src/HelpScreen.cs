/*
 * Shows a paged help screen. LoadContent takes the page images and arrow textures from
 * TextureManager. HandleInput moves a zero-based page index within 0 to _numberOfPages - 1 and
 * rebuilds the counter text. Draw layers the current page over the game background, with an arrow
 * only where another page exists. Back closes the screen through GameScreen.ExitScreen, which
 * fades it out.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace Doodle.Escape.UI
{
    public class HelpScreen : GameScreen
    {
        readonly string _screenName;
        readonly int _numberOfPages;
        int _pageNumber;

        //controls to turn page
        Texture2D[] _helpTextures;
        Texture2D _controlLeft;
        Texture2D _controlRight;
        string _pageText;
        Vector2 _stringPosition;

        public HelpScreen()
        {
            // With these half-second times, GameScreen.UpdateTransition moves TransitionPosition
            // by elapsed milliseconds divided by 500 per update, so at about 16.7 ms per update a
            // fade takes around 30 updates.
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

            _screenName = "Help";
            _numberOfPages = 2;
            _pageNumber = 0;
        }

        public override void LoadContent()
        {
            // load content
            base.LoadContent();

            // These fields stay null until LoadContent runs, so Draw depends on it having been
            // called first; the page image array needs at least _numberOfPages entries because
            // Draw indexes it by _pageNumber.
            _helpTextures = TextureManager.HelpPages;

            // Entries 3 and 1 of GameControls are the left and right arrow textures.
            _controlLeft = TextureManager.GameControls[3];
            _controlRight = TextureManager.GameControls[1];

            updatePageString();
        }

        public override void HandleInput()
        {
            if (InputManager.IsActionTriggered(InputManager.Action.Back))
            {
                ExitScreen();
                // Returning here skips paging on the frame the screen starts to close.
                return;
            }

            checkControlTouch();
            // Rebuilt after each paging check so the counter always matches the page that Draw
            // shows next.
            updatePageString();

        }

        // turn the help pages by touch or by action
        private void checkControlTouch()
        {
            // Each check rereads _pageNumber, so even several triggers in one call keep it between
            // 0 and 1 when there are two pages.
            if (InputManager.IsButtonClicked(PositionManager.PageLeft)
                && _pageNumber != 0)
            {
                _pageNumber -= 1;
            }

            if (InputManager.IsButtonClicked(PositionManager.PageRight)
                && _pageNumber < _numberOfPages - 1)
            {
                _pageNumber += 1;
            }

            if (InputManager.IsActionTriggered(InputManager.Action.PageRight)
                && _pageNumber != 0)
            {
                _pageNumber -= 1;
            }

            if (InputManager.IsActionTriggered(InputManager.Action.PageLeft)
                && _pageNumber < _numberOfPages - 1)
            {
                _pageNumber += 1;
            }
        }

        //build the page counter text and place it at the top right
        private void updatePageString()
        {
            _pageText = String.Format("{0} / {1}", _pageNumber + 1, _numberOfPages);
            // For index 0 the text is "1 / 2"; x is 800 minus its measured width minus 5, which
            // leaves the right edge of the text 5 pixels left of x = 800.
            _stringPosition = new Vector2(800 - (FontManager.GameFont.
                MeasureString(_pageText).X + 5), 5);
        }


        public override void Draw(GameTime gameTime)
        {
            SpriteBatch sb = ScreenManager.SpriteBatch;
            sb.Begin();

            sb.Draw(TextureManager.GameBackground, 
                PositionManager.GameBackgroundRectangle, Color.White);
            sb.Draw(TextureManager.GameTitle, 
                PositionManager.GameTitleRectangle, Color.White);
            sb.Draw(_helpTextures[_pageNumber], 
                PositionManager.GameBackgroundRectangle, Color.White);

            sb.DrawString(FontManager.GameFont, _screenName, 
                PositionManager.ScreenNamePosition, FontManager.GameColor);

            // draw the page counter
            sb.DrawString(FontManager.GameFont, _pageText, _stringPosition, Color.Black);

            DrawControls(sb);

            sb.End();
        }

        // draw control textures
        private void DrawControls(SpriteBatch spriteBatch)
        {
            // These conditions match the bounds in checkControlTouch, so an arrow is drawn only
            // where clicking its rectangle can still turn the page.
            if (_pageNumber != 0)
            {
                spriteBatch.Draw(_controlLeft, PositionManager.PageLeft, Color.White);
            }
            if (_pageNumber < _numberOfPages - 1)
            {
                spriteBatch.Draw(_controlRight, PositionManager.PageRight, Color.White);
            }

        }


    }
}
