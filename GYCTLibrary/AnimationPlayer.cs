using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TheDeepCave2
{
    /// <summary>
    /// Plays the frames of a TileTexture. A sprite is drawn around its bottom centre, a tile from
    /// its top-left corner and a centred sprite around its middle.
    /// </summary>
    public class AnimationPlayer
    {
        public bool tile;
        public bool center;
        public TileTexture TileTexture;

        private int frameIndex;
        private float time;

        /// <summary>
        /// Starts the animation from its first frame, unless it is already playing.
        /// </summary>
        public void PlayAnimation(TileTexture tileTexture)
        {
            if (TileTexture == tileTexture)
                return;

            TileTexture = tileTexture;
            frameIndex = 0;
            time = 0.0f;
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, Vector2 position, SpriteEffects spriteEffects, float rotation, Color color, float scale)
        {
            int frameCount = TileTexture.Width / TileTexture.FrameWidth;

            time += (float)gameTime.ElapsedGameTime.TotalSeconds;
            while (time > TileTexture.FrameTime)
            {
                time -= TileTexture.FrameTime;

                if (TileTexture.IsLooping)
                    frameIndex = (frameIndex + 1) % frameCount;
                else
                    frameIndex = MathHelper.Min(frameIndex + 1, frameCount - 1);
            }

            Rectangle source = new Rectangle(TileTexture.PosX + frameIndex * TileTexture.FrameWidth, TileTexture.PosY, TileTexture.FrameWidth, TileTexture.Height);

            Vector2 origin = new Vector2(TileTexture.FrameWidth / 2.0f, TileTexture.Height);
            if (tile)
                origin = Vector2.Zero;
            else if (center)
                origin = new Vector2(TileTexture.FrameWidth / 2.0f, TileTexture.Height / 2.0f);

            spriteBatch.Draw(TileTexture.Texture, position, source, color, rotation, origin, scale, spriteEffects, 0.0f);
        }
    }
}
