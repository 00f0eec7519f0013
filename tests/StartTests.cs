/*
 * Checks the game's start-up and input layer: the opening screen size and menu, Escape leaving the
 * main menu, mouse events turned into touch gestures and actions, Back firing only on key-down,
 * and tap hit-testing on menu entries. SdlEvent queues raw events, and InputManager.Update turns
 * what is queued into gestures and triggered actions.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using Xunit;
using static Doodle.Escape.UI.Tests.GameHost;

namespace Doodle.Escape.UI.Tests
{
    public class StartTests
    {
        [Fact]
        public void TheGameOpensAnEightHundredByFourHundredEightyScreenAtTheMainMenu()
        {
            Run(() =>
            {
                RunningGame.RunOneFrame();
                Assert.Equal(800, RunningGame.GraphicsDevice.PresentationParameters.BackBufferWidth);
                Assert.Equal(480, RunningGame.GraphicsDevice.PresentationParameters.BackBufferHeight);
                Assert.IsType<MainMenuScreen>(Assert.Single(Screens.GetScreens()));
            });
        }

        [Fact]
        public void EscapeOnTheMainMenuStopsTheMusicAndEndsTheGame()
        {
            Run(() =>
            {
                bool exiting = false;
                // Cancelled, so that the other tests keep the game.
                EventHandler<ExitingEventArgs> keep = (sender, args) => { exiting = true; args.Cancel = true; };
                RunningGame.Exiting += keep;
                var menu = new MainMenuScreen();
                Screens.AddScreen(menu);
                Back();
                menu.HandleInput();
                RunningGame.RunOneFrame();
                // The handler is detached before the asserts so a failure cannot leave it
                // cancelling exits for later tests.
                RunningGame.Exiting -= keep;
                Assert.DoesNotContain(menu, Screens.GetScreens());
                Assert.Equal(MediaState.Stopped, MediaPlayer.State);
                Assert.True(exiting);
            });
        }

        [Fact]
        public void TheMouseMakesTapsDragsAndFlicks()
        {
            Run(() =>
            {
                // A click that moves less than the tap distance, a slow move and a quick one.
                SdlEvent(0x401, 1000, 0, 1, 100, 100);
                SdlEvent(0x402, 1010, 0, 1, 104, 97);
                SdlEvent(0x401, 2000, 0, 1, 100, 100);
                // Timestamps 500 apart with a move of (60, 20) are slow and mostly sideways, so
                // this reports a horizontal drag whose delta keeps only the 60.
                SdlEvent(0x402, 2500, 0, 1, 160, 120);
                SdlEvent(0x401, 3000, 0, 1, 100, 100);
                // Timestamps 150 apart with a move of (-10, -60) are quick, giving a flick whose
                // delta keeps only the vertical -60.
                SdlEvent(0x402, 3150, 0, 1, 90, 40);
                // The right button is no touch.
                SdlEvent(0x401, 4000, 0, 3, 100, 100);
                SdlEvent(0x402, 4010, 0, 3, 100, 100);
                InputManager.Update();

                var gestures = InputManager.Gestures.ToArray();
                Assert.Equal(new[] { GestureType.Tap, GestureType.HorizontalDrag, GestureType.Flick }, gestures.Select(g => g.GestureType));
                Assert.Equal(new Vector2(100, 100), gestures[0].Position);
                Assert.Equal(new Vector2(160, 120), gestures[1].Position);
                Assert.Equal(new Vector2(60, 0), gestures[1].Delta);
                Assert.Equal(new Vector2(0, -60), gestures[2].Delta);
                // A flick up neither turns a page nor moves the player; a slow drag up does.
                Assert.False(InputManager.IsActionTriggered(InputManager.Action.PageRight));
                Assert.False(InputManager.IsActionTriggered(InputManager.Action.MoveCharacterUp));
                // This upward drag takes 400 and moves (10, -80), slow enough to count as a drag,
                // and it triggers MoveCharacterUp.
                SdlEvent(0x401, 5000, 0, 1, 100, 100);
                SdlEvent(0x402, 5400, 0, 1, 110, 20);
                InputManager.Update();
                Assert.True(InputManager.IsActionTriggered(InputManager.Action.MoveCharacterUp));
            });
        }

        [Fact]
        public void EscapeIsBackOnTheFrameItGoesDownOnly()
        {
            Run(() =>
            {
                Back();
                Assert.True(InputManager.IsActionTriggered(InputManager.Action.Back));
                // Back is reported only until the next update, and a later update without a new
                // key-down clears it.
                InputManager.Update();
                Assert.False(InputManager.IsActionTriggered(InputManager.Action.Back));
                // Held, the key repeats: no further Back.
                SdlEvent(0x300, 0, 1, 0, 27, 0);
                InputManager.Update();
                Assert.False(InputManager.IsActionTriggered(InputManager.Action.Back));
            });
        }

        [Fact]
        public void TappingAnEntrysTextOpensItsScreenAndTappingBesideItNothing()
        {
            Run(() =>
            {
                GameScreen menu = Screens.GetScreens()[0];
                // (10, 400) lies beside the entries, so the menu stays the only screen, while
                // (640, 310) is on the help entry's text.
                Tap(10, 400);
                menu.HandleInput();
                Assert.Single(Screens.GetScreens());

                Tap(640, 310);
                menu.HandleInput();
                Assert.IsType<HelpScreen>(Screens.GetScreens().Last());
            });
        }
    }
}
