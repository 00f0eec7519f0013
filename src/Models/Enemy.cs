using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace Doodle.Escape.UI.Models
{
    //The Enemy object, that controls the enemies on the screen for each level. The movement logic is mainly all here 
    public class Enemy
    {
        /// <summary>
        /// Draw adds elapsed time here, and Update sets it back to zero. The caller compares it
        /// with EnemyMovementSpeed to decide when to step.
        /// </summary>
        public TimeSpan TimeSinceStep;
        private int _movementNumber;
        private bool _movingForwards;
        private int _enemyNumber;
        private List<Vector2> _movements = new List<Vector2>();
        /// <summary>
        /// Cells that did not touch either end of the path when added. They wait here until
        /// SortMovementBin can place them.
        /// </summary>
        private List<Vector2> _movementBin = new List<Vector2>();
        private Texture2D _enemyTexture;
        private bool _firstUpdate;
        private bool _circularMovement;
        //The amount of time the enemy stays in the same square
        public static readonly double EnemyMovementSpeed = 1;

        //Sets up the enemy object
        public Enemy(int enemyNumber)
        {
            _movementNumber = 0;
            _movingForwards = true;
            _firstUpdate = true;
            _circularMovement = false;
            _enemyNumber = enemyNumber;
            _enemyTexture = TextureManager.Enemy0;
        }

        public Point PointPosition
        {
            get { return new Point((int)VectorPosition.X, (int)VectorPosition.Y); }
        }

        public Vector2 VectorPosition
        {
            get { return new Vector2(_movements[_movementNumber].X * Tile.Width + PositionManager.GameGridStart.X, _movements[_movementNumber].Y * Tile.Height + PositionManager.GameGridStart.Y); }
        }

        public Rectangle BoundingRectangle
        {
            get { return new Rectangle((int)VectorPosition.X, (int)VectorPosition.Y, Tile.Width, Tile.Height); }
        }

        public List<Vector2> MovementBin
        {
            get { return _movementBin; }
        }

        public int EnemyNumber
        {
            get { return _enemyNumber; }
        }

        /// <summary>
        /// Adds the movement to _movements if it fits properly, adds it to bin if it doesn't.
        /// </summary>
        public void AddMovement(Vector2 movement)
        {
            // A cell is kept only if it is one orthogonal step from the last cell, which appends
            // it, or from the first cell, which prepends it. Diagonal cells, repeats of an end
            // cell and unrelated cells go to the bin.
            if (_movements.Count != 0)
            {
                Vector2 top = _movements[_movements.Count - 1];
                Vector2 bottom = _movements[0];
                if (top.X - movement.X == 1 || top.X - movement.X == -1)
                {
                    if (top.Y - movement.Y == 0)
                    {
                        _movements.Add(movement);
                        return;
                    }
                }
                if (top.Y - movement.Y == 1 || top.Y - movement.Y == -1)
                {
                    if (top.X - movement.X == 0)
                    {
                        _movements.Add(movement);
                        return;
                    }
                }
                if (bottom.X - movement.X == 1 || bottom.X - movement.X == -1)
                {
                    if (bottom.Y - movement.Y == 0)
                    {
                        _movements.Insert(0, movement);
                        return;
                    }
                }
                if (bottom.Y - movement.Y == 1 || bottom.Y - movement.Y == -1)
                {
                    if (bottom.X - movement.X == 0)
                    {
                        _movements.Insert(0, movement);
                        return;
                    }
                }
                _movementBin.Add(movement);
            }
            else
            {
                _movements.Add(movement);
            }
        }

        /// <summary>
        /// Called when the actual level is loaded, attempts to sort the bin into _movements
        /// </summary>
        public void SortMovementBin()
        {
            // Needs at least one movement, or the index throws. The ends are read once, so each
            // pass places at most one binned cell.
            Vector2 top = _movements[_movements.Count - 1];
            Vector2 bottom = _movements[0];
            Vector2 foundItem = PositionManager.ResetPosition;
            foreach (Vector2 movement in _movementBin)
            {
                // Once one cell has been placed, the rest of this pass is skipped because the ends
                // it compared against are now out of date.
                if (foundItem == PositionManager.ResetPosition)
                {
                    if (top.X - movement.X == 1 || top.X - movement.X == -1)
                    {
                        if (top.Y - movement.Y == 0)
                        {
                            _movements.Add(movement);
                            foundItem = movement;
                            continue;
                        }
                    }
                    if (top.Y - movement.Y == 1 || top.Y - movement.Y == -1)
                    {
                        if (top.X - movement.X == 0)
                        {
                            _movements.Add(movement);
                            foundItem = movement;
                            continue;
                        }
                    }
                    if (bottom.X - movement.X == 1 || bottom.X - movement.X == -1)
                    {
                        if (bottom.Y - movement.Y == 0)
                        {
                            _movements.Insert(0, movement);
                            foundItem = movement;
                            continue;
                        }
                    }
                    if (bottom.Y - movement.Y == 1 || bottom.Y - movement.Y == -1)
                    {
                        if (bottom.X - movement.X == 0)
                        {
                            _movements.Insert(0, movement);
                            foundItem = movement;
                        }
                    }
                }
            }
            // Recursion continues while passes keep placing cells. It stops on the first pass that
            // places none, so cells that never connect stay in the bin.
            if (foundItem != PositionManager.ResetPosition)
            {
                _movementBin.Remove(foundItem);
                SortMovementBin();
            }
        }

        /// <summary>
        /// called on the first update to check whether the movement pattern is circular or not. Calculates and sets the flag accordingly.
        /// </summary>
        private void checkForCircular()
        {
            // The path is a loop when the first and last cells are orthogonal neighbours. A
            // two-cell path always counts as a loop.
            if (_movements[0].X - _movements[_movements.Count - 1].X == 1 || _movements[0].X - _movements[_movements.Count - 1].X == -1)
            {
                if (_movements[0].Y - _movements[_movements.Count - 1].Y == 0)
                {
                    _circularMovement = true;
                    _firstUpdate = false;
                    return;
                }
            }
            if (_movements[0].Y - _movements[_movements.Count - 1].Y == 1 || _movements[0].Y - _movements[_movements.Count - 1].Y == -1)
            {
                if (_movements[0].X - _movements[_movements.Count - 1].X == 0)
                {
                    _circularMovement = true;
                }
            }
            _firstUpdate = false;
        }

        /// <summary>
        /// The core of the enemies movements. Called on the Timespan of the movement, it calculates the correct position of the enemy
        /// and sets the value of _timespan to Zero.
        /// </summary>
        public void Update()
        {
            if (_firstUpdate)
            {
                checkForCircular();
            }
            // A single-cell path never moves.
            if (_movements.Count != 1)
            {
                if (_circularMovement)
                {
                    if (_movingForwards)
                    {
                        _movementNumber = (_movementNumber + 1 >= _movements.Count) ? 0 : _movementNumber + 1;
                    }
                    else
                    {
                        _movementNumber = (_movementNumber - 1 < 0) ? _movements.Count - 1 : _movementNumber - 1;
                    }
                }
                else
                {
                    // Non-looping paths ping-pong: three cells visit 0,1,2,1,0,1 and so on.
                    bool wasMovingForwards = _movingForwards;
                    if (_movingForwards)
                    {
                        if (_movementNumber + 1 == _movements.Count)
                        {
                            _movingForwards = false;
                        }
                        else
                        {
                            _movementNumber++;
                        }
                    }
                    else
                    {
                        if (_movementNumber - 1 == -1)
                        {
                            _movingForwards = true;
                        }
                        else
                        {
                            _movementNumber--;
                        }
                    }
                    // At an end the direction flips without moving. Calling Update again takes the
                    // step in the same tick, so the enemy does not pause for an extra interval.
                    if (wasMovingForwards != _movingForwards) { Update(); }
                }
                TimeSinceStep = TimeSpan.Zero;
            }
        }
      
        /// <summary>
        /// Used to flip the enemy around when the enemy position equals the current block
        /// </summary>
        public void CurrentBoxCollision()
        {
            //These if statements are not completely obvious. But they are basically used to just flick the enemy back to the previous position it was in
            //Depending on which direction it is coming from.
            if (_circularMovement && _movingForwards)
            {
                // Steps back one cell, wrapping around the loop, and then the direction is
                // reversed below.
                _movementNumber = (_movementNumber == 0) ? _movements.Count - 1 : _movementNumber - 1;
            }
            else if (_circularMovement && !_movingForwards)
            {
                _movementNumber = (_movementNumber + 1 == _movements.Count) ? 0 : _movementNumber + 1;
            }
            else
            {
                // With two cells only the direction flips, and the index stays where it is.
                if (_movements.Count != 2)
                {
                    _movementNumber = (_movingForwards) ? _movementNumber - 1 : _movementNumber + 1;
                }
            }
            //Flips it to face in the opposite direction
            _movingForwards = !_movingForwards;
            // Sets the timer to a full movement interval rather than zero.
            TimeSinceStep = new TimeSpan(0, 0, (int)EnemyMovementSpeed);
        }

        /// <summary>
        /// Reset the enemy items to the start position for each level
        /// </summary>
        public void Reset()
        {
            // Only the index is reset. The direction of travel carries over into the next attempt.
            _movementNumber = 0;
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(_enemyTexture, new Rectangle((int)VectorPosition.X, (int)VectorPosition.Y, Tile.Width, Tile.Height), Color.White);
            TimeSinceStep += gameTime.ElapsedGameTime;
        }
    }
}
