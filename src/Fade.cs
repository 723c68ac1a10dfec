using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace TheDeepCave2
{
    /// <summary>
    /// A texture laid over an area that fades out in FadeTime once Faded is set false, and is
    /// Faded again at the end.
    /// </summary>
    class Fade
    {
        private const float FadeTime = 1.0f;

        public bool Faded;

        private Texture2D texture;
        private float alpha = 1.0f;

        public Fade(ContentManager content, string textureName)
        {
            texture = content.Load<Texture2D>(textureName);
        }

        public void Update(GameTime gameTime)
        {
            alpha -= (float)gameTime.ElapsedGameTime.TotalSeconds / FadeTime;

            if (alpha <= 0.0f)
            {
                alpha = 1.0f;
                Faded = true;
            }
        }

        public void Draw(SpriteBatch spriteBatch, int x, int y, int width, int height)
        {
            spriteBatch.Draw(texture, new Rectangle(x, y, width, height), Color.White * alpha);
        }
    }
}
