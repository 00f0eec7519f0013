using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Doodle.Escape.UI.Models
{
    //One on-screen arrow: tapping its rectangle moves the player by its movement.
    public class PlayerControl
    {
        private readonly Player _player;
        private readonly Rectangle _position;
        private readonly Texture2D _texture;

        public Vector2 Movement { get; private set; }

        public PlayerControl(Player player, Vector2 movement, Rectangle position, ref Texture2D texture)
        {
            _player = player;
            Movement = movement;
            _position = position;
            _texture = texture;
        }

        //True when the arrow was tapped and the player moved.
        public bool handleTouch()
        {
            return InputManager.IsButtonClicked(_position) && _player.PlayerMove(Movement);
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(_texture, _position, Color.White);
        }
    }
}
