namespace Doodle.Escape.UI.Models
{
    /// <summary>
    /// Controls the collision sensitivity of a tile.
    /// </summary>
    internal enum TileCollision
    {
        /// <summary>
        /// A passable tile is one which does not hinder player motion at all.           
        /// </summary>
        Passable = 0,

        /// <summary>
        /// An impassable tile is one which does not allow the player to move through
        /// it at all. It is completely solid.
        /// </summary>
        Impassable = 1,

        /// <summary>
        /// A water tile.
        /// </summary>
        Water = 2,
    }
}
