using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace TheDeepCave2
{
    /// <summary>
    /// A strip of Width / FrameWidth frames, Height high, starting at PosX, PosY of a texture.
    /// A static tile is one frame of it.
    /// </summary>
    public class TileTexture
    {
        [ContentSerializerIgnore]
        public Texture2D Texture;
        [ContentSerializer(Optional = true)]
        public string TextureString;
        public float FrameTime;
        public bool IsLooping;
        public int FrameWidth;
        public int Width;
        public int Height;
        [ContentSerializer(Optional = true)]
        public Global.TileCollision Collision;
        [ContentSerializer(Optional = true)]
        public int PosX;
        [ContentSerializer(Optional = true)]
        public int PosY;
    }
}
