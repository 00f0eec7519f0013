using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace Doodle.Escape.UI.Models
{
    //A Box object that has the boxes logic inside it.
    //The boxes are just moved around in a grid, and cannot move into another box.
    public class Box
    {
        /// <summary>
        /// Position is in pixels. Movements are in cells and are scaled by 50.
        /// </summary>
        private Vector2 _position;
        private Texture2D _boxTexture;
        private Vector2 _previousPosition;
        private Vector2 _originalPosition;

        public bool IsInWater 
        { 
            get; set;
        }

        //The constructor, takes the intital position for each level.
        public Box(Vector2 position)
        {
            _originalPosition = position;
            _position = position;
            IsInWater = false;
            LoadContent();
        }

        public Rectangle BoundingRectangle
        {
            get { return new Rectangle((int)_position.X,(int)_position.Y,Tile.Width,Tile.Height); } 
        }

        public Point PointPosition
        {
            get { return new Point((int)_position.X, (int)_position.Y); }
        }

        public Vector2 VectorPosition
        {
            get { return _position; }
        }

        public void LoadContent()
        {
            _boxTexture = TextureManager.Box;
        }

        //The position is set to the new Position, no checking is done to check if its valid.
        public void BoxMove(Vector2 boxMovement)
        {
            // The previous position is saved even when a diagonal move is ignored, so BoxMoveBack
            // is then a no-op.
            _previousPosition = _position;
            if (boxMovement.X == 0)
            {
                _position += (boxMovement * Tile.Size);
            }
            else if (boxMovement.Y == 0)
            {
                _position += (boxMovement * Tile.Size);
            }
        }

        //Calls if not a valid position
        public void BoxMoveBack()
        {
            // Undoes one step only. A second call stays where it is.
            _position = _previousPosition;
            _previousPosition = _position;
        }

        //Resets box to inital position
        public void Reset()
        {
            _position = _originalPosition;
            _previousPosition = _originalPosition;
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            // A box in water is hidden but still keeps its position.
            if (!IsInWater)
                spriteBatch.Draw(_boxTexture, new Rectangle((int)_position.X, (int)_position.Y, Tile.Width, Tile.Height), Color.White);
        }
    }
}
