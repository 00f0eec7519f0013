using System;
using System.Text;
using Microsoft.Phone.Tasks;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Doodle.Escape.UI.Models
{
    /// <summary>
    /// The level editor: a tap steps a cell to the next tile kind, and the buttons clear the grid,
    /// play it as a Level until pause or the exit returns to editing, and send it by mail.
    /// </summary>
    public class LevelCreator
    {
        /// <summary>
        /// One cell of the 16 by 8 grid. TextureValue is its kind: 0 blank, 1 edge, 2 start, 3 exit,
        /// 4 box, 5 water, 6 enemy.
        /// </summary>
        public class CreatorTile
        {
            // The level file character of each kind, indexed by TextureValue.
            public const string TextureStrings = ".#1XBWC";

            public int TextureValue { get; set; }
            public Rectangle TilePosition { get; set; }

            public string TextureString
            {
                get { return TextureStrings[TextureValue].ToString(); }
            }
        }

        private readonly Rectangle _clearButton = new Rectangle(290, 420, 60, 60);
        // Play and pause sit where Level has its reset button, so a tap there pauses a running level.
        private readonly Rectangle _playButton = PositionManager.ResetLevelPosition;
        private readonly Rectangle _sendButton = new Rectangle(450, 420, 60, 60);
        private readonly Texture2D[] _textures;

        private Level _level;
        // Why the last play was refused, drawn while editing.
        private string _message;

        public CreatorTile[,] Tiles { get; private set; }
        public bool SendPressed { get; private set; }

        public LevelCreator(CreatorTile[,] tiles)
        {
            Tiles = tiles;
            _textures = new[] { TextureManager.EdgeDotted, TextureManager.Edge, TextureManager.Player,
                TextureManager.Exit, TextureManager.Box, TextureManager.Water, TextureManager.Enemy0 };
        }

        public void Update()
        {
            if (_level != null)
            {
                _level.Update();
                if (_level.RefreshLevelSelected || _level.ReachedExit)
                    _level = null;
                else if (_level.IsDead)
                    _level = new Level(Tiles);
                return;
            }

            if (InputManager.IsButtonClicked(_sendButton))
                SendPressed = true;
            else if (InputManager.IsButtonClicked(_clearButton))
            {
                foreach (var tile in Tiles)
                    tile.TextureValue = 0;
            }
            else if (InputManager.IsButtonClicked(_playButton))
            {
                try
                {
                    _level = new Level(Tiles);
                    _message = null;
                }
                catch (NotSupportedException refusal)
                {
                    _message = refusal.Message;
                }
            }
            else
            {
                foreach (var tile in Tiles)
                {
                    if (InputManager.IsButtonClicked(tile.TilePosition))
                        tile.TextureValue = (tile.TextureValue + 1) % CreatorTile.TextureStrings.Length;
                }
            }
        }

        /// <summary>
        /// Mails the level in the level file format, one line of 16 characters for each row.
        /// </summary>
        public void Send()
        {
            SendPressed = false;
            var body = new StringBuilder();
            for (var y = 0; y < Tiles.GetLength(1); y++)
            {
                for (var x = 0; x < Tiles.GetLength(0); x++)
                    body.Append(Tiles[x, y].TextureString);
                body.AppendLine();
            }
            new EmailComposeTask { Subject = "Doodle Escape - Created Level", Body = body.ToString() }.Show();
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if (_level != null)
            {
                _level.Draw(gameTime, spriteBatch);
                spriteBatch.Draw(TextureManager.PauseButton, _playButton, Color.White);
                return;
            }

            spriteBatch.Draw(TextureManager.GameBackground, PositionManager.GameBackgroundRectangle, Color.White);
            foreach (var tile in Tiles)
                spriteBatch.Draw(_textures[tile.TextureValue], tile.TilePosition, Color.White);
            spriteBatch.Draw(TextureManager.ClearButton, _clearButton, Color.White);
            spriteBatch.Draw(TextureManager.PlayButton, _playButton, Color.White);
            spriteBatch.Draw(TextureManager.SendButton, _sendButton, Color.White);
            if (_message != null)
                spriteBatch.DrawString(FontManager.GameFont, _message, PositionManager.ScreenNamePosition, FontManager.GameColor);
        }
    }
}
