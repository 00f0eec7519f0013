/*
 * Shows the game's levels as a paged grid of squares, marking each as open or locked and giving
 * open ones a star rating from their best move count. LoadContent builds one page of square
 * rectangles and reuses them for every page, adding the page offset to reach a level's index.
 * HandleInput runs each update: back exits, a touched open square starts that level on a new
 * screen, arrows change the shared static page, and star counts refresh when stored results
 * change. The page number is also written and read with the screen's serialized state.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using System.Xml.Serialization;
using Doodle.Escape.UI.Models;

namespace Doodle.Escape.UI
{
    public class LevelPickerScreen : GameScreen
    {

        // Number of rows of levels on a page.
        private readonly int _yHeight;

        // Number of levels across the width of a page.
        private int _xWidth;

        // Number of levels per page
        private int _numberOfLevelsPerPage;

        // Number of pages in total.
        private int _numberOfPages;

        // Number of stars awarded for each level
        private int[] _numberOfStars;

        // Static's should carry from screen to screen.
        private static int _pageNumber;

        // Rectangle of each level
        private Rectangle[] _levels;

        // Store the page number string
        private string _pageText;

        // Position of the page number string
        private Vector2 _stringPosition;
        // Size of each square
        private readonly Vector2 _gridSize;

        // Padding of each square from each other.
        private readonly Vector2 _gridPadding;

        // Where do the levels start
        private readonly Vector2 _gridStart;

        // The name of the screen 
        readonly string _screenName; //the title of the screen.

        /// <summary>
        /// Indexed by absolute level, unlike the rectangles, which cover only one page's slots.
        /// </summary>
        Vector2[] _levelPositions;
        Vector2[] _bestPositions; //Where the star rating of each level is drawn.

        // The number of levels.
        public const int NumberOfLevels = 30;

        Texture2D _levelTexture;
        Texture2D _lockedTexture;
        private Texture2D _buyFullGameButton;

        /// <summary>
        /// Trial state at content load; HandleInput compares it with the live state so the switch
        /// to the full game is handled once.
        /// </summary>
        private bool _startIsTrialMode;

        // Stores which levels have been unLocked
        private bool[] _unLocked;

        // Stores the best number of moves for each level.
        // This data will allow me to give 1,2 or 3 stars 
        // for each level.
        public static readonly int[][] BestNumberofMoves = new int[NumberOfLevels][] 
        { 
            new int[2]{ 5, 7 } ,
            new int[2]{ 6, 9},
            new int[2]{ 11, 15},
            new int[2]{ 10, 14},
            new int[2]{ 13, 16},

            new int[2]{37, 40},
            new int[2]{37, 39},
            new int[2]{ 30, 35},
            new int[2]{ 40, 43},             
            new int[2]{ 50, 55},

            new int[2]{ 89, 95},                 
            new int[2]{ 31, 35},                 
            new int[2]{ 45, 50},                 
            new int[2]{ 61, 71},                 
            new int[2]{ 38, 42},                 

            new int[2]{ 27, 30},   
            new int[2]{ 37, 40},                 
            new int[2]{ 45, 50},                 
            new int[2]{ 32, 35},                 
            new int[2]{ 19, 21},                 

            new int[2]{ 144, 155},
            new int[2]{ 36, 46},
            new int[2]{ 24, 28},
            new int[2]{ 42, 44},
            new int[2]{ 60, 62},                 

            new int[2]{ 78, 84},  
            new int[2]{ 57, 59},
            new int[2]{ 84, 104},
            new int[2]{ 91, 95},
            new int[2]{ 144, 154}
        };



        /// <summary>
        /// Only fixed grid geometry and array sizes are set here; _xWidth and the page counts stay
        /// zero until createGrid runs in LoadContent.
        /// </summary>
        public LevelPickerScreen()
            : base()
        {
            this.TransitionOnTime = TimeSpan.FromSeconds(.3);
            this.TransitionOffTime = TimeSpan.FromSeconds(.3);
            IsolatedStorage.LoadData();
            _screenName = "Choose a Level";
            _gridStart = new Vector2(30.0f, 75.0f);
            _gridSize = new Vector2(75.0f, 75.0f);
            _gridPadding = new Vector2(20.0f, 50.0f);

            _yHeight = 3;

            _levels = new Rectangle[NumberOfLevels];
            _levelPositions = new Vector2[NumberOfLevels];
            _bestPositions = new Vector2[NumberOfLevels];
            _numberOfStars = new int[NumberOfLevels];

            _unLocked = new bool[NumberOfLevels];
        }

        /// <summary>
        /// The page number is written as XML after the base screen's data; a failure while writing
        /// it is swallowed.
        /// </summary>
        public override void Serialize(Stream stream)
        {
            base.Serialize(stream);
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(Int32));
                serializer.Serialize(stream, _pageNumber);
            }
            catch
            {
            }
        }

        public override void Deserialize(Stream stream)
        {
            base.Deserialize(stream);

            try
            {
                using (StreamReader fileReader = new StreamReader(stream))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(Int32));
                    // An empty remaining stream gives page 0, while a failed read leaves the page
                    // as it was and the error is swallowed.
                    _pageNumber = fileReader.EndOfStream ? 0 : (Int32)serializer.Deserialize(fileReader);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// The last three calls run in a fixed order: createGrid sets the per-page and page counts
        /// that createLevelNumberPositions and updatePageText use. Both of those measure text with
        /// FontManager.GameFont, so fonts must already be loaded.
        /// </summary>
        public override void LoadContent()
        {
            base.LoadContent();
            _levelTexture = TextureManager.OpenLevel;
            _lockedTexture = TextureManager.LockedLevel;
            _unLocked = IsolatedStorage.UnlockedLevels();
            _startIsTrialMode = PuzzleGame.IsTrialMode;
            // The buy button exists only when content loads in trial mode, and HandleInput uses
            // its presence to decide whether to watch for a purchase.
            _buyFullGameButton = PuzzleGame.IsTrialMode ? TextureManager.BuyButton : null;

            createGrid();
            createLevelNumberPositions();
            updatePageText();
        }

        private void createGrid()
        {
            int rowCounter = 0;
            //tracks where we are on the screen.
            Vector2 pos = _gridStart;
            // Only one page of rectangles is built: with the current sizes, rows wrap after i = 7,
            // 15 and 23, the third wrap ends the loop, and _levels[24] to [29] keep empty default
            // rectangles.
            for (int i = 0; i < NumberOfLevels; i++)
            {
                // Set the size of the square.
                _levels[i] = new Rectangle(
                    (int)(pos.X),
                    (int)(pos.Y),
                    (int)(_gridSize.X),
                    (int)(_gridSize.Y)
                    );

                // Update the x value and
                // x + width < 800
                pos.X += (_gridSize.X + _gridPadding.X);
                // Wraps when the next square would pass 800 less the padding. With a 30 start, 75
                // squares and 20 padding, x runs 30, 125, ... 695; the step to 790 fails 790 + 75
                // > 780, so 8 squares fit a row.
                if (pos.X + _gridSize.X > (800.0f - _gridPadding.X))
                {
                    // Only the first wrap sets the width; i + 1 squares made that row, which is 8
                    // here.
                    if (_xWidth == 0)
                    {
                        _xWidth = i + 1;
                    }

                    // Move to the start of the row
                    // In order to draw the next bit.
                    pos.X = _gridStart.X;
                    pos.Y += (_gridSize.Y + _gridPadding.Y);
                    rowCounter++;
                }

                if (rowCounter >= _yHeight)
                {
                    // End of height, break.
                    i = NumberOfLevels;
                }
            }
            // If no row ever wrapped, _xWidth is still 0 and all levels go on one page. This also
            // keeps the divisions below, and the slot loop in createLevelNumberPositions, from
            // working with zero.
            _numberOfLevelsPerPage = _xWidth * _yHeight == 0 ? NumberOfLevels : _xWidth * _yHeight;
            // Rounds up: 30 levels at 3 rows of 8 gives 24 per page, so 30 / 24 = 1 with a
            // remainder and 2 pages.
            _numberOfPages = ((NumberOfLevels % _numberOfLevelsPerPage == 0) ? NumberOfLevels / _numberOfLevelsPerPage : (NumberOfLevels / _numberOfLevelsPerPage) + 1);
        }

        private void createLevelNumberPositions()
        {
            for (int i = 0; i < NumberOfLevels; i++)
            {
                // Repeated subtraction reduces an absolute index to its slot on the page; with 24
                // per page, index 25 gives slot 1.
                int slot = i;
                while (slot >= _numberOfLevelsPerPage)
                {
                    slot -= _numberOfLevelsPerPage;
                }
                // The number is centred in its square, and the star row starts 2 pixels right of
                // the square's left edge and 2 below its bottom.
                Vector2 textSize = FontManager.GameFont.MeasureString((i + 1).ToString());

                _levelPositions[i] = new Vector2(
                    _levels[slot].Center.X - ((textSize.X) / 2.0f),
                    _levels[slot].Center.Y - ((textSize.Y) / 2.0f)
                    );
                _bestPositions[i] = new Vector2(
                    _levels[slot].X + 2,
                    _levels[slot].Y + _gridSize.Y + 2
                    );
            }
            // Star counts are filled here so the first draw has them, whether or not storage is
            // marked as updated.
            updateStarCounts();
        }

        /// <summary>
        /// Back exits and returns at once, so no touch in the same call is handled. The page text
        /// is rebuilt after any page change, so the label never lags a frame.
        /// </summary>
        public override void HandleInput()
        {
            if (InputManager.IsActionTriggered(InputManager.Action.Back))
            {
                ExitScreen();
                return;
            }
            checkLevelTouch();
            checkControlTouch();

            updatePageText();

            // Check if the isolated storage has been updated
            if (IsolatedStorage.Updated)
            {
                updateStarCounts();
            }
            if (_buyFullGameButton != null)
            {
                updateTrialMode();
            }
        }

        /// <summary>
        /// A buy click opens the marketplace and returns without checking the trial state on that
        /// call. Once the game was in trial at load and no longer is, the button is dropped,
        /// storage is switched to the full game and the unlock flags are read again. Dropping the
        /// button also stops HandleInput from calling here afterwards.
        /// </summary>
        private void updateTrialMode()
        {
            if (InputManager.IsButtonClicked(PositionManager.BuyFullGamePosition))
            {
                Guide.ShowMarketplace(PlayerIndex.One);
                return;
            }

            if (!PuzzleGame.IsTrialMode && _startIsTrialMode)
            {
                _buyFullGameButton = null;
                IsolatedStorage.TrialToFull();
                _lockedTexture = TextureManager.LockedLevel;
                _unLocked = IsolatedStorage.UnlockedLevels();
            }
        }

        /// <summary>
        /// Each slot of the current page becomes an absolute index by adding the page number times
        /// the per-page count. On the last page the loop breaks at the first slot past the final
        /// level, so with 24 per page, page 1 checks only slots 0 to 5. Touches on locked levels
        /// are ignored, and the return after adding a screen starts at most one level per call.
        /// </summary>
        private void checkLevelTouch()
        {
            for (int i = 0; i < _numberOfLevelsPerPage; i++)
            {
                // While it is inside the Level section, lets just check it for you.
                if (i + (_pageNumber * _numberOfLevelsPerPage) < NumberOfLevels)
                {
                    if (!InputManager.IsButtonClicked(_levels[i % _numberOfLevelsPerPage]))
                    {
                        continue;
                    }
                    else if (!_unLocked[i + (_pageNumber * _numberOfLevelsPerPage)])
                    {
                        continue;
                    }

                    NewGameScreen newGameScreen = new NewGameScreen();
                    // With 24 per page, slot 2 on page 1 is absolute index 26, and LevelIndex is
                    // set to 25 before LoadNextLevel runs.
                    newGameScreen.LevelIndex = i + (_pageNumber * _numberOfLevelsPerPage) - 1;
                    newGameScreen.LoadNextLevel();
                    this.ScreenManager.AddScreen(newGameScreen);
                    return;
                }
                else
                {
                    break;
                }
            }
        }

        /// <summary>
        /// The else-if chain changes the page by at most one per call, and each branch is guarded
        /// so the page stays between 0 and _numberOfPages - 1.
        /// </summary>
        private void checkControlTouch()
        {
            if (InputManager.IsButtonClicked(PositionManager.PageLeft) && (_pageNumber != 0))
            {
                _pageNumber--;
            }
            else if (InputManager.IsButtonClicked(PositionManager.PageRight) && (_pageNumber < _numberOfPages - 1))
            {
                _pageNumber++;
            }
            else if (InputManager.IsActionTriggered(InputManager.Action.PageRight) && (_pageNumber != 0))
            {
                _pageNumber--;
            }
            else if (InputManager.IsActionTriggered(InputManager.Action.PageLeft) && (_pageNumber < _numberOfPages - 1))
            {
                _pageNumber++;
            }

        }

        private void updatePageText()
        {
            _pageText = string.Format("{0} / {1}", _pageNumber + 1, _numberOfPages);
            // Right-aligns a label such as 1 / 2 five pixels inside the 800-pixel width, at a
            // height of 5.
            _stringPosition = new Vector2(800.0f - (FontManager.GameFont.MeasureString(_pageText).X + 5), 5);
        }
        /// <summary>
        /// For level 1 with limits {5, 7}, 1 to 5 moves give 3 stars, 6 or 7 give 2, 8 or more give
        /// 1, and a stored 0 gives none; a negative count falls through to 1 star. Clearing the
        /// flag at the end means HandleInput recomputes only after storage next marks itself
        /// updated.
        /// </summary>
        private void updateStarCounts()
        {
            for (int i = 0; i < NumberOfLevels; i++)
            {
                //Check to make sure there is a best number of moves stored for this level
                if (i < BestNumberofMoves.Length)
                {
                    // This is the best number of moves done on each level
                    int num = IsolatedStorage.BestMovesNumber(i);
                    //save the number of stars
                    if (num <= BestNumberofMoves[i][0] && num > 0)
                    {
                        _numberOfStars[i] = 3;
                    }
                    else if (num <= BestNumberofMoves[i][1] && num > 0)
                    {
                        _numberOfStars[i] = 2;
                    }
                    else if (num != 0)
                    {
                        _numberOfStars[i] = 1;
                    }
                    else
                    {
                        _numberOfStars[i] = 0;
                    }
                }
                else
                {
                    break;
                }
            }

            //Update the Storage isn't updated anymore.
            IsolatedStorage.Updated = false;
        }

        /// <summary>
        /// Everything is drawn in one Begin/End pair in call order, so the grid, buy button and
        /// arrows sit on top of the background.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            this.ScreenManager.SpriteBatch.Begin();
            this.ScreenManager.SpriteBatch.Draw(
                TextureManager.GameBackground,
                PositionManager.GameBackgroundRectangle,
                Color.White);

            this.ScreenManager.SpriteBatch.DrawString(
                FontManager.GameFont,
                _screenName,
                PositionManager.ScreenNamePosition,
                FontManager.GameColor);

            this.ScreenManager.SpriteBatch.DrawString(
                FontManager.GameFont,
                _pageText,
                _stringPosition,
                Color.Black);
            drawGrid(this.ScreenManager.SpriteBatch);

            drawBuyButton(this.ScreenManager.SpriteBatch);
            drawControls(this.ScreenManager.SpriteBatch);
            this.ScreenManager.SpriteBatch.End();
        }

        private void drawBuyButton(SpriteBatch spriteBatch)
        {
            if (_buyFullGameButton != null)
            {
                spriteBatch.Draw(_buyFullGameButton, PositionManager.BuyFullGamePosition, Color.White);
            }
        }

        /// <summary>
        /// A slot past the last level ends the loop and leaves the rest of the final page blank.
        /// Locked levels show only the locked texture, with no number or stars.
        /// </summary>
        private void drawGrid(SpriteBatch spriteBatch)
        {
            for (int i = 0; i < _numberOfLevelsPerPage; i++)
            {
                // While it is inside the Level section, lets just draw you.
                if (i + ((_pageNumber) * (_numberOfLevelsPerPage)) < _unLocked.Length)
                {
                    if (_unLocked[i + ((_pageNumber) * _numberOfLevelsPerPage)])
                    {
                        drawStarRating(spriteBatch, i + ((_pageNumber) * _numberOfLevelsPerPage));
                        spriteBatch.Draw(_levelTexture, _levels[i], Color.White);
                        spriteBatch.DrawString(
                            FontManager.GameFont,
                            (i + ((_pageNumber) * _numberOfLevelsPerPage) + 1).ToString(),
                            _levelPositions[i + ((_pageNumber) * _numberOfLevelsPerPage)],
                            Color.Black);
                    }
                    else
                    {
                        spriteBatch.Draw(_lockedTexture, _levels[i], Color.White);
                    }
                }
                else
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Takes an absolute level index and subtracts the page offset to find the slot's star
        /// position. The stars are 20 pixels square and 25 apart, so three of them span 70 pixels
        /// of the 75-pixel square.
        /// </summary>
        private void drawStarRating(SpriteBatch spriteBatch, int position)
        {
            for (int i = 0; i < _numberOfStars[position]; i++)
            {
                spriteBatch.Draw(TextureManager.Star,
                new Rectangle(
                    (int)_bestPositions[position - (_pageNumber * _numberOfLevelsPerPage)].X + 25 * i,
                    (int)_bestPositions[position - (_pageNumber * _numberOfLevelsPerPage)].Y,
                    20, 20),
                    Color.White);
            }
        }

        /// <summary>
        /// Arrows appear only where checkControlTouch would allow a move: left when not on the
        /// first page, right when not on the last.
        /// </summary>
        private void drawControls(SpriteBatch spriteBatch)
        {
            if (_pageNumber != 0)
            {
                spriteBatch.Draw(TextureManager.GameControls[3], PositionManager.PageLeft, Color.White);
            }
            if (_pageNumber < _numberOfPages - 1)
            {
                spriteBatch.Draw(TextureManager.GameControls[1], PositionManager.PageRight, Color.White);
            }
        }
    }
}
