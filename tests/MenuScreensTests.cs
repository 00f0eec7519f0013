/*
 * Drives the menu screens on the running game: each test queues taps or flicks, calls the screen's
 * HandleInput, then checks the screen stack, the saved settings and progress, or the drawn pixels
 * through Render and Shows. Page arrows are checked by one pixel at their place, 50, 450 for the
 * left one and 745, 450 for the right. The trial gates answer through Guide, which writes its
 * boxes and the marketplace call to standard output, so Output captures them; AsFullGame lifts the
 * gate. Some tests set settings back at their end so the next test starts from the same state.
 */
using System;
using System.IO;
using System.Linq;
using Doodle.Escape.UI.Models;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Xunit;
using static Doodle.Escape.UI.Tests.GameHost;

namespace Doodle.Escape.UI.Tests
{
    public class MenuScreensTests
    {
        [Fact]
        public void HelpTurnsItsTwoPagesWithinBounds()
        {
            Run(() =>
            {
                var help = new HelpScreen();
                Screens.AddScreen(help);
                // Shows compares one pixel with the texture's top-left colour, so left is true
                // when the left arrow is drawn there.
                Func<bool> left = () => Shows(Render(help), TextureManager.GameControls[3], 50, 450);
                Func<bool> right = () => Shows(Render(help), TextureManager.GameControls[1], 745, 450);
                Assert.False(left());
                Assert.True(right());

                // Help has two pages: after one turn the left arrow shows and the right one is
                // gone.
                Tap(PositionManager.PageRight);
                help.HandleInput();
                Assert.True(left());
                Assert.False(right());
                // No page beyond the last.
                Swipe(GestureType.Flick, -80, 0);
                help.HandleInput();
                Assert.True(left());

                // A flick to the right turns back.
                Swipe(GestureType.Flick, 80, 0);
                help.HandleInput();
                Assert.False(left());
                Assert.True(right());
            });
        }

        [Fact]
        public void AboutsFeedbackButtonComposesTheMail()
        {
            Run(() =>
            {
                var about = new AboutScreen();
                Screens.AddScreen(about);
                // 715, 443 lies on the feedback button; the composed mail's To and Subject lines
                // go to standard output.
                Tap(715, 443);
                string mail = Output(about.HandleInput);
                Assert.Contains("To: feedback@mail.example", mail);
                Assert.Contains("Subject: Doodle Escape - Feedback", mail);
            });
        }

        [Fact]
        public void OptionsAreSavedReadBackAndUsedByTheNextLevel()
        {
            Run(() =>
            {
                Settings.SetSetting("gesture", false);
                // Controls hold one movement index for each arrow slot; the first slot starts at
                // 3.
                Settings.SetSetting("controls", new[] { 3, 1, 2, 0 });
                var options = new OptionsScreen();
                Screens.AddScreen(options);

                // The first arrow slot steps from left to up.
                Tap(510, 337);
                options.HandleInput();
                // This tap turns gestures on, as the asserts below read back.
                Tap(621, 234);
                options.HandleInput();
                // LoadSettings reads back what the taps saved, not what is held in memory.
                Settings.LoadSettings();
                Assert.Equal(new[] { 0, 1, 2, 0 }, Settings.Controls);
                Assert.True(Settings.IsGesturesOn);

                // A second tap on the same toggle turns gestures off again.
                Tap(621, 274);
                options.HandleInput();
                Settings.LoadSettings();
                Assert.False(Settings.IsGesturesOn);
                Level level = LevelOf(0,
                    "################",
                    "#.1............#",
                    "#.............X#",
                    "#..............#",
                    "#..............#",
                    "#..............#",
                    "#..............#",
                    "################");
                // Slot 0 now moves up, and the player at row 1 has the border above it, so no move
                // is counted.
                Tap(PositionManager.ControlPositions[0]);
                level.Update();
                Assert.Equal(0, level.NumberOfMoves);
                // Puts back the slot order set at the start.
                Settings.SetSetting("controls", new[] { 3, 1, 2, 0 });
            });
        }

        [Fact]
        public void ClearDataWipesProgressAndCreatedLevelsAndConfirmsForTwoSeconds()
        {
            Run(() =>
            {
                // Progress for level 0 and one created level are saved so that clearing has
                // something to wipe.
                IsolatedStorage.LoadData();
                IsolatedStorage.Write("5", 0);
                CreatorIsolatedStorage.LoadData();
                CreatorIsolatedStorage.write(CreatorIsolatedStorage.read(0), 0);
                var options = new OptionsScreen();
                Screens.AddScreen(options);
                Rectangle clear = new Rectangle(484, 380, 265, 100);

                Tap(clear);
                options.HandleInput();
                Assert.Equal(0, IsolatedStorage.BestMovesNumber(0));
                Assert.Equal(1, CreatorIsolatedStorage.NumberOfLevels);
                // Draw advances the confirmation's clock, 1.5 seconds here; the HandleInput after
                // it keeps the confirmation, and the one after 2.5 seconds in all sets the button
                // back, as the last render shows.
                Assert.True(Shows(Render(options, 1.5), TextureManager.DataClearedButton, 600, 430));
                options.HandleInput();
                Assert.True(Shows(Render(options, 1), TextureManager.DataClearedButton, 600, 430));
                options.HandleInput();
                Assert.True(Shows(Render(options), TextureManager.ClearDataButton, 600, 430));
            });
        }

