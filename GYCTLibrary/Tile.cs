using Microsoft.Xna.Framework;

namespace TheDeepCave2
{
    /// <summary>
    /// One cell of a tile layer. Position is in tiles (column, row), not pixels.
    /// </summary>
    public class Tile
    {
        public int Id;
        public Vector2 Position;
        public Global.TileCollision Collision;
        public AnimationPlayer AniPlayer;
    }
}
