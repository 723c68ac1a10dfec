using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace TheDeepCave2
{
    /// <summary>
    /// Bits of the last boss that float up through a level, over a screen-sized area.
    /// </summary>
    class Particles
    {
        /// <summary>
        /// Sprites by Global.ParticleChoice.
        /// </summary>
        private static readonly string[] TextureNames = { "Sprites/p1", "Sprites/p_RottenSeashell", "Sprites/p_MutatedPotato", "Sprites/p_SpideTheSpider", "Sprites/p_Cancer" };
        private const int AreaWidth = 1280;
        private const int AreaHeight = 720;

        /// <summary>
        /// How opaque the particles are.
        /// </summary>
        public float startValue = 1.0f;

        private Texture2D texture;
        private List<Vector2> positions = new List<Vector2>();
        private List<float> speeds = new List<float>();
        private List<float> sizes = new List<float>();
        private Random random = new Random();

        public void CreateParticles(int count, ContentManager content, Global.ParticleChoice particleChoice)
        {
            texture = content.Load<Texture2D>(TextureNames[(int)particleChoice]);

            for (int i = 0; i < count; i++)
            {
                positions.Add(new Vector2(random.Next(AreaWidth), random.Next(AreaHeight)));
                speeds.Add(10.0f + (float)random.NextDouble() * 30.0f);
                sizes.Add(0.1f + (float)random.NextDouble() * 0.2f);
            }
        }

        /// <summary>
        /// Moves each particle up by its speed; one that leaves the top comes back at the bottom.
        /// </summary>
        public void Update(float elapsed)
        {
            for (int i = 0; i < positions.Count; i++)
            {
                Vector2 position = positions[i];
                position.Y -= speeds[i] * elapsed;

                if (position.Y < 0)
                    position.Y += AreaHeight;

                positions[i] = position;
            }
        }

        public void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            for (int i = 0; i < positions.Count; i++)
            {
                spriteBatch.Draw(texture, positions[i], null, Color.White * startValue, 0.0f, Vector2.Zero, sizes[i], SpriteEffects.None, 0.0f);
            }
        }
    }
}
