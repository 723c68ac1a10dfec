using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace TheDeepCave2
{
    /// <summary>
    /// The cell. It walks by movementX, jumps while isJumping, falls by the gravity that
    /// Global.reverse turns upside down, and stands on the ground tiles and on the CodeBreakers
    /// that are not open. Position is its bottom centre. Life is the energy the HUD bar shows.
    /// </summary>
    class Player
    {
        #region Const

        // Pixels and seconds.
        private const float MoveSpeed = 300.0f;
        private const float GravityAcceleration = 1800.0f;
        /// <summary>
        /// How hard up and down push the cell while it falls or rises.
        /// </summary>
        private const float SteerAcceleration = 900.0f;
        private const float MaxFallSpeed = 700.0f;
        private const float JumpLaunchVelocity = 750.0f;
        /// <summary>
        /// Seconds in which a hurt cell cannot be hurt again.
        /// </summary>
        private const float HurtTime = 1.5f;

        #endregion

        #region Fields

        public Vector2 Position;
        public SpriteEffects flip;
        public bool IsAlive = true;
        public int Life;
        /// <summary>
        /// How many times the cell has grown in this level.
        /// </summary>
        public int Evolve;
        public float movementX;
        public float movementY;
        public bool isJumping;
        public float Rotation;
        public float hurtTime;
        /// <summary>
        /// Set by whatever hurts the cell; the next Update starts the hurt time.
        /// </summary>
        public bool isHurt;
        public int playerWidth = 36;
        public int playerHeight = 36;
        public int tileWidth = 40 * Global.Scale;
        public int tileHeight = 40 * Global.Scale;

        private List<Tile> levelTiles;
        private int levelHeight;
        private int levelWidth;
        private List<CodeBreaker> codeBreakers;
        private Vector2 velocity;
        private bool isOnGround;
        private float scale = 1.0f;

        private AnimationPlayer sprite = new AnimationPlayer();
        private TileTexture cellAnimation = new TileTexture();
        private Texture2D codeBreakerTexture;
        private SoundEffect hurtSound;
        private SoundEffect killedSound;

        #endregion

        #region Initialization

        /// <summary>
        /// cellTexture replaces the usual cell sprite when it is not null. ammo is the energy the
        /// cell starts with: none in a level, where it is gathered, and a full bar in a boss stage.
        /// </summary>
        public Player(ContentManager content, List<Tile> levelTiles, List<Tile> animTiles, int levelHeight, int levelWidth, Texture2D cellTexture, List<CodeBreaker> codeBreakers, int ammo, List<Enemy_ChaseBounce> chaseBouncers, PlayerIndex? playerIndex)
        {
            this.levelTiles = levelTiles;
            this.levelHeight = levelHeight;
            this.levelWidth = levelWidth;
            this.codeBreakers = codeBreakers;
            this.Life = ammo;

            cellAnimation.Texture = cellTexture ?? content.Load<Texture2D>("Sprites/Player/cell");
            cellAnimation.FrameTime = 0.1f;
            cellAnimation.IsLooping = true;
            cellAnimation.FrameWidth = cellAnimation.Texture.Width;
            cellAnimation.Width = cellAnimation.Texture.Width;
            cellAnimation.Height = cellAnimation.Texture.Height;
            sprite.center = true;

            codeBreakerTexture = content.Load<Texture2D>("Sprites/codebreaker");
            hurtSound = content.Load<SoundEffect>("Sound/Effects/Hurt");
            killedSound = content.Load<SoundEffect>("Sound/Effects/laugh");
        }

        #endregion

        #region Properties

        public Rectangle BoundingRectangle
        {
            get
            {
                return new Rectangle((int)Math.Round(Position.X - playerWidth / 2.0f), (int)Math.Round(Position.Y - playerHeight), playerWidth, playerHeight);
            }
        }

        #endregion

        #region Update

        public void Update(GameTime gameTime)
        {
            if (isHurt)
            {
                isHurt = false;
                hurtTime = HurtTime;
                hurtSound.Play(Global.volumeEffects, 0.0f, 0.0f);
            }

            hurtTime -= (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (Life < 0)
                Life = 0;

            ApplyPhysics(gameTime);

            // Fell out of the bottom of the level.
            if (BoundingRectangle.Top >= levelHeight * tileHeight)
                OnKilled(String.Empty);
        }

        /// <summary>
        /// Moves the cell one axis at a time and pushes it out of whatever it ran into. A dead
        /// cell no longer walks but still falls.
        /// </summary>
        public void ApplyPhysics(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            int gravity = (int)Global.reverse;

            velocity.X = IsAlive ? movementX * MoveSpeed : 0.0f;
            velocity.Y += (GravityAcceleration * gravity + movementY * SteerAcceleration) * elapsed;
            velocity.Y = MathHelper.Clamp(velocity.Y, -MaxFallSpeed, MaxFallSpeed);

            if (IsAlive && isJumping && isOnGround)
                velocity.Y = -JumpLaunchVelocity * gravity;

            Position.X += velocity.X * elapsed;
            foreach (Rectangle solid in GetSolids())
                Position.X += BoundingRectangle.GetIntersectionDepth(solid).X;

            Position.Y += velocity.Y * elapsed;
            foreach (Rectangle solid in GetSolids())
            {
                float depthY = BoundingRectangle.GetIntersectionDepth(solid).Y;
                if (depthY != 0)
                {
                    Position.Y += depthY;
                    velocity.Y = 0.0f;
                }
            }

            // On the ground when one more pixel the way gravity pulls would hit something.
            Rectangle below = BoundingRectangle;
            below.Y += gravity;
            isOnGround = GetSolids(below).Any();
        }

        private IEnumerable<Rectangle> GetSolids()
        {
            return GetSolids(BoundingRectangle);
        }

        /// <summary>
        /// The impassable tiles and the closed CodeBreakers that the rectangle overlaps.
        /// </summary>
        private IEnumerable<Rectangle> GetSolids(Rectangle bounds)
        {
            int left = (int)Math.Floor((float)bounds.Left / tileWidth);
            int right = (int)Math.Ceiling((float)bounds.Right / tileWidth) - 1;
            int top = (int)Math.Floor((float)bounds.Top / tileHeight);
            int bottom = (int)Math.Ceiling((float)bounds.Bottom / tileHeight) - 1;

            for (int y = top; y <= bottom; ++y)
            {
                for (int x = left; x <= right; ++x)
                {
                    if (GetCollision(x, y) == Global.TileCollision.Impassable)
                        yield return new Rectangle(x * tileWidth, y * tileHeight, tileWidth, tileHeight);
                }
            }

            foreach (CodeBreaker codeBreaker in codeBreakers)
            {
                if (!codeBreaker.IsOpen && codeBreaker.BoundingRectangle.Intersects(bounds))
                    yield return codeBreaker.BoundingRectangle;
            }
        }

        /// <summary>
        /// Left and right of the level are walls; above and below it is open.
        /// </summary>
        private Global.TileCollision GetCollision(int x, int y)
        {
            if (x < 0 || x >= levelWidth)
                return Global.TileCollision.Impassable;
            if (y < 0 || y >= levelHeight)
                return Global.TileCollision.Passable;

            Tile tile = levelTiles.Find(t => t.Position.X == x && t.Position.Y == y);

            return tile == null ? Global.TileCollision.Passable : tile.Collision;
        }

        /// <summary>
        /// The cell grows a little with each evolve.
        /// </summary>
        public void EvolveAnimations()
        {
            scale = 1.0f + Evolve * 0.1f;
        }

        /// <summary>
        /// Counts a death. killedBy names what killed the cell (empty when the screen does not
        /// say); a dead cell cannot die again.
        /// </summary>
        public void OnKilled(string killedBy)
        {
            if (!IsAlive)
                return;

            IsAlive = false;
            Global.DeathCount++;
            killedSound.Play(Global.volumeEffects, 0.0f, 0.0f);
        }

        #endregion

        #region Draw

        /// <summary>
        /// Draws the closed CodeBreakers and the cell, which blinks while hurt.
        /// </summary>
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            foreach (CodeBreaker codeBreaker in codeBreakers)
            {
                if (!codeBreaker.IsOpen)
                    spriteBatch.Draw(codeBreakerTexture, codeBreaker.BoundingRectangle, Color.White);
            }

            if (hurtTime > 0 && (int)(hurtTime * 10) % 2 == 0)
                return;

            sprite.PlayAnimation(cellAnimation);
            sprite.Draw(gameTime, spriteBatch, BoundingRectangle.Center.ToVector2(), flip, Rotation, IsAlive ? Color.White : Color.Gray, scale * Global.Scale);
        }

        #endregion
    }
}
