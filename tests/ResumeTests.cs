/*
 * Saves the screen stack when the running game closes and rebuilds it on the next start: the test
 * stacks two pickers and a level, clears every screen after Close, then checks that Start brings
 * back the main menu and all three in order with the level index kept.
 */
using System;
using System.Linq;
using Doodle.Escape.UI.Models;
using Xunit;
using static Doodle.Escape.UI.Tests.GameHost;

namespace Doodle.Escape.UI.Tests
{
    public class ResumeTests
    {
        [Fact]
        public void ClosingSavesTheScreensAndTheNextStartRestoresThem()
        {
            Run(() =>
            {
                Screens.AddScreen(new PlayPickerScreen());
                Screens.AddScreen(new LevelPickerScreen());
                var play = new NewGameScreen { LevelIndex = 1 };
                play.LoadNextLevel();
                Screens.AddScreen(play);
                RunningGame.Close();

                foreach (var screen in Screens.GetScreens())
                    Screens.RemoveScreen(screen);
                RunningGame.Start();

                GameScreen[] screens = Screens.GetScreens();
                Assert.Equal(new[] { typeof(MainMenuScreen), typeof(PlayPickerScreen), typeof(LevelPickerScreen), typeof(NewGameScreen) },
                    screens.Select(screen => screen.GetType()));
                // LoadNextLevel had moved index 1 to 2 before the close.
                Assert.Equal(2, ((NewGameScreen)screens[3]).LevelIndex);
            });
        }
    }
}
