using Doodle.Escape.UI;
using Doodle.Escape.UI.Models;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Doodle.Escape.UI
{
    public class NewGameScreen : GameScreen
    {
        /// <summary>
        /// Static, so the death message rotation carries over between screen instances; -1 makes
        /// the first death show index 0.
        /// </summary>
        static int _deathStringIndex = -1;
        public int LevelIndex { get; set; } 

        #region Display Properties
        bool _drawFeedBack;
        bool _drawDeath;

        string _feedBackText;
        string[] _deathStrings;

        Level _level;
        TimeSpan _gameTime;
        TimeSpan _feedBackDisplayLength;

        //positions of every death message
        Vector2[] _deathStringsPositions;
        #endregion

        public NewGameScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(.3);
            TransitionOffTime = TimeSpan.FromSeconds(.3);

            _drawFeedBack = false;
            _drawDeath = false;
            // Win and death messages stay up for 2 seconds before the screen moves on.
            _feedBackDisplayLength = new TimeSpan(0, 0, 2);

            _deathStrings = new string[] {"woops...", "not again!",
            "oh no...", "why?!?", "ouch!"};

            // Matched by index with _deathStrings, so both arrays must keep the same length and
            // order.
            _deathStringsPositions = new Vector2[] 
            {
                new Vector2(250, 168),
                new Vector2(230, 168),
                new Vector2(295, 168),
                new Vector2(280, 168),
                new Vector2(320,168)
            };
        }

        #region Save State Methods
        public override void Serialize(Stream stream)
        {
            //serialize the current level index
            base.Serialize(stream);
            try
            {
                // Only the level index is saved; if writing fails, the screen closes.
                XmlSerializer serializer = new XmlSerializer(typeof(int));
                serializer.Serialize(stream, LevelIndex);
            }
            catch
            {
                ExitScreen();
            }
        }

        public override void Deserialize(Stream stream)
        {
            base.Deserialize(stream);
            try
            {
                using (StreamReader reader = new StreamReader(stream))
                {

                    XmlSerializer serializer = new XmlSerializer(typeof(int));
                    // An empty stream gives -1, which closes the screen below instead of reloading;
                    // 0 is the first level.
                    LevelIndex = reader.EndOfStream ? -1 : (int)serializer.Deserialize(reader);
                    
                }
            }
            catch
            {
                // After a failed read the index is -1 too, so the check below exits again.
                LevelIndex = -1;
                ExitScreen();
            }

            if (LevelIndex == -1)
            {
                ExitScreen();
            }
            else
            {
                // Restores the saved level by stepping back one and loading forward again.
                ReloadCurrentLevel();
            }
        }
        #endregion

        public override void LoadContent()
        {
            base.LoadContent();
        }


        //check for activity on game screen
        public override void HandleInput()
        {
            // With no level loaded, there is nothing to play, so the screen closes.
            if (InputManager.IsActionTriggered(InputManager.Action.Back)
                || _level == null)
            {
                ExitScreen();
                return;
            }

            //check for some form of movement/alteration
            if (!_level.ReachedExit && !_level.IsDead)
            {
                _level.Update();
            }

            //if the level is won, draw the feedback
            if (_level.ReachedExit && !_drawFeedBack)
            {
                _drawFeedBack = true;
                // 30 levels, indices 0 to 29, so index 29 is the last one and shows "Game
                // Complete!".
                if (LevelIndex + 1 < LevelPickerScreen.NumberOfLevels)
                {
                    _feedBackText = "Level Complete!";
                }
                else if (LevelIndex + 1 == LevelPickerScreen.NumberOfLevels)
                {
                    _feedBackText = "Game Complete!";
                }
            }

            // if the level requests refresh, do it.
            if (_level.RefreshLevelSelected)
            {
                ReloadCurrentLevel();
            }

            // if player died, draw a death text message
            if (_level.IsDead && !_drawDeath)
            {
                _drawDeath = true;
                // Cycles through the messages, e.g. index 4 wraps back to 0.
                _deathStringIndex = _deathStringIndex + 1 < _deathStrings.Length ? _deathStringIndex + 1 : 0;
            }


            //display feedback on a timed timespan
            if (_gameTime > _feedBackDisplayLength && _drawFeedBack)
            {
                //still in the game
                if (LevelIndex + 1 < LevelPickerScreen.NumberOfLevels)
                {
                    _gameTime = TimeSpan.Zero;
                    _drawFeedBack = false;
                    LoadNextLevel();
                }
                //you have finished the game!
                else if (LevelIndex + 1 == LevelPickerScreen.NumberOfLevels)
                {
                    ExitScreen();
                    return;
                }

            }
            //before the "if else" you won the level, we then draw feedback and
            //load the next level, or the screen closure only if its the
            // end of the game

            // now we display how dead you are...
            // no particular end to the death messages, they just close
            if (_gameTime > _feedBackDisplayLength && _drawDeath)
            {
                _gameTime = TimeSpan.Zero; //restart time & reset death
                _drawDeath = false;
                ReloadCurrentLevel();
            }
            
        }

        // opens next level doc & creates respective level Model
        public void LoadNextLevel()
        {
            //increase the index
            LevelIndex += 1;

            // check for end of trial not end of level
            if (Guide.IsTrialMode && LevelIndex >= PuzzleGame.TrialLevels)
            {
                // we are in trial mode so load the purchase 
                // game page
                var buttons = new List<string>();
                buttons.Add("OK");
                buttons.Add("Cancel");

                // Button 0 ("OK") is the default; the result goes to PuzzleGame.PurchaseFullGame.
                Guide.BeginShowMessageBox("End of Trial",
                                    "Click OK to purchase the full game.",
                                     buttons, 0, MessageBoxIcon.None,
                                     new AsyncCallback(PuzzleGame.PurchaseFullGame),
                                     null);

                // Setting the last index makes the feedback path close the screen after 2 seconds,
                // with no stars drawn.
                LevelIndex = LevelPickerScreen.NumberOfLevels - 1;
                _drawFeedBack = true;
                _feedBackText = "   End of Trial!";
                return;
            }

            // link level index with leveldata location & load it.
            string levelPath = string.Format("Content/Levels/{0}.txt", LevelIndex);
            using (Stream fileStream = TitleContainer.OpenStream(levelPath))
            {

                _level = new Level(fileStream, LevelIndex);

                // Write that this level is unlocked.
                IsolatedStorage.Write(true, LevelIndex);
            }
        }

        //reload current level index
        private void ReloadCurrentLevel()
        {
            // The decrement cancels the increment in LoadNextLevel, so the same index is reloaded.
            --LevelIndex;
            LoadNextLevel();
        }

        //draw text feedback based on level outcome(win, crash, etc)
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch sb = ScreenManager.SpriteBatch;

            // draw game level
            sb.Begin();

            // A win message takes priority over a death message if both flags are set.
            if (_drawFeedBack)
            {
                DrawFeedBack(gameTime, sb);
            }
            else if (_drawDeath)
            {
                DrawDeath(gameTime, sb);
            }
            else
            {
                _level.Draw(gameTime, sb);
            }

            sb.End();
        }

        //win feedback
        private void DrawFeedBack(GameTime gameTime, SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(TextureManager.GameBackground, 
                PositionManager.GameBackgroundRectangle, Color.White);

            spriteBatch.DrawString(FontManager.FeedbackFont, _feedBackText, 
                new Vector2(87, 168), Color.Black);

            // end of game message only
            if(_feedBackText == "Game Complete!")
            {
                spriteBatch.DrawString(FontManager.FeedbackSmallFont, "(for now...)",
                    new Vector2(313, 288), FontManager.FeedBackSmallColor);
            }
            
            // otherwise rate the level with stars
            else if (LevelIndex + 1 != LevelPickerScreen.NumberOfLevels)
            {
                drawFeedbackStars(spriteBatch);
            }

            _gameTime += gameTime.ElapsedGameTime;
        }

        //checks for how many moves the player needed & displays the respective symbols
        private void drawFeedbackStars(SpriteBatch spritebatch)
        {
            // checks the players moves against the best number of moves for the level
            if(_level.NumberOfMoves <= LevelPickerScreen.BestNumberofMoves[LevelIndex][0]
                && _level.NumberOfMoves > 0)
            {
                // three stars
                spritebatch.Draw(TextureManager.Star, 
                    PositionManager.FeedbackStars3[0], Color.White);

                spritebatch.Draw(TextureManager.Star,
                    PositionManager.FeedbackStars3[1], Color.White);

                spritebatch.Draw(TextureManager.Star, 
                    PositionManager.FeedbackStars3[2], Color.White);
            }
            else if (_level.NumberOfMoves 
                <= LevelPickerScreen.BestNumberofMoves[LevelIndex][1] 
                && _level.NumberOfMoves > 0)
            {
                // two stars
                spritebatch.Draw(TextureManager.Star, 
                    PositionManager.FeedbackStars2[0], Color.White);
                spritebatch.Draw(TextureManager.Star, 
                    PositionManager.FeedbackStars2[1], Color.White);
            }
            else
            {
                // one star if any move was made
                if(_level.NumberOfMoves != 0)
                {
                    spritebatch.Draw(TextureManager.Star,
                        PositionManager.FeedbackStars1[0], Color.White);
                }
            }
        }

        private void DrawDeath(GameTime gameTime, SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(TextureManager.GameBackground, 
                PositionManager.GameBackgroundRectangle, Color.White);

            spriteBatch.DrawString(FontManager.FeedbackFont, 
                _deathStrings[_deathStringIndex],
                _deathStringsPositions[_deathStringIndex],
                Color.Black);

            _gameTime += gameTime.ElapsedGameTime;

        }
    }
}
