/*
 * Builds the title menu. The constructor creates four text entries at fixed screen positions, each
 * with its own font from FontManager.MenuFonts. It wires each entry's Selected event to a handler
 * that pushes a freshly constructed screen onto the ScreenManager, then adds the entries to
 * MenuEntries. HandleInput quits the game on Back and otherwise passes input to the MenuScreen
 * base, while Draw paints the background, the title and every entry in list order.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Doodle.Escape.UI.Models;

namespace Doodle.Escape.UI
{
    public class MainMenuScreen : MenuScreen
    {
        MenuEntry _playMenuEntry;
        MenuEntry _helpMenuEntry;
        MenuEntry _optionsMenuEntry;
        MenuEntry _aboutMenuEntry;

        public MainMenuScreen()
        {
            // Play is the only entry drawn in FeedBackSmallColor; the other three use GameColor.
            _playMenuEntry = new MenuEntry
            {
                StringValue ="play",
                Position = new Vector2(597, 159),
                FontColor = FontManager.FeedBackSmallColor,
                Font = FontManager.MenuFonts[0]
            };

            _helpMenuEntry = new MenuEntry
            {
                StringValue = "help",
                Position = new Vector2(637, 302),
                FontColor = FontManager.GameColor,
                Font = FontManager.MenuFonts[1]
            };

            _optionsMenuEntry = new MenuEntry
            {
                StringValue = "options",
                Position = new Vector2(664, 364),
                FontColor = FontManager.GameColor,
                Font = FontManager.MenuFonts[2]
            };

            _aboutMenuEntry = new MenuEntry
            {
                StringValue = "about",
                Position = new Vector2(634, 415),
                FontColor = FontManager.GameColor,
                Font = FontManager.MenuFonts[3]
            };

            // when an entery detects the user has touched it,
            // define what it should do.
            _playMenuEntry.Selected += NewGameEntrySelected;
            _helpMenuEntry.Selected += HelpMenuEntrySelected;
            _optionsMenuEntry.Selected += OptionsMenuEntrySelected;
            _aboutMenuEntry.Selected += AboutMenuEntrySelected;

            // The order of these Add calls is the order in which drawMenuEntries walks
            // MenuEntries.
            MenuEntries.Add(_playMenuEntry);
            MenuEntries.Add(_helpMenuEntry);
            MenuEntries.Add(_optionsMenuEntry);
            MenuEntries.Add(_aboutMenuEntry);

        }

        // Load Settings(audio options, etc)
        public override void LoadContent()
        {
            // Settings are read before the base class loads its content.
            Settings.LoadSettings();

            base.LoadContent();
        }

        //check if the back key is pressed
        public override void HandleInput()
        {
            if (InputManager.IsActionTriggered(InputManager.Action.Back))
            {
                // Music is popped and the screen exit requested before the game itself is told to
                // exit; the return keeps the base menu from handling input in the same frame.
                AudioManager.PopMusic();
                // end the game
                ExitScreen();
                ScreenManager.Game.Exit();
                return;
            }
            base.HandleInput();
        }

        #region Click Registers

        // any menu entry that can be selected, has a definition with what 
        // screen/options to load once it is selected

        void NewGameEntrySelected(object sender, EventArgs e)
        {
            ScreenManager.AddScreen(new PlayPickerScreen());
        }

        void HelpMenuEntrySelected(object sender, EventArgs e)
        {
            // Each selection builds a new screen instance, so nothing carries over between visits;
            // a new HelpScreen, for example, always opens at page index 0.
            ScreenManager.AddScreen(new HelpScreen());
        }

        void AboutMenuEntrySelected(object sender, EventArgs e)
        {
            ScreenManager.AddScreen(new AboutScreen());
        }

        void OptionsMenuEntrySelected(object sender, EventArgs e)
        {
            ScreenManager.AddScreen(new OptionsScreen());
        }
        #endregion


        public override void Draw(GameTime gameTime)
        {
            SpriteBatch sb = ScreenManager.SpriteBatch;

            sb.Begin();
            sb.Draw(TextureManager.GameBackground, PositionManager.GameBackgroundRectangle,
                Color.White);
            sb.Draw(TextureManager.GameTitle, PositionManager.GameTitleRectangle,
                Color.White);

            drawMenuEntries(sb);
            sb.End();
        }

        //rendering menu items to screen
        private void drawMenuEntries(SpriteBatch spriteBatch)
        {
            // Every entry is drawn with its own font, text, position and color, with no change for
            // a selected entry.
            for(int i = 0; i < MenuEntries.Count; i++)
            {
                spriteBatch.DrawString(MenuEntries[i].Font, MenuEntries[i].StringValue, 
                    MenuEntries[i].Position, MenuEntries[i].FontColor);
            }
        }

    }
}
