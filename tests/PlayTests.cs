/*
 * Plays levels through the game's own screens and level objects inside GameHost.Run, feeding
 * swipes, arrow moves and waits, then checks move counts, deaths, saved best moves, picker stars
 * and the end-of-game and end-of-trial paths. LevelOf builds a level from character rows in which,
 * as the traces below bear out, # is wall, 1 the player, B a box, C an enemy, W water and X the
 * exit; cells are given as (column, row).
 */
using System.Linq;
using Doodle.Escape.UI.Models;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input.Touch;
using Xunit;
using static Doodle.Escape.UI.Tests.GameHost;

namespace Doodle.Escape.UI.Tests
{
    public class PlayTests
    {
        [Fact]
        public void SwipingThroughLevelOneReachesTheExitSavesTheMovesAndOpensLevelTwo()
        {
            Run(() =>
            {
                Settings.SetSetting("gesture", true);
                IsolatedStorage.LoadData();
                IsolatedStorage.Flush();
                // With -1, LoadNextLevel, which steps the index up by one (3 becomes 4 in the
                // trial test), opens level index 0.
                var play = new NewGameScreen { LevelIndex = -1 };
                play.LoadNextLevel();
                Screens.AddScreen(play);

                for (int move = 0; move < 5; move++)
                {
                    // Swipes count once the level has drawn for a tenth of a second.
                    Render(play, 0.2);
                    // Five 60-pixel drags to the right reach the exit, so 5 is stored as level 0's
                    // best.
                    Swipe(GestureType.HorizontalDrag, 60, 0);
                    play.HandleInput();
                }
                Assert.Equal(5, IsolatedStorage.BestMovesNumber(0));

                // "Level Complete!" shows for two seconds, then the next level opens.
                Render(play, 2.1);
                play.HandleInput();
                Assert.Equal(1, play.LevelIndex);
                Assert.True(IsolatedStorage.UnlockedLevels()[1]);
                // Turned off again so the swipe setting does not linger for later tests in the
                // same game.
                Settings.SetSetting("gesture", false);
            });
        }

        [Fact]
        public void ABoxStopsAtAWallABoxAndAnEnemyAndTheMoveIsNotCounted()
        {
            Run(() =>
            {
                Settings.SetSetting("gesture", false);
                Level level = LevelOf(0,
                    "################",
                    "#1B#...........#",
                    "#..............#",
                    "#.BB...........#",
                    "#..............#",
                    "#.BC...........#",
                    "#.............X#",
                    "################");
                // The box at (2,1) would be pushed into the wall at (3,1), so nothing moves and
                // the count stays 0.
                Move(level, Right);
                Assert.Equal(0, level.NumberOfMoves);
                Move(level, Down);
                Move(level, Down);
                // From (1,3) the box at (2,3) would hit the box at (3,3), so only the two downs
                // count.
                Move(level, Right);
                Assert.Equal(2, level.NumberOfMoves);
                Move(level, Down);
                Move(level, Down);
                // From (1,5) the box at (2,5) would hit the enemy at (3,5), which neither counts
                // as a move nor kills.
                Move(level, Right);
                Assert.Equal(4, level.NumberOfMoves);
                Assert.False(level.IsDead);
            });
        }

        [Fact]
        public void ABoxFillsWaterToMakeFloorWhileWaterAndEnemiesKill()
        {
            Run(() =>
            {
                Settings.SetSetting("gesture", false);
                string[] rows = {
                    "################",
                    "#1BW...........#",
                    "#...W..........#",
                    "#C.............#",
                    "#..............#",
                    "#..............#",
                    "#.............X#",
                    "################" };
                Level level = LevelOf(0, rows);
                // The first push drops the box into the water at (3,1), and the second move
                // crosses that cell as floor.
                Move(level, Right);
                Move(level, Right);
                Assert.False(level.IsDead);
                Assert.Equal(2, level.NumberOfMoves);
                Move(level, Right);
                // Down from (4,1) enters the water at (4,2) and kills the player.
                Move(level, Down);
                Assert.True(level.IsDead);

                level = LevelOf(0, rows);
                // On a fresh level the first down is safe and the second reaches the enemy's cell
                // (1,3).
                Move(level, Down);
                Assert.False(level.IsDead);
                Move(level, Down);
                Assert.True(level.IsDead);
            });
        }

