/*
 * Builds a playable grid level from rows of tile characters and runs its moves, enemies, boxes,
 * water, exit and drawing. The rows come either from a level file or from a 16 by 8 creator grid.
 * CreateTiles turns each character into a Tile through LoadTile, and some characters also create
 * the player, the exit point, boxes or enemy path cells. A second pass then adds the water-edge
 * overlays. Each frame, Update reads the reset button and the move input and calls
 * CheckForCollisions, which counts the move and takes it back when a wall or a blocked box stops
 * it. Update then checks enemy contact, steps the enemies and refreshes the HUD text, and Draw
 * paints everything and advances the timer that limits gesture moves.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace Doodle.Escape.UI.Models
{
    /// <summary>
    /// Within this class the public flags ReachedExit, IsDead and RefreshLevelSelected only ever
    /// change from false to true, and the owner of the level reads them.
    /// </summary>
    public class Level
    {
        #region Variables

        // Physical structure of the level.
        private Tile[,] _tiles;

        /// <summary>
        /// Extra overlay tiles, one for each water-cell side that borders a non-water cell or the
        /// grid boundary, drawn on top of the grid tiles.
        /// </summary>
        private readonly List<Tile> _waterEdges = new List<Tile>();
        /// <summary>
        /// One enemy per enemy letter, each holding its path cells in tile coordinates rather than
        /// pixels; creator levels may add more enemies with number 0.
        /// </summary>
        private readonly List<Enemy> _enemies = new List<Enemy>();
        /// <summary>
        /// Boxes live only in this list: the grid tile under a box character is plain passable
        /// ground.
        /// </summary>
        private readonly List<Box> _boxes = new List<Box>();

        private int _levelIndex;
        /// <summary>
        /// Incremented by CheckForCollisions for every accepted step and decremented again when a
        /// wall or box blocks the step, so blocked attempts are not counted.
        /// </summary>
        public int NumberOfMoves { get; private set; }
        /// <summary>
        /// Holds "N/A" when no best is stored; ExitTileCollision parses it back, and the failed
        /// parse of "N/A" yields 0.
        /// </summary>
        private string _bestNumberOfMoves;
        private Player _player;

        private Vector2 _start;
        /// <summary>
        /// Starts at the ResetPosition sentinel; a different value means an exit was loaded, which
        /// is how duplicate and missing exits are detected.
        /// </summary>
        private Vector2 _exit = PositionManager.ResetPosition;
        /// <summary>
        /// Pixel offset added to every tile position, and subtracted again when pixels are
        /// converted back to tile indices.
        /// </summary>
        private Vector2 _gridStart = PositionManager.GameGridStart;

        public bool ReachedExit { get; private set; }

        // Control variables

        private readonly PlayerControl[] _controls = new PlayerControl[4];
        /// <summary>
        /// Screen rectangles indexed by control slot, while the movement and texture arrays are
        /// indexed by the Settings.Controls entry for that slot.
        /// </summary>
        private readonly Rectangle[] _controlsPositions = PositionManager.ControlPositions;
        private readonly Vector2[] _controlMovements = PositionManager.ControlMovements;
        
        private readonly Rectangle _resetButton = PositionManager.ResetLevelPosition;
        
        public bool RefreshLevelSelected { get; private set; }
        public bool IsDead { get; private set; }

        /// <summary>
        /// True for creator levels, which never save a best score and do not draw the reset button.
        /// </summary>
        private bool _isCreatorLevel;
        private String _levelString;
        private readonly Vector2 _levelStringPosition = new Vector2(5, 5);
        private String _moves;
        private Vector2 _movesSize;
        private String _bestMoves;
        private Vector2 _bestMovesSize;

        /// <summary>
        /// Gesture throttle: Draw adds elapsed time here and a gesture move resets it, so gestures
        /// are accepted at most once per _timeToMove (100 ms).
        /// </summary>
        private TimeSpan _timeSinceLastMove = new TimeSpan(0,0,0);
        private readonly TimeSpan _timeToMove = new TimeSpan(0,0,0,0,100);

        private readonly Texture2D[] _controlTextures = TextureManager.GameControls;

        #endregion

        /// <summary>
        /// Constructs a new level.
        /// </summary>
        /// <param name="fileStream">
        /// A stream containing the tile data.
        /// </param>
        public Level(Stream fileStream, int levelIndex)
        {
            _levelIndex = levelIndex;
            NumberOfMoves = 0;
            RefreshLevelSelected = false;
            // A stored best of 0 means the level has not been finished yet, so the HUD shows "N/A"
            // instead of a number.
            _bestNumberOfMoves = IsolatedStorage.BestMovesNumber(levelIndex) == 0 ? "N/A" : IsolatedStorage.BestMovesNumber(levelIndex).ToString();
            // The index is zero-based and the label one-based: index 0 shows "Level 1".
            _levelString = "Level " + (levelIndex+1);
            _isCreatorLevel = false;
            // Order matters: LoadTiles creates _player, which CreateControls passes to every
            // control. Enemies are sorted only after all their cells are collected, and UpdateHud
            // fills the HUD strings so Draw has them before the first Update.
            LoadTiles(fileStream);
            CreateControls();
            EnemyLoadingSorter();
            UpdateHud();
        }

        /// <summary>
        /// Builds a level from the in-game creator grid; _levelIndex stays 0, but nothing is saved
        /// for it because _isCreatorLevel is true.
        /// </summary>
        public Level(LevelCreator.CreatorTile[,] tiles)
        {
            NumberOfMoves = 0;
            RefreshLevelSelected = false;
            _bestNumberOfMoves = "N/A";
            _levelString = "My Level";
            _isCreatorLevel = true;
            LoadTiles(tiles);
            CreateControls();
            // Creator levels go through LevelCreatorEnemy instead of EnemyLoadingSorter: the
            // creator has one enemy kind, so cells that do not join its path become more enemies.
            LevelCreatorEnemy();
            UpdateHud();
        }

        /// <summary>
        /// Sorts each file enemy's collected path cells once, after the whole grid has been read.
        /// </summary>
        private void EnemyLoadingSorter()
        {
            foreach (var enemy in _enemies)
            {
                if (enemy.MovementBin.Count > 0)
                {
                    enemy.SortMovementBin();
                }
            }
        }

        /// <summary>
        /// Sorts the last enemy's path and, while cells that did not join it are left in its bin,
        /// appends a new enemy number 0 made of those cells, then recurses on it. Each new enemy
        /// takes at least one of them, so the bins shrink and the recursion ends.
        /// </summary>
        private void LevelCreatorEnemy()
        {
            // With no enemy cells in the creator grid the list is empty and nothing happens.
            if (_enemies.Count > 0)
            {
                // The next check reads the last enemy's bin after sorting, so the recursion ends
                // once every cell has joined a path.
                _enemies[_enemies.Count-1].SortMovementBin();
                //check that the last one isn't empty
                if (_enemies[_enemies.Count-1].MovementBin.Count>0)
                {
                    //adding it
                    _enemies.Add(new Enemy(0));
                    //give the new one the same movement as the second last one
                    foreach (var movement in _enemies[_enemies.Count-2].MovementBin)
                    {
                        // Copies the previous enemy's leftover cells into the new enemy, which the
                        // recursive call then sorts.
                        _enemies[_enemies.Count-1].AddMovement(movement);
                    }

                    //do the recursion!
                    LevelCreatorEnemy();
                }
            }
        }

        private void CreateControls()
        {
            // Each slot keeps its fixed screen rectangle; Settings.Controls picks which direction
            // and texture that slot uses. The texture array element is passed by ref, not copied
            // into a local first.
            _controls[0] = new PlayerControl(_player, _controlMovements[Settings.Controls[0]], _controlsPositions[0], ref _controlTextures[Settings.Controls[0]]);
            _controls[1] = new PlayerControl(_player, _controlMovements[Settings.Controls[1]], _controlsPositions[1], ref _controlTextures[Settings.Controls[1]]);
            _controls[2] = new PlayerControl(_player, _controlMovements[Settings.Controls[2]], _controlsPositions[2], ref _controlTextures[Settings.Controls[2]]);
            _controls[3] = new PlayerControl(_player, _controlMovements[Settings.Controls[3]], _controlsPositions[3], ref _controlTextures[Settings.Controls[3]]);
        }

        /// <summary>
        /// Loads a tile field from the level file
        /// </summary>
        private void LoadTiles(Stream fileStream)
        {
            int width;
            var lines = new List<string>();
            using (var reader = new StreamReader(fileStream))
            {
                var line = reader.ReadLine();
                // The width of the first line becomes the required width for every line.
                width = line.Length;
                while (line != null)
                {
                    lines.Add(line);
                    if (line.Length != width)
                    {
                        // lines.Count has already been incremented, so the message gives the
                        // one-based number of the bad line.
                        throw new Exception(string.Format("The Length of line {0} is different from all preceeding lines.", lines.Count));
                    }
                    line = reader.ReadLine();
                }
            }
            // Passes the width separately because CreateTiles sizes the grid from it and from the
            // line count.
            CreateTiles(lines, width);
        }
        /// <summary>
        /// Loads a tile field from the level creator array
        /// </summary>
        private void LoadTiles(LevelCreator.CreatorTile[,] tiles)
        {
            // Creator grids are always 16 columns by 8 rows.
            const int width = 16;
            const int height = 8;
            var lines = new List<string>();
            for (var y = 0; y < height; y++)
            {
                var line = "";
                for (var x = 0; x < width; x++)
                {
                    // Rows are built with y outer and x inner, so each string is one grid row read
                    // left to right.
                    line = line + tiles[x,y].TextureString;
                }
                lines.Add(line);
            } 
            CreateTiles(lines, width);
        }

        /// <summary>
        /// Iterates over every tile in the structure file and loads its
        /// appearance and behavior. This method also validates that the
        /// file is well-formed with a player start point, exit, etc.
        /// </summary>
        private void CreateTiles(List<string> lines, int width)
        {

            // Allocate the tile grid.
            _tiles = new Tile[width, lines.Count];

            // Loop over every tile position,
            for (var y = 0; y < Height; y++)
            {
                // Width and Height read back the dimensions of the grid just allocated: width
                // columns by lines.Count rows.
                for (var x = 0; x < Width; x++)
                {
                    // to load each tile.
                    var tileType = lines[y][x];
                    // LoadTile may also create the player, the exit, boxes or enemy cells as side
                    // effects while returning the tile.
                    _tiles[x, y] = LoadTile(tileType, x, y);
                }
            }

            // Verify that the level has a beginning and an end.
            if (_player == null)
                throw new NotSupportedException("A level must have a starting point.");
            // Start and exit are checked only after the whole grid is read, because either may
            // appear on any row.
            if (_exit == PositionManager.ResetPosition)
                throw new NotSupportedException("A level must have an exit.");

            // Water edges need a second pass: during the first pass the tiles to the right and
            // below are not loaded yet, so their collision type could not be read.
            for (var y = 0; y < Height; y++)
            {
                for (var x = 0; x < Width; x++)
                {
                    if (_tiles[x, y].Collision == TileCollision.Water)
                    {
                        LoadCorrectWaterTileTextures(x,y);
                    }
                }
            }
        }

        /// <summary>
        /// For each side of a water cell, adds an edge overlay when the neighbour is not water or
        /// the cell lies on the grid boundary. The rotation is 0 for left, 90 for top, 180 for
        /// right and 270 degrees for bottom. A lone water cell in open ground gets four overlays,
        /// and one with water to its right gets three.
        /// </summary>
        private void LoadCorrectWaterTileTextures(int x, int y)
        {
            //left
            if (x != 0)
            {
                if (_tiles[x - 1, y].Collision != TileCollision.Water)
                {
                    _waterEdges.Add(new Tile(TextureManager.WaterEdge, TileCollision.Passable, 0, new Vector2(x, y)*Tile.Size+_gridStart));
                }
            }
            else
            {
                _waterEdges.Add(new Tile(TextureManager.WaterEdge, TileCollision.Passable, 0, new Vector2(x, y) * Tile.Size + _gridStart));
            }

            //top
            if (y != 0)
            {
                if (_tiles[x, y - 1].Collision != TileCollision.Water)
                {
                    _waterEdges.Add(new Tile(TextureManager.WaterEdge, TileCollision.Passable, MathHelper.ToRadians(90), new Vector2(x, y) * Tile.Size + _gridStart));
                }
            }
            else
            {
                _waterEdges.Add(new Tile(TextureManager.WaterEdge, TileCollision.Passable, MathHelper.ToRadians(90), new Vector2(x, y) * Tile.Size + _gridStart));
            }

            //right
            if (x + 1 < Width)
            {
                if (_tiles[x + 1, y].Collision != TileCollision.Water)
                {
                    _waterEdges.Add(new Tile(TextureManager.WaterEdge, TileCollision.Passable, MathHelper.ToRadians(180), new Vector2(x, y) * Tile.Size + _gridStart));
                }
            }
            else
            {
                _waterEdges.Add(new Tile(TextureManager.WaterEdge, TileCollision.Passable, MathHelper.ToRadians(180), new Vector2(x, y) * Tile.Size + _gridStart));
            }

            //bottom
            if (y + 1 < Height)
            {
                if (_tiles[x, y + 1].Collision != TileCollision.Water)
                {
                    _waterEdges.Add(new Tile(TextureManager.WaterEdge, TileCollision.Passable, MathHelper.ToRadians(270), new Vector2(x, y) * Tile.Size + _gridStart));
                }
            }
            else
            {
                _waterEdges.Add(new Tile(TextureManager.WaterEdge, TileCollision.Passable, MathHelper.ToRadians(270), new Vector2(x, y) * Tile.Size + _gridStart));
            }
        }

        /// <summary>
        /// Loads an individual tile's appearance and behavior.
        /// </summary>
        /// <param name="tileType">
        /// The character loaded from the structure file which
        /// indicates what should be loaded.
        /// '.' - blank space
        /// '#' - Edge tile
        /// 'X' - Exit
        /// 'B' - Box tile
        /// 'C' - Enemy1 tile
        /// 'D' - Enemy2 tile
        /// 'E' - Enemy3 tile
        /// 'F' - Enemy4 tile
        /// 'G' - Enemy5 tile
        /// 'H' - Enemy6 tile
        /// 'I' - Enemy7 tile
        /// 'W' - Water tile
        /// '1' - Doodle start point
        /// </param>
        /// <param name="x">
        /// The X location of this tile in tile space.
        /// </param>
        /// <param name="y">
        /// The Y location of this tile in tile space.
        /// </param>
        /// <returns>The loaded tile.</returns>
        private Tile LoadTile(char tileType, int x, int y)
        {

            switch (tileType)
            {
                // Blank space
                case '.':
                    // A null texture marks plain ground, which DrawTiles skips.
                    return new Tile(null, TileCollision.Passable, 0, new Vector2(x,y)*Tile.Size+_gridStart);

                    // Edge tile
                case '#':
                    return LoadEdgeTile(x, y);

                    // Exit
                case 'X':
                    return LoadExitTile(x, y);
            
                    // Box tile
                case 'B':
                    return LoadBoxTile(x, y);
            
                    // Enemy1 tile
                case 'C':
                    return LoadEnemyTile(x, y, 0);
            
                    // Enemy2 tile
                case 'D':
                    return LoadEnemyTile(x, y, 1);
            
                    // Enemy3 tile
                case 'E':
                    return LoadEnemyTile(x, y, 2);
            
                    // Enemy4 tile
                case 'F':
                    return LoadEnemyTile(x, y, 3);
            
                    // Enemy5 tile
                case 'G':
                    return LoadEnemyTile(x, y, 4);
            
                    // Enemy6 tile
                case 'H':
                    return LoadEnemyTile(x, y, 5);
            
                    // Enemy7 tile
                case 'I':
                    return LoadEnemyTile(x, y, 6);
            
                    // Water tile
                case 'W':
                    return LoadWaterTile(x, y);
            
                    // Doodle start point
                case '1':
                    return LoadStartTile(x, y);
                // Unknown tile type character
                default:
                    // Any character outside the table stops loading and reports the character and
                    // its tile position.
                    throw new NotSupportedException(string.Format("Unsupported tile type character '{0}' at position {1}, {2}.", tileType, x, y));
            }
        }

        private Tile LoadEdgeTile(int x, int y)
        {
            return new Tile(TextureManager.Edge, TileCollision.Impassable, 0, new Vector2(x, y) * Tile.Size + _gridStart);
        }

        private Tile LoadWaterTile(int x, int y)
        {
            return new Tile(TextureManager.Water, TileCollision.Water, 0, new Vector2(x, y) * Tile.Size + _gridStart);
        }

        private Tile LoadStartTile(int x, int y)
        {
            // A second '1' in the grid throws, so each level has exactly one player.
            if (_player != null)
                throw new NotSupportedException("A level may only have one starting point.");
            // The top left pixel of the cell: x = 2 gives 100 + _gridStart.X.
            _start = new Vector2(x*Tile.Width+_gridStart.X,y*Tile.Height+_gridStart.Y);
            _player = new Player(_start);
            return new Tile(null, TileCollision.Passable, 0, new Vector2(x, y) * Tile.Size + _gridStart);
        }

        private Tile LoadExitTile(int x, int y)
        {
            if (_exit != PositionManager.ResetPosition)
                throw new NotSupportedException("A level may only have one exit.");

            // Stores the exit's top-left pixel; ExitTileCollision tests whether the player's
            // bounding rectangle contains that point.
            _exit = new Vector2(x * Tile.Width + _gridStart.X, y * Tile.Height + _gridStart.Y);
            return new Tile(TextureManager.Exit, TileCollision.Passable, 0, new Vector2(x, y) * Tile.Size + _gridStart);
        }

        private Tile LoadEnemyTile(int x, int y, int enemyNumber)
        {
            //loops through the enemies creater
            if (_enemies.Count > 0)
            {
                // The first enemy with a matching number receives the cell, so path cells
                // accumulate in reading order, row by row.
                foreach (var enemy in _enemies)
                {
                    //if they have the same enemy number then we keep the movement bin the same but create the new point
                    if (enemy.EnemyNumber == enemyNumber)
                    {
                        enemy.AddMovement(new Vector2(x, y));
                        //we have found the enemy with the same number we have added and added the movement and out of here
                        return new Tile(null, TileCollision.Passable, 0, new Vector2(x, y) * Tile.Size + _gridStart);
                    }
                }
            }

            //the  enemy didnt exit we need to add a new one
            _enemies.Add(new Enemy(enemyNumber));
            // A new enemy is created on the first cell of its letter and given that cell as its
            // first movement.
            _enemies[_enemies.Count-1].AddMovement(new Vector2(x,y));

            return new Tile(null, TileCollision.Passable, 0, new Vector2(x, y) * Tile.Size + _gridStart);
        }

        private Tile LoadBoxTile(int x, int y)
        {
            // The box position is the cell's top-left pixel, computed the same way as the start
            // and exit positions.
            var newPosition = new Vector2(x * Tile.Width + _gridStart.X, y * Tile.Height + _gridStart.Y);
            _boxes.Add(new Box(newPosition));
            return new Tile(null, TileCollision.Passable, 0, new Vector2(x, y) * Tile.Size + _gridStart);
        }

        #region Update

        /// <summary>
        /// Runs one frame of play: the reset button, then movement, then enemy contact and enemy
        /// steps, and finally the HUD text.
        /// </summary>
        public void Update()
        {
            #region Check if Reset Button Pressed
            if (InputManager.IsButtonClicked(_resetButton))
            {
                // Only raises the flag; the owner of the level decides what to do with it.
                RefreshLevelSelected = true;
            }
            #endregion Check if Reset Button Pressed

            #region Control Movement

            // Gesture moves wait for the 100 ms throttle, and the else-if chain accepts at most
            // one direction per frame.
            if (Settings.IsGesturesOn && _timeSinceLastMove >= _timeToMove)
            {
                if (InputManager.IsActionTriggered(InputManager.Action.MoveCharacterLeft))
                {
                    _timeSinceLastMove = new TimeSpan(0,0,0);
                    // PlayerMove has already moved the player when it returns true;
                    // CheckForCollisions then decides whether the step stands or is undone.
                    if (_player.PlayerMove(new Vector2(-1, 0)))
                    {
                        CheckForCollisions(new Vector2(-1, 0));
                    }
                }
                else if (InputManager.IsActionTriggered(InputManager.Action.MoveCharacterRight))
                {
                    _timeSinceLastMove = new TimeSpan(0, 0, 0);
                    if (_player.PlayerMove(new Vector2(1, 0)))
                    {
                        CheckForCollisions(new Vector2(1, 0));
                    }
                }
                else if (InputManager.IsActionTriggered(InputManager.Action.MoveCharacterUp))
                {
                    _timeSinceLastMove = new TimeSpan(0, 0, 0);
                    if (_player.PlayerMove(new Vector2(0, -1)))
                    {
                        CheckForCollisions(new Vector2(0, -1));
                    }
                }
                else if (InputManager.IsActionTriggered(InputManager.Action.MoveCharacterDown))
                {
                    _timeSinceLastMove = new TimeSpan(0, 0, 0);
                    if (_player.PlayerMove(new Vector2(0, 1)))
                    {
                        CheckForCollisions(new Vector2(0, 1));
                    }
                }
            }
            else if (!Settings.IsGesturesOn)
            {
                // On-screen controls are not throttled here; each control's handleTouch decides
                // whether it fired, and a fired control's Movement is passed on.
                foreach (var control in _controls)
                {
                    if (control.handleTouch())
                    {
                        CheckForCollisions(control.Movement);
                    }
                }
            }
            #endregion Control Movement

            #region Enemy Collision
            // Contact is tested before enemies step, so on the frame the player touches an enemy,
            // IsDead is set and no enemy advances.
            if (EnemyCollision())
            {
                IsDead = true;
            }
            else
            {
                UpdateEnemies();
            }
            #endregion Enemy Collision

            // Rebuilt every frame because NumberOfMoves may have changed.
            UpdateHud();
        }

        private void UpdateHud()
        {
            _moves = "Moves: " + NumberOfMoves;
            _movesSize = FontManager.GameFont.MeasureString(_moves);
            _bestMoves = "Best: " + _bestNumberOfMoves;
            _bestMovesSize = FontManager.GameFont.MeasureString(_bestMoves);
        }

        private void UpdateEnemies()
        {
            foreach (var enemy in _enemies)
            {
                // An enemy steps only once its TimeSinceStep exceeds Enemy.EnemyMovementSpeed,
                // read in seconds.
                if (enemy.TimeSinceStep.TotalSeconds > Enemy.EnemyMovementSpeed)
                {
                    enemy.Update();
                    foreach (var box in _boxes)
                    {
                        // After stepping, an enemy whose rectangle contains a box's point reacts
                        // through CurrentBoxCollision.
                        if (enemy.BoundingRectangle.Contains(box.PointPosition))
                        { 
                            enemy.CurrentBoxCollision();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called after the player has already moved. Tiles are checked first, then boxes, and the
        /// exit only when neither blocked the step. For example, a step into a wall changes
        /// NumberOfMoves from 5 to 6 and back to 5.
        /// </summary>
        private void CheckForCollisions(Vector2 movement)
        {
            NumberOfMoves += 1;

            if (PlayerCollision())
            {
                NumberOfMoves -= 1;
                return;
            }

            if (BoxCollision(movement))
            {
                NumberOfMoves -= 1;
                return;
            }

            ExitTileCollision();
        }

        /// <summary>
        /// Checks for collison with edge and water tiles
        /// </summary>
        private bool PlayerCollision()
        {
            // Positions off the grid count as Impassable, so the grid boundary acts like a wall.
            if (CheckTileCollision(_player.Position) == TileCollision.Impassable)
            {
                _player.PlayerMoveBack();
                return true;
            }
            // Stepping into water does not undo the move: IsDead is set and false is returned, so
            // the move counts and box and exit checks still run.
            if (CheckTileCollision(_player.Position) == TileCollision.Water)
            {
                IsDead = true;
            }
            return false;
        }

        /// <summary>
        /// Checks for collison with enemy
        /// </summary>
        private bool EnemyCollision()
        {
            foreach (var enemy in _enemies)
            {
                if (enemy != null)
                {
                    // Contact means the enemy's point lies inside the player's rectangle, not a
                    // full rectangle overlap.
                    if (_player.BoundingRectangle.Contains(enemy.PointPosition))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private bool BoxCollision(Vector2 movement)
        {
            foreach (var box in _boxes)
            {
                // Sunken boxes are skipped, so the player can walk over a box that has filled a
                // water cell.
                if (_player.BoundingRectangle.Contains(box.PointPosition) && !box.IsInWater)
                {
                    //try to move the object
                    box.BoxMove(movement);

                    //move it if it is on water
                    CheckBoxWaterCollision(box);

                    // The water check runs before the wall check: a box pushed into water turns
                    // that tile passable, so it is never treated as blocked by the water.
                    if (CheckTileCollision(box.VectorPosition) == TileCollision.Impassable)
                    {
                        box.BoxMoveBack();
                        _player.PlayerMoveBack();
                        return true;
                    }

                    //collison to other box, if so stop everything
                    if (CheckBoxBoxCollision(box))
                    {
                        // Any block moves both the box and the player back and reports true, so
                        // the step is not counted.
                        box.BoxMoveBack();
                        _player.PlayerMoveBack();
                        return true;
                    }

                    if (CheckBoxEnemyCollision(box))
                    {
                        box.BoxMoveBack();
                        _player.PlayerMoveBack();
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Sinks a box that has landed on water: the box is marked IsInWater and the tile becomes
        /// passable ground with the box-under-water texture.
        /// </summary>
        private void CheckBoxWaterCollision(Box box)
        {
            // Converts a pixel position to a tile index: X = _gridStart.X + 120 gives tile 2.
            var x = (int)((box.VectorPosition.X - _gridStart.X) / Tile.Width);
            // Truncating division maps every pixel inside a cell to that cell's index.
            var y = (int)((box.VectorPosition.Y - _gridStart.Y) / Tile.Height);

            //Make sure the box isnt off the level
            if (x < Width && y < Height && x >= 0 && y >= 0)
            {
                if (_tiles[x, y].Collision == TileCollision.Water)
                {
                    box.IsInWater = true;
                    _tiles[x, y].Collision = TileCollision.Passable;
                    _tiles[x, y].Texture = TextureManager.BoxUnderWater;
                }
            }
        }

        private bool CheckBoxBoxCollision(Box box)
        {
            foreach (var item in _boxes)
            {
                // A box never blocks itself, and sunken boxes never block another box.
                if (box != item)
                {
                    if (box.BoundingRectangle.Contains(item.PointPosition) && !item.IsInWater)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private bool CheckBoxEnemyCollision(Box box)
        {
            foreach (var enemy in _enemies)
            {
                if (enemy != null)
                {
                    if (box.BoundingRectangle.Contains(enemy.PointPosition))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Checks for collison with edge tiles
        /// </summary>
        private TileCollision CheckTileCollision(Vector2 position)
        {
            // Same pixel-to-tile conversion as in CheckBoxWaterCollision: X = _gridStart.X + 120
            // gives column 2.
            var x = (int)((position.X - _gridStart.X) / Tile.Width);
            var y = (int)((position.Y - _gridStart.Y) / Tile.Height);

            //Make sure the player isnt off the level
            if (x >= Width || y >= Height || x < 0 || y < 0) return TileCollision.Impassable;
            return _tiles[x, y].Collision;
        }

        private void ExitTileCollision()
        {
            //If the player collides with the exit tile complete the level
            if (_player.BoundingRectangle.Contains(new Point((int)_exit.X, (int)_exit.Y)))
            {
                ReachedExit = true;
                int lastResult;
                // A stored best such as "12" parses to 12, and "N/A" fails to parse, leaving 0.
                int.TryParse(_bestNumberOfMoves, out lastResult);

                //if its the first time they are entering this level
                if (lastResult == 0 && !_isCreatorLevel)
                {
                    //save the moves !
                    IsolatedStorage.Write(NumberOfMoves.ToString(), _levelIndex);
                }
                else if (lastResult > NumberOfMoves && !_isCreatorLevel)
                {
                    //save the moves !
                    IsolatedStorage.Write(NumberOfMoves.ToString(), _levelIndex);
                }
            }
        }

        /// <summary>
        /// Gives the pixel rectangle of cell (x, y) measured from the grid's own origin, without
        /// adding _gridStart.
        /// </summary>
        public Rectangle GetBounds(int x, int y)
        {
            return new Rectangle(x*Tile.Width , y*Tile.Height , Tile.Width, Tile.Height);
        }

        #endregion

        #region Draw

        /// <summary>
        /// Valid only after CreateTiles has allocated _tiles.
        /// </summary>
        private int Width
        {
            get { return _tiles.GetLength(0); }
        }

        private int Height
        {
            get { return _tiles.GetLength(1); }
        }

        private void OnExitReached()
        {
            ReachedExit = true;
        }

        /// <summary>
        /// Puts the player and the boxes back through their own Reset methods; enemies,
        /// NumberOfMoves and the flags are left as they are.
        /// </summary>
        public void StartNewLife()
        {
            _player.Reset();
            foreach (var box in _boxes)
            {
                box.Reset();
            }
        }

        /// <summary>
        /// Draw order is the layering order, from the background at the back to the player in
        /// front.
        /// </summary>
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(TextureManager.GameBackground, PositionManager.GameBackgroundRectangle, Color.White);
            #region Draw Tiles

            DrawTiles(spriteBatch);

            #endregion Draw Tiles

            #region Draw Boxes

            DrawBoxes(spriteBatch);

            #endregion Draw Boxes

            #region Draw Enemy

            DrawEnemies(gameTime, spriteBatch);

            #endregion Draw Enemies

            #region Draw Controls

            DrawControls(spriteBatch);

            #endregion Draw Controls

            DrawHud(spriteBatch);

            _player.Draw(gameTime, spriteBatch);
            // The gesture throttle advances here, so it depends on Draw being called each frame as
            // well as Update.
            _timeSinceLastMove += gameTime.ElapsedGameTime;
        }

        private void DrawTiles(SpriteBatch spriteBatch)
        {
            // For each tile position
            for (var y = 0; y < Height; ++y)
            {
                for (var x = 0; x < Width; ++x)
                {
                    var tileTexture = _tiles[x, y].Texture;
                    if (tileTexture != null)
                    {
                        // The origin is the texture's centre, so rotation turns the sprite about
                        // its middle; the 25-pixel offset on each axis moves the destination to
                        // match that centred origin.
                        spriteBatch.Draw(tileTexture, new Rectangle((int)(_tiles[x, y].Position.X) + 25, (int)(_tiles[x, y].Position.Y) + 25, Tile.Width, Tile.Height), null, Color.White, _tiles[x, y].Rotation, new Vector2(tileTexture.Width / 2, tileTexture.Height / 2), SpriteEffects.None, 0f);
                    }
                }
            }

            #region Draw Water Edges

            // Drawn after every grid tile so the edges lie on top of the water.
            foreach (var tile in _waterEdges)
            {
                var tileTexture = tile.Texture;
                if (tileTexture != null)
                {
                    spriteBatch.Draw(tileTexture, new Rectangle((int)(tile.Position.X) + 25, (int)(tile.Position.Y) + 25, Tile.Width, Tile.Height), null, Color.White, tile.Rotation, new Vector2(tileTexture.Width / 2, tileTexture.Height / 2), SpriteEffects.None, 0f);
                }
            }
            #endregion Draw Water Edges
        }

        private void DrawBoxes(SpriteBatch spriteBatch)
        {
            foreach (var box in _boxes)
            {
                box.Draw(spriteBatch);
            }
        }

        private void DrawEnemies(GameTime gameTime, SpriteBatch spriteBatch)
        {
            foreach (var enemy in _enemies)
            {
                if (enemy != null)
                {
                    enemy.Draw(gameTime, spriteBatch);
                }
            }
        }

        private void DrawControls(SpriteBatch spriteBatch)
        {
            // Matches Update: the on-screen controls are shown and read only when gestures are
            // off.
            if (!Settings.IsGesturesOn)
            {
                foreach (var control in _controls)
                {
                    control.Draw(spriteBatch);
                }
            }
        }

        private void DrawHud(SpriteBatch spriteBatch)
        {
            spriteBatch.DrawString(FontManager.GameFont, _levelString, _levelStringPosition, FontManager.GameColor);

            // The move count is centred on x = 400: a text 60 pixels wide starts at x = 370. The
            // best count is right-aligned 5 pixels before x = 800.
            spriteBatch.DrawString(FontManager.GameFont, _moves, new Vector2(400-_movesSize.X/2, 5), FontManager.GameColor);
            spriteBatch.DrawString(FontManager.GameFont, _bestMoves, new Vector2(800 - (_bestMovesSize.X +5), 5), FontManager.GameColor);
            // The reset button is drawn only for file levels.
            if (!_isCreatorLevel)
            {
                spriteBatch.Draw(TextureManager.ResetButton, _resetButton, Color.White);
            }
        }

        #endregion
    }
}
