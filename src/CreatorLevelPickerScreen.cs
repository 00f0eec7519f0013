using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Doodle.Escape.UI.Models;

namespace Doodle.Escape.UI
{
    /// <summary>
    /// Picks a created level to edit: the first square opens a new level, then one square for each
    /// saved level, laid out and paged like the level picker.
    /// </summary>
    public class CreatorLevelPickerScreen : GameScreen
    {
        // Three rows of eight squares, as on the level picker.
        private const int RowLength = 8;
        private const int LevelsPerPage = 24;

        private readonly string _screenName;
        private int _pageNumber;

        public CreatorLevelPickerScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(.3);
            TransitionOffTime = TimeSpan.FromSeconds(.3);
            CreatorIsolatedStorage.LoadData();
            _screenName = "Create a Level";
        }

        // Level 0 is the new level, so NumberOfLevels counts every square.
        private int NumberOfPages
        {
            get { return (CreatorIsolatedStorage.NumberOfLevels - 1) / LevelsPerPage + 1; }
        }

        private static Rectangle Square(int slot)
        {
            return new Rectangle(30 + (slot % RowLength) * 95, 75 + (slot / RowLength) * 125, 75, 75);
        }

        public override void HandleInput()
        {
            if (InputManager.IsActionTriggered(InputManager.Action.Back))
            {
                ExitScreen();
                return;
            }

            // The arrows and flicks turn the page as on the level picker.
            if (InputManager.IsButtonClicked(PositionManager.PageLeft) && _pageNumber != 0)
                _pageNumber--;
            else if (InputManager.IsButtonClicked(PositionManager.PageRight) && _pageNumber < NumberOfPages - 1)
                _pageNumber++;
            else if (InputManager.IsActionTriggered(InputManager.Action.PageRight) && _pageNumber != 0)
                _pageNumber--;
            else if (InputManager.IsActionTriggered(InputManager.Action.PageLeft) && _pageNumber < NumberOfPages - 1)
                _pageNumber++;

            for (int slot = 0; slot < LevelsPerPage; slot++)
            {
                int level = _pageNumber * LevelsPerPage + slot;
                if (level < CreatorIsolatedStorage.NumberOfLevels && InputManager.IsButtonClicked(Square(slot)))
                {
                    // A saved level that cannot be read, such as one cut short by a close during a
                    // write, is not opened, as a restored editor that cannot read its level closes.
                    try
                    {
                        ScreenManager.AddScreen(new CreateGameScreen { Level = level });
                    }
                    catch
                    {
                    }
                    return;
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            spriteBatch.Begin();
            spriteBatch.Draw(TextureManager.GameBackground, PositionManager.GameBackgroundRectangle, Color.White);
            spriteBatch.DrawString(FontManager.GameFont, _screenName, PositionManager.ScreenNamePosition, FontManager.GameColor);

            for (int slot = 0; slot < LevelsPerPage; slot++)
            {
                int level = _pageNumber * LevelsPerPage + slot;
                if (level >= CreatorIsolatedStorage.NumberOfLevels)
                    break;
                Rectangle square = Square(slot);
                string text = level == 0 ? "new" : level.ToString();
                Vector2 size = FontManager.GameFont.MeasureString(text);
                spriteBatch.Draw(TextureManager.OpenLevel, square, Color.White);
                spriteBatch.DrawString(FontManager.GameFont, text, new Vector2(square.Center.X - size.X / 2, square.Center.Y - size.Y / 2), Color.Black);
            }

            if (_pageNumber != 0)
                spriteBatch.Draw(TextureManager.GameControls[3], PositionManager.PageLeft, Color.White);
            if (_pageNumber < NumberOfPages - 1)
                spriteBatch.Draw(TextureManager.GameControls[1], PositionManager.PageRight, Color.White);
            spriteBatch.End();
        }
    }
}