        [Fact]
        public void ThePlayPickerOpensTheLevelsAndInTheTrialOffersThePurchaseForCreate()
        {
            Run(() =>
            {
                var playPicker = new PlayPickerScreen();
                Screens.AddScreen(playPicker);
                // 551, 242 is the create entry; in the trial it opens the purchase box, Guide
                // answers it at once with button 0, so the marketplace call is printed and no
                // screen is added.
                Tap(551, 242);
                string output = Output(playPicker.HandleInput);
                Assert.Contains("Full Game Only: Click OK to purchase the full game.", output);
                Assert.Contains("Marketplace", output);
                Assert.Same(playPicker, Screens.GetScreens().Last());

                // 262, 242 opens the level picker, which has no trial gate.
                Tap(262, 242);
                playPicker.HandleInput();
                Assert.IsType<LevelPickerScreen>(Screens.GetScreens().Last());
            });
        }

        [Fact]
        public void TheLevelPickerKeepsTrialLevelsLockedUntilTheFullGame()
        {
            Run(() =>
            {
                IsolatedStorage.LoadData();
                IsolatedStorage.Flush();
                // Best moves saved for levels 0 to 6.
                for (int level = 0; level < 7; level++)
                    IsolatedStorage.Write("40", level);
                // As at a start in trial mode.
                IsolatedStorage.TrialToFull();
                var picker = new LevelPickerScreen();
                Screens.AddScreen(picker);
                // Index 5 is the sixth level, past the five trial levels, so it stays locked.
                Assert.False(IsolatedStorage.UnlockedLevels()[5]);

                Tap(PositionManager.BuyFullGamePosition);
                Assert.Contains("Marketplace", Output(picker.HandleInput));
                // 542, 112 is the centre of the sixth square, level 5; while it is locked the tap
                // opens nothing.
                Tap(542, 112);
                picker.HandleInput();
                Assert.Same(picker, Screens.GetScreens().Last());

                AsFullGame(() =>
                {
                    // An input pass with no tap comes first once the gate is lifted, then the same
                    // tap opens level 5.
                    picker.HandleInput();
                    Tap(542, 112);
                    picker.HandleInput();
                    Assert.Equal(5, Assert.IsType<NewGameScreen>(Screens.GetScreens().Last()).LevelIndex);
                });
            });
        }

        [Fact]
        public void SaveFilesCutShortByACloseDuringAWriteAreReadAsNoneSaved()
        {
            Run(() =>
            {
                AsFullGame(() =>
                {
                    CreatorIsolatedStorage.LoadData();
                    CreatorIsolatedStorage.Flush();
                    // A created level is saved so the picker has a level 1 square to tap.
                    CreatorIsolatedStorage.write(CreatorIsolatedStorage.read(0), 0);
                    // Each file gets XML that breaks off mid-element, as a close during a write
                    // could leave it.
                    using (var store = System.IO.IsolatedStorage.IsolatedStorageFile.GetUserStoreForApplication())
                        foreach (var name in new[] { "levelInformation.txt", "gesture.txt", "userLevel1.txt" })
                            using (var writer = new StreamWriter(store.OpenFile(name, FileMode.Create)))
                                writer.Write("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<LevelInformation>\n  <_bestNumberOfMoves>\n    <str");

                    // The cut-short files read as nothing saved: level 0 unlocked, level 1 locked
                    // and gestures off.
                    IsolatedStorage.TrialToFull();
                    Assert.Equal(new[] { true, false }, IsolatedStorage.UnlockedLevels().Take(2));
                    Settings.LoadSettings();
                    Assert.False(Settings.IsGesturesOn);
                    var picker = new CreatorLevelPickerScreen();
                    Screens.AddScreen(picker);
                    // 162, 112 is level 1's square; its cut-short file is not opened, so the
                    // picker stays on top.
                    Tap(162, 112);
                    picker.HandleInput();
                    Assert.Same(picker, Screens.GetScreens().Last());
                    // Rewrites the settings and progress as whole files so later tests can read
                    // them.
                    Settings.SetSetting("gesture", false);
                    IsolatedStorage.Flush();
                });
            });
        }

        [Fact]
        public void TheLevelPickerPagesWithArrowsAndFlicksWithinBounds()
        {
            Run(() =>
            {
                IsolatedStorage.LoadData();
                var picker = new LevelPickerScreen();
                Screens.AddScreen(picker);
                Func<bool> left = () => Shows(Render(picker), TextureManager.GameControls[3], 50, 450);
                Assert.False(left());
                // A flick to the left turns to the next page, so the left arrow appears.
                Swipe(GestureType.Flick, -80, 0);
                picker.HandleInput();
                Assert.True(left());
                // The right arrow turns nothing on this last page, so one tap on the left arrow
                // returns to the first page.
                Tap(PositionManager.PageRight);
                picker.HandleInput();
                Assert.True(left());
                Tap(PositionManager.PageLeft);
                picker.HandleInput();
                Assert.False(left());
            });
        }
    }
}