        [Fact]
        public void AnEnemyJoinsItsPathOutOfOrderAndTurnsAtABox()
        {
            Run(() =>
            {
                // A U whose right arm comes before the cells that join it.
                var enemy = new Enemy(0);
                // (4,1) and (4,2) touch nothing on the path when added, so they wait in
                // MovementBin until SortMovementBin can attach them through (4,3).
                foreach (var cell in new[] { (2, 1), (4, 1), (2, 2), (4, 2), (2, 3), (3, 3), (4, 3) })
                    enemy.AddMovement(new Microsoft.Xna.Framework.Vector2(cell.Item1, cell.Item2));
                Assert.Equal(2, enemy.MovementBin.Count);
                enemy.SortMovementBin();
                Assert.Empty(enemy.MovementBin);
                // Six cells lead from (2,1) down, across and up to (4,1); the expected point is
                // that cell times 50 with 32 added to y.
                for (int step = 0; step < 6; step++)
                    enemy.Update();
                Assert.Equal(new Microsoft.Xna.Framework.Vector2(4 * 50, 1 * 50 + 32), enemy.VectorPosition);

                // A box pushed onto the patrol turns the enemy back before it reaches the player.
                Settings.SetSetting("gesture", false);
                Level level = LevelOf(0,
                    "################",
                    "#..............#",
                    "#.CCCC.........#",
                    "#...B..........#",
                    "#...1..........#",
                    "#..............#",
                    "#.............X#",
                    "################");
                // Up pushes the box from (4,3) into the enemy row at (4,2); Right and Up then put
                // the player at (5,2), beyond the box.
                Move(level, Up);
                Move(level, Right);
                Move(level, Up);
                for (int second = 0; second < 8; second++)
                {
                    Wait(level, 1.1);
                    level.Update();
                }
                Assert.False(level.IsDead);
            });
        }

        [Fact]
        public void TheBestMovesAreSavedOnlyWhenBetter()
        {
            Run(() =>
            {
                Settings.SetSetting("gesture", false);
                IsolatedStorage.LoadData();
                IsolatedStorage.Flush();
                string[] rows = {
                    "################",
                    "#1...X.........#",
                    "#..............#",
                    "#..............#",
                    "#..............#",
                    "#..............#",
                    "#..............#",
                    "################" };
                // The detour takes 6 moves and the straight run 4: 6 is saved, 4 replaces it, and
                // the second 6 does not.
                foreach (var route in new[] { "DRRRRU", "RRRR", "DRRRRU" })
                {
                    Level level = LevelOf(7, rows);
                    foreach (char step in route)
                        Move(level, Step(step));
                    Assert.True(level.ReachedExit);
                }
                Assert.Equal(4, IsolatedStorage.BestMovesNumber(7));
            });
        }

        [Fact]
        public void ThePickerGivesStarsForTheBestMoves()
        {
            Run(() =>
            {
                IsolatedStorage.LoadData();
                IsolatedStorage.Flush();
                // Level 1 gives three stars up to 5 moves, level 2 two up to 9, level 3 one beyond 15.
                IsolatedStorage.Write("5", 0);
                IsolatedStorage.Write("7", 1);
                IsolatedStorage.Write("20", 2);
                var picker = new LevelPickerScreen();
                Screens.AddScreen(picker);
                var pixels = Render(picker);
                // Star slots lie at y 162 and x = 32 + 95 per level + 25 per star + 10, so the
                // second level's third star is checked at 187; level index 3 has no stored moves.
                int[] stars = Enumerable.Range(0, 4)
                    .Select(level => Enumerable.Range(0, 3).Count(star => Shows(pixels, TextureManager.Star, 32 + 95 * level + 25 * star + 10, 162)))
                    .ToArray();
                Assert.Equal(new[] { 3, 2, 1, 0 }, stars);
            });
        }

        [Fact]
        public void FinishingLevelThirtyCompletesTheGame()
        {
            Run(() =>
            {
                Settings.SetSetting("gesture", false);
                AsFullGame(() =>
                {
                    // LoadNextLevel steps 28 to 29, the thirtieth level.
                    var play = new NewGameScreen { LevelIndex = 28 };
                    play.LoadNextLevel();
                    Screens.AddScreen(play);
                    // Enemies stand still while the level is not drawn.
                    foreach (char step in "DDDDRRRUURRURRURRRDDRRURD")
                    {
                        TapArrow(Step(step));
                        play.HandleInput();
                    }
                    // "(for now...)" stands under "Game Complete!", and the screen then closes.
                    Assert.Contains(Render(play).Skip(288 * 800).Take(40 * 800), pixel => pixel == FontManager.FeedBackSmallColor);
                    Render(play, 2.1);
                    play.HandleInput();
                    Assert.True(play.IsExiting);
                });
            });
        }

        [Fact]
        public void TheTrialEndsAfterLevelFiveWithThePurchaseBox()
        {
            Run(() =>
            {
                Assert.True(Guide.IsTrialMode);
                var play = new NewGameScreen { LevelIndex = 3 };
                play.LoadNextLevel();
                Assert.Equal(4, play.LevelIndex);
                // From index 4, the fifth level, the next load writes the purchase prompt and sets
                // the index to 29; Output returns the text the call produced.
                string output = Output(play.LoadNextLevel);
                Assert.Contains("End of Trial: Click OK to purchase the full game.", output);
                Assert.Contains("Marketplace", output);
                Assert.Equal(29, play.LevelIndex);
            });
        }
    }
}
