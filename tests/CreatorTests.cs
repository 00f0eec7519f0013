/*
 * Drives the level editor and its picker on the running game: GameHost queues taps, then a
 * HandleInput or Update call acts on them, and the asserts read the screen stack, the
 * created-level store or the mailed text. Cell maps a grid cell to its on-screen square, and Grid
 * builds a tile grid from rows written in the level file characters. The created-level store
 * carries over between tests, so the tests that count levels empty it first.
 */
using System.Linq;
using Doodle.Escape.UI.Models;
using Microsoft.Xna.Framework;
using Xunit;
using static Doodle.Escape.UI.Tests.GameHost;

namespace Doodle.Escape.UI.Tests
{
    public class CreatorTests
    {
        private static Rectangle Cell(int x, int y)
        {
            // Cells are 50 pixels square and start 32 pixels down; cell (2, 3) spans x 100 to 150
            // and y 182 to 232, so Tap hits its centre at 125, 207.
            return new Rectangle(x * 50, y * 50 + 32, 50, 50);
        }

        /// <summary>
        /// Each tap gets its own Update, so two taps on a blank cell step it to edge, then to
        /// start.
        /// </summary>
        private static void TapCell(LevelCreator creator, int x, int y, int times)
        {
            for (int tap = 0; tap < times; tap++)
            {
                Tap(Cell(x, y));
                creator.Update();
            }
        }

        /// <summary>
        /// Tiles are indexed [x, y], column first; rows must hold 8 strings of at least 16
        /// characters, and a character outside the kind string gives TextureValue -1.
        /// </summary>
        private static LevelCreator.CreatorTile[,] Grid(params string[] rows)
        {
            var tiles = new LevelCreator.CreatorTile[16, 8];
            for (int y = 0; y < 8; y++)
                for (int x = 0; x < 16; x++)
                    tiles[x, y] = new LevelCreator.CreatorTile { TextureValue = LevelCreator.CreatorTile.TextureStrings.IndexOf(rows[y][x]), TilePosition = Cell(x, y) };
            return tiles;
        }

        [Fact]
        public void ALevelIsBuiltSavedAndReopenedFromThePicker()
        {
            Run(() =>
            {
                AsFullGame(() =>
                {
                    // With no created levels saved, the level saved on Back becomes level 1.
                    CreatorIsolatedStorage.Flush();
                    var playPicker = new PlayPickerScreen();
                    Screens.AddScreen(playPicker);
                    Tap(551, 242);
                    playPicker.HandleInput();
                    var picker = Assert.IsType<CreatorLevelPickerScreen>(Screens.GetScreens().Last());

                    // The centre of the picker's first square, at 30, 75 and 75 pixels wide, which
                    // opens a new level.
                    Tap(67, 112);
                    picker.HandleInput();
                    var editor = Assert.IsType<CreateGameScreen>(Screens.GetScreens().Last());
                    // Two taps step cell (1, 1) from blank to edge to start, which the mail shows
                    // as 1 in its second row.
                    Tap(Cell(1, 1));
                    editor.HandleInput();
                    Tap(Cell(1, 1));
                    editor.HandleInput();
                    // Sent, then saved on Back: one level, not two.
                    Tap(480, 450);
                    editor.HandleInput();
                    // The tap at 480, 450 lies in the send button; the mail is written on the next
                    // HandleInput, which Output captures. Carriage returns are dropped so the line
                    // ends match on any platform.
                    Assert.Contains("Subject: Doodle Escape - Created Level\n\n................\n.1..............", Output(editor.HandleInput).Replace("\r", ""));
                    Back();
                    editor.HandleInput();
                    Assert.True(editor.IsExiting);
                    // Both the count in memory and the stored count hold the new-level slot plus
                    // the one saved level.
                    Assert.Equal(2, CreatorIsolatedStorage.NumberOfLevels);
                    Assert.Equal(2, ExtensionMethods.Read<int>("numberoflevels.txt"));

                    InputManager.Update();
                    // The centre of the second square, level 1.
                    Tap(162, 112);
                    picker.HandleInput();
                    var reopened = Assert.IsType<CreateGameScreen>(Screens.GetScreens().Last());
                    Assert.Equal(1, reopened.Level);
                    Assert.Equal("1", CreatorIsolatedStorage.read(1)[1, 1].TextureString);
                });
            });
        }

        [Fact]
        public void PlayIsRefusedWithoutAStartOrAnExitAndPauseReturnsToEditing()
        {
            Run(() =>
            {
                Settings.SetSetting("gesture", false);
                var creator = new LevelCreator(CreatorIsolatedStorage.read(0));
                // Cell (2, 2) becomes a start, but the grid has no exit, so the tap on Play below
                // is refused.
                TapCell(creator, 2, 2, 2);
                Tap(PositionManager.ResetLevelPosition);
                creator.Update();
                // Refused: taps still edit.
                TapCell(creator, 5, 2, 1);
                Assert.Equal(1, creator.Tiles[5, 2].TextureValue);

                // Two more taps step (5, 2) from edge to start to exit, so Play now starts a
                // level.
                TapCell(creator, 5, 2, 2);
                Tap(PositionManager.ResetLevelPosition);
                creator.Update();
                // Playing: taps on the grid are no edits.
                TapCell(creator, 8, 2, 1);
                Assert.Equal(0, creator.Tiles[8, 2].TextureValue);

                // The same spot now holds the pause button drawn over the running level, which
                // ends play and returns to editing.
                Tap(PositionManager.ResetLevelPosition);
                creator.Update();
                TapCell(creator, 8, 2, 1);
                Assert.Equal(1, creator.Tiles[8, 2].TextureValue);
            });
        }

        [Fact]
        public void EnemyCellsThatDoNotJoinBecomeFurtherEnemies()
        {
            Run(() =>
            {
                Settings.SetSetting("gesture", false);
                // The two C cells at columns 5 and 9 do not touch, so each is its own enemy; the
                // player at column 8 steps right onto the one at column 9 and dies.
                var level = new Level(Grid(
                    "################",
                    "#....C..1C.....#",
                    "#..............#",
                    "#..............#",
                    "#..............#",
                    "#..............#",
                    "#.............X#",
                    "################"));
                Move(level, Right);
                Assert.True(level.IsDead);
            });
        }

        [Fact]
        public void ALevelMadeAfterClearingDataIsSavedAsLevelOne()
        {
            Run(() =>
            {
                CreatorIsolatedStorage.LoadData();
                CreatorIsolatedStorage.Flush();
                // Slot 0 is the new level; writing it after Flush saves it as level 1 and raises
                // the count from 1 to 2.
                LevelCreator.CreatorTile[,] tiles = CreatorIsolatedStorage.read(0);
                tiles[3, 3].TextureValue = 1;
                CreatorIsolatedStorage.write(tiles, 0);
                Assert.Equal(2, CreatorIsolatedStorage.NumberOfLevels);
                Assert.Equal(2, ExtensionMethods.Read<int>("numberoflevels.txt"));
                Assert.Equal("#", CreatorIsolatedStorage.read(1)[3, 3].TextureString);
            });
        }
    }
}
