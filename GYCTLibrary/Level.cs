using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;

namespace TheDeepCave2
{
    /// <summary>
    /// One level asset (Content/Levels). The lists of things in it may be left out.
    /// </summary>
    public class Level
    {
        public string Name;
        public string Id;
        public string NextLevel;
        public int StartX;
        public int StartY;
        public bool BossStage;
        public Global.Reverse Reverse;
        /// <summary>
        /// The song under Sound/Music, or "" for none.
        /// </summary>
        public string MusicString;
        [ContentSerializerIgnore]
        public Song Music;
        public List<Tilemap> Tilemap;
        public Dictionary<int, TileTexture> TileTexture;
        [ContentSerializer(Optional = true)]
        public List<Background> Background = new List<Background>();
        [ContentSerializer(Optional = true)]
        public List<Move> HiddenMoves = new List<Move>();
        [ContentSerializer(Optional = true)]
        public List<CodeBreaker> CodeBreaker = new List<CodeBreaker>();
        [ContentSerializer(Optional = true)]
        public List<Enemy_Boss> Enemy_Boss = new List<Enemy_Boss>();
        [ContentSerializer(Optional = true)]
        public List<Cannon> Cannon = new List<Cannon>();
        [ContentSerializer(Optional = true)]
        public List<Enemy_Spike> Enemy_Spike = new List<Enemy_Spike>();
        [ContentSerializer(Optional = true)]
        public List<Enemy_Chaser> Enemy_Chaser = new List<Enemy_Chaser>();
        [ContentSerializer(Optional = true)]
        public List<Enemy_Bouncer> Enemy_Bouncer = new List<Enemy_Bouncer>();
        [ContentSerializer(Optional = true)]
        public List<Enemy_ChaseBounce> Enemy_ChaseBounce = new List<Enemy_ChaseBounce>();
        [ContentSerializer(Optional = true)]
        public List<Enemy_Circle> Enemy_Circle = new List<Enemy_Circle>();
        [ContentSerializer(Optional = true)]
        public List<Enemy_BlackHole> Enemy_BlackHole = new List<Enemy_BlackHole>();
        [ContentSerializer(Optional = true)]
        public List<Fire> Fire = new List<Fire>();
    }

    public class Tilemap
    {
        public int Columns;
        public int Rows;
        /// <summary>
        /// Four layers: 0 behind, 1 ground (the one that collides), 2 in front, 3 animated.
        /// </summary>
        public List<TilemapLayer> TilemapLayer;
    }

    public class TilemapLayer
    {
        /// <summary>
        /// Rows x columns tile ids, row by row, separated by commas.
        /// </summary>
        public string Data;
    }
}
