using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Doodle.Escape.UI.Models
{
    // Represents a tile in the game.
    struct Tile
    {
        // tile dimentions. keeping them public to make it easier for 
        // calling classes to interact with Tile struct
        public const int Width = 50;
        public const int Height = 50;
      
        /// <summary>
        /// Float copy of Width and Height for vector maths; keep all three in step when changing
        /// the tile size.
        /// </summary>
        public static readonly Vector2 Size = new Vector2(50f, 50f);

        //details for each tile e.g texture.
        public Texture2D Texture;
        public Vector2 Position;
        public TileCollision Collision;
        public float Rotation;


        /// <summary>
        /// Fields are assigned straight from the arguments with no checks, so a null texture is
        /// stored as given.
        /// </summary>
        public Tile(Texture2D texture, TileCollision collision, float rotation, Vector2 position)

        {


            Texture =  texture;
            Position = position;
            Collision = collision;
            Rotation = rotation;
        }
    }
}
