using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Doodle.Escape.UI.Models
{
    //The player, moved one 50 pixel cell at a time. Position is the top left of its cell in pixels.
    public class Player
    {
        private Vector2 _position;
        private Vector2 _previousPosition;
        private readonly Vector2 _startPosition;

        public Player(Vector2 startPosition)
        {
            _startPosition = startPosition;
            Reset();
        }

        public Vector2 Position
        {
            get { return _position; }
        }

        public Rectangle BoundingRectangle
        {
            get { return new Rectangle((int)_position.X, (int)_position.Y, Tile.Width, Tile.Height); }
        }

        //Moves by the movement in cells, remembering where it was; true when it moved.
        public bool PlayerMove(Vector2 movement)
        {
            _previousPosition = _position;
            _position += movement * Tile.Size;
            return _position != _previousPosition;
        }

        //Undoes the last move.
        public void PlayerMoveBack()
        {
            _position = _previousPosition;
        }

        public void Reset()
        {
            _position = _startPosition;
            _previousPosition = _startPosition;
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(TextureManager.Player, BoundingRectangle, Color.White);
        }
    }
}
