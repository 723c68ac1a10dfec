using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace TheDeepCave2
{
    /// <summary>
    /// A burning animation at PosX, PosY in pixels (its top-left corner) that kills on touch.
    /// </summary>
    public class Fire
    {
        public int PosX;
        public int PosY;
        public TileTexture Animation;
        [ContentSerializerIgnore]
        public Vector2 Position;
        [ContentSerializerIgnore]
        public AnimationPlayer sprite = new AnimationPlayer();

        public Rectangle BoundingRectangle
        {
            get { return new Rectangle((int)Position.X, (int)Position.Y, Animation.FrameWidth * Global.Scale, Animation.Height * Global.Scale); }
        }

        /// <summary>
        /// Fire stands still; its frames advance as it is drawn.
        /// </summary>
        public void Update(GameTime gameTime)
        {
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            sprite.PlayAnimation(Animation);
            sprite.Draw(gameTime, spriteBatch, Position, SpriteEffects.None, 0.0f, Color.White, Global.Scale);
        }
    }
}
