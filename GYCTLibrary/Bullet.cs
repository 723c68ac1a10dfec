using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TheDeepCave2
{
    /// <summary>
    /// A shot of a pool. Its owner sets it alive with a position and a velocity per update; the
    /// screen moves it and kills it. It is drawn around its bottom centre.
    /// </summary>
    public class Bullet
    {
        public bool alive;
        public Vector2 position;
        public Vector2 velocity;
        public float rotation;
        public AnimationPlayer AniPlayer = new AnimationPlayer();
        public TileTexture bulletFireAnimation;

        /// <summary>
        /// The animation is a strip of width / frameWidth frames of the texture.
        /// </summary>
        public Bullet(int x, int y, int rotation, float frameTime, int frameWidth, int width, int height, Texture2D texture)
        {
            this.position = new Vector2(x, y);
            this.rotation = rotation;
            bulletFireAnimation = new TileTexture();
            bulletFireAnimation.Texture = texture;
            bulletFireAnimation.FrameTime = frameTime;
            bulletFireAnimation.IsLooping = true;
            bulletFireAnimation.FrameWidth = frameWidth;
            bulletFireAnimation.Width = width;
            bulletFireAnimation.Height = height;
        }

        public Rectangle BoundingRectangle
        {
            get
            {
                int width = bulletFireAnimation.FrameWidth * Global.Scale;
                int height = bulletFireAnimation.Height * Global.Scale;
                return new Rectangle((int)position.X - width / 2, (int)position.Y - height, width, height);
            }
        }
    }
}
