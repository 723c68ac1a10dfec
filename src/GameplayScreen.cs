/*
 * Runs one gameplay session as a screen. LoadContent picks the start data, either a stored save
 * read through the shared save device or a GameSave asset for a new game, and then LoadLevel loads
 * a Level array and builds tile grids, enemies, particles, music, bullets and hidden moves from
 * levels[0]. On each frame, HandleInput turns pad and keyboard state into movement, shots, growth
 * and respawns, and Update advances the player, enemies, bullets, move detection and particles
 * while the screen is active. Draw scrolls the camera toward the player and draws the world under
 * a camera matrix, then draws the HUD without it. Almost everything reads the current level
 * through levels[0], so a level must be loaded before Update or Draw runs, and advancing swaps
 * that state in place.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.GamerServices;
using System.Xml.Serialization;

namespace TheDeepCave2
{
    /// <summary>
    /// Screen that owns all state for the level being played: tile grids, the player, bullet pools,
    /// explosion particles, move detection and camera position. The screen manager drives it
    /// through LoadContent, HandleInput, Update, Draw and UnloadContent.
    /// </summary>
    class GameplayScreen : GameScreen
    {
        #region Const

        /// <summary>
        /// Size handed to the door fade when it is drawn. Tile culling and camera limits use the
        /// live viewport size instead of these two constants.
        /// </summary>
        private const int BackBufferWidth = 1920;
        private const int BackBufferHeight = 1080;
        /// <summary>
        /// Size of the player's bullet pool. FireBullet only revives a dead bullet, so at most five
        /// player shots can be live at the same time.
        /// </summary>
        private const int maxBullets = 5;

        #endregion
        #region Graphics Variables

        /// <summary>
        /// Created in LoadContent on first use and released in UnloadContent. Every texture, sound,
        /// song and level asset used by this screen is loaded through it.
        /// </summary>
        private ContentManager content;
        /// <summary>
        /// Viewport-sized rectangle in world pixels. ScrollCamera moves its X and Y to the camera
        /// position on each Draw, so bullets are killed as soon as their position leaves the
        /// visible area.
        /// </summary>
        private Rectangle viewportRect;

        #endregion
        #region Xml and Game Saves

        /// <summary>
        /// Reads the GameSaveSimple XML that DeserializeSave receives from the save device.
        /// </summary>
        private readonly XmlSerializer serializer = new XmlSerializer(typeof(GameSaveSimple));
        
        #endregion
        #region Time and HandleInput

        /// <summary>
        /// Keyboard state from the previous HandleInput call. It turns X, H, J and A into single
        /// presses: a key counts only when it is down now and was up before.
        /// </summary>
        KeyboardState previousKeyboardState = Keyboard.GetState();
        /// <summary>
        /// Content asset name passed to the constructor. The two new-game names skip the stored
        /// save. The asset is loaded again as a GameSave when the player runs out of lives.
        /// </summary>
        public string startSave;
        /// <summary>
        /// Level asset that LoadContent opens first. It is replaced from the stored save, or from
        /// the GameSave asset when a new run starts.
        /// </summary>
        public String localLevel = string.Empty;
        /// <summary>
        /// Tile cell where the player respawns after a death. It is set from the save at start and
        /// moved to the next level's StartX and StartY whenever the level advances.
        /// </summary>
        public int localPlayerStartPosX;
        public int localPlayerStartPosY;

        #endregion
        #region Game and other things variables

        /// <summary>
        /// Holds the shared save device, but only after a stored save has been requested in
        /// LoadGameSave.
        /// </summary>
        private ISaveDevice saveDevice;
        /// <summary>
        /// Starts at two minutes, counts down only while the player is alive, and is clamped so it
        /// never goes below zero.
        /// </summary>
        private TimeSpan TimeRemaining;
        /// <summary>
        /// Pad state from the previous HandleInput call, so that holding B fires once instead of on
        /// every frame.
        /// </summary>
        private GamePadState previousGamePadState;

        /// <summary>
        /// Flat lists holding every cell of each tile layer, filled by LoadTiles. The ground and
        /// animated lists are handed by reference to the player and to the enemies. LoadTiles
        /// therefore clears and refills these same list objects instead of creating new ones, so
        /// those holders see the new level's tiles.
        /// </summary>
        public List<Tile> levelTilesGround = new List<Tile>();
        public List<Tile> levelTilesBehind = new List<Tile>();
        public List<Tile> levelTilesInfront = new List<Tile>();
        public List<Tile> levelTilesAnimated = new List<Tile>();

        /// <summary>
        /// Asset loaded by LoadLevel. Only element 0 is ever read, and it acts as the current level
        /// for every other method.
        /// </summary>
        private Level[] levels;
        private Player player;
        /// <summary>
        /// Only its zoom is used. Update changes the zoom with the G and H keys, and Draw
        /// multiplies the zoom into the world matrix.
        /// </summary>
        private Camera2d cam = new Camera2d();
        
        /// <summary>
        /// Created already faded. Update and Draw only touch it while Faded is false.
        /// </summary>
        private Fade doorFade;
        private GameSave gameSave;

        /// <summary>
        /// Ambient particle system for the level, rebuilt by LoadParticles. It is updated and drawn
        /// separately from the explosion particles in particleList.
        /// </summary>
        private Particles particles;
        /// <summary>
        /// Value type for one explosion particle. UpdateParticles copies each entry out of the
        /// list, changes the copy and writes it back. Changing a struct read straight from a List
        /// only changes a temporary copy, so the write-back is required.
        /// </summary>
        public struct ParticleData
        {
            /// <summary>
            /// Total game time in milliseconds at spawn. The particle's age is measured from this
            /// value.
            /// </summary>
            public float BirthTime;
            /// <summary>
            /// Lifetime in milliseconds. UpdateParticles removes the particle once its age exceeds
            /// this, so the relative age age / MaxAge stays between 0 and 1 while it is drawn.
            /// </summary>
            public float MaxAge;
            /// <summary>
            /// Spawn point. Position is recomputed from it on every update by a closed formula, not
            /// built up step by step.
            /// </summary>
            public Vector2 OrginalPosition;
            /// <summary>
            /// Starts as the negative of Direction, so the particle slows down. UpdateParticles
            /// adds 5 to its Y on every update.
            /// </summary>
            public Vector2 Accelaration;
            /// <summary>
            /// Displacement the particle would cover at relative age 1 if it had no acceleration.
            /// </summary>
            public Vector2 Direction;
            public Vector2 Position;
            /// <summary>
            /// Draw scale, recomputed from the distance travelled: 0.25 at spawn and larger as the
            /// particle moves out.
            /// </summary>
            public float Scaling;
            /// <summary>
            /// Fades from white to transparent as the relative age goes from 0 to 1.
            /// </summary>
            public Color ModColor;
        }
        /// <summary>
        /// Live explosion particles. AddExplosion appends to it, UpdateParticles ages and removes
        /// entries, and Draw renders each one with particleTexture.
        /// </summary>
        private List<ParticleData> particleList = new List<ParticleData>();
        private ForceFeedbackManager forceFeedback;

        /// <summary>
        /// Hidden input sequences of the current level, copied by LoadMoves. This stays null when
        /// the level has none, and UpdateMoves then skips detection entirely.
        /// </summary>
        private Move[] moves;
        private MoveList moveList;
        private InputManager inputManager;
        /// <summary>
        /// Move detected most recently. UpdateMoves clears it once MoveTimeOut has passed since
        /// playerMoveTime.
        /// </summary>
        private Move playerMove;
        /// <summary>
        /// Indexed by Move.ID. A slot is filled the first time that move is performed. When no slot
        /// is null, the level's code breakers open, and Draw prints the name of each filled slot.
        /// </summary>
        private Move[] playerUnlockedMoves;
        /// <summary>
        /// Total game time at the last detected move, compared against MoveTimeOut.
        /// </summary>
        private TimeSpan playerMoveTime;
        private SoundEffect moveSound;
        private SoundEffect moveSoundAllUnlocked;
        private SoundEffect bossDie;

        /// <summary>
        /// Set when a boss-alert text screen is pushed. While it is set, LoadMusic starts nothing,
        /// and Update restarts the music once BossLevelInfoScreenTimer reaches 1000 ms.
        /// </summary>
        private bool BossLevelInfoScreen;
        /// <summary>
        /// Milliseconds counted while BossLevelInfoScreen is set. It returns to zero when the delay
        /// ends.
        /// </summary>
        private float BossLevelInfoScreenTimer;

        private SoundEffect hurt;

        private SoundEffect evolve;
        private SoundEffect addCell;

        private Awardments awardments;
        private Texture2D awardmentMakeIt;

        #region HealthBar

        /// <summary>
        /// Health bar frame, bar background, player fill and boss fill textures, loaded in
        /// LoadLevel and drawn in the HUD part of Draw.
        /// </summary>
        private Texture2D h1;
        private Texture2D h2;
        private Texture2D h3;
        private Texture2D hblue;
        #endregion
        #endregion
        #region TimeOut
        /// <summary>
        /// How long a detected move stays in playerMove before UpdateMoves clears it.
        /// </summary>
        private readonly TimeSpan MoveTimeOut = TimeSpan.FromSeconds(1.0);
        #endregion
        #region Arrays
        /// <summary>
        /// Per-layer grids indexed [row, column] and filled by LoadTiles. levelArray is the ground
        /// layer, which bullets test for Impassable tiles. All four grids are drawn only inside the
        /// visible window of cells.
        /// </summary>
        public Tile[,] levelArray;
        public Tile[,] levelInFront;
        public Tile[,] levelBehindArray;
        public Tile[,] levelAnimated;
        /// <summary>
        /// Player bullet pool, recreated by LoadBullets on each level load, advanced in
        /// UpdateBullets and revived by FireBullet.
        /// </summary>
        private Bullet[] bulletsGun;
        /// <summary>
        /// One generator shared by the spread of explosion particles and the random first target of
        /// chase-bounce enemies.
        /// </summary>
        private Random randomizer = new Random();
        #endregion
        #region Sounds
        /// <summary>
        /// Loaded once, the first time LoadBullets runs. The null checks keep the loaded sounds
        /// across level loads.
        /// </summary>
        private SoundEffect bulletGunSound;
        private SoundEffect bulletEnemyHitSound;
        #endregion
        #region Textures
        private Texture2D testREC;
        private Texture2D scull;
        /// <summary>
        /// Texture for explosion particles. LoadParticles chooses it from the level's NextLevel and
        /// leaves it unchanged when no listed name matches.
        /// </summary>
        private Texture2D particleTexture;
        /// <summary>
        /// Recomputed on each active Update from the black holes. While it is true, the player's
        /// own Update is skipped, so UpdateEnemies alone moves the player.
        /// </summary>
        private bool isInBlackHole = false;
        /// <summary>
        /// A 1x1 white texture. It is stretched over bounding rectangles and tinted to draw
        /// translucent debug boxes.
        /// </summary>
        private Texture2D BoundingTexture;
        /// <summary>
        /// Switched on by a fresh H press and off by a fresh J press. It controls every debug
        /// rectangle drawn in Draw.
        /// </summary>
        private bool DrawBoundingRectangles = false;
        #endregion
        #region Scull
        /// <summary>
        /// Plays the rotating death animation at the screen centre while the player is dead.
        /// </summary>
        private AnimationPlayer scullPlayer;
        private TileTexture scullTexture;
        private SoundEffect scullSound;
        private SoundEffect soundParticle;
        #endregion
        #region Colors
        Color c = new Color(255, 255, 255, 150);
        #endregion
        #region Fonts
        private SpriteFont fontHUD;
        private SpriteFont fontDeathCount;
        private SpriteFont fontSmall;
        #endregion
        #region Camera
        /// <summary>
        /// Top-left corner of the view in world pixels. ScrollCamera sets it; the draw translation
        /// and the tile window culling read it.
        /// </summary>
        float cameraPositionXAxis = 0.0f;
        float cameraPositionYAxis = 0.0f;
        #endregion
        #region Sizes
        /// <summary>
        /// Level size in tiles, taken from the first tilemap. It sets the camera limits in
        /// ScrollCamera and the bounds in GetCollision, and it is passed to the enemies and the
        /// player.
        /// </summary>
        int levelWidth = 0;
        int levelHeight = 0;
        /// <summary>
        /// Tile size in pixels, 40 times Global.Scale, so a scale of 2 gives 80-pixel tiles.
        /// GetBounds and the culling window depend on it.
        /// </summary>
        int tileWidth = 40 * Global.Scale;
        int tileHeight = 40 * Global.Scale;
        #endregion
        /// <summary>
        /// Recomputes the tile size from the current Global.Scale and copies it to the chasers, the
        /// chase-bouncers and the player. Both levels and player must already exist when it is
        /// called.
        /// </summary>
        void ChangeTileWidthHeight()
        {
             tileWidth = 40 * Global.Scale;
             tileHeight = 40 * Global.Scale;

             foreach (Enemy_Chaser enemy in levels[0].Enemy_Chaser)
             {
                 enemy.tileHeight = 40 * Global.Scale;
                 enemy.tileWidth = 40 * Global.Scale;
             }

             foreach (Enemy_ChaseBounce enemy in levels[0].Enemy_ChaseBounce)
             {
                 enemy.tileHeight = 40 * Global.Scale;
                 enemy.tileWidth = 40 * Global.Scale;
             }

             player.tileHeight = 40 * Global.Scale;
             player.tileWidth = 40 * Global.Scale;
        }
        /// <summary>
        /// Only stores the start asset and the transition times. Content and level loading wait for
        /// LoadContent.
        /// </summary>
        public GameplayScreen(string start)
        {
            this.startSave = start;
            this.TransitionOnTime = TimeSpan.FromSeconds(1.5);
            this.TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        #region LoadContent

        /// <summary>
        /// The order of steps matters here. The save decides localLevel and the start cell.
        /// LoadLevel must fill levels[0] before LoadPlayer reads BossStage from it. The elapsed
        /// time is reset at the end so the time spent loading is not treated as one long frame.
        /// </summary>
        public override void LoadContent()
        {
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            TimeRemaining = TimeSpan.FromMinutes(2.0);

            // Starts at the origin. ScrollCamera moves it to the camera position on every Draw.
            viewportRect = new Rectangle(0, 0, ScreenManager.GraphicsDevice.Viewport.Width, ScreenManager.GraphicsDevice.Viewport.Height);

            // A skipped or failed save load starts a fresh run. The death count is zeroed, and the
            // level and start cell come from the startSave asset.
            if (!LoadGameSave())
            {
                Global.DeathCount = 0;
                gameSave = content.Load<GameSave>(this.startSave);
                localLevel = gameSave.Level;
                localPlayerStartPosX = gameSave.StartPosX;
                localPlayerStartPosY = gameSave.StartPosY;
            }

            doorFade = new Fade(content, "Sprites/Fade");
            // Created already faded, so nothing is drawn over the level at the start.
            doorFade.Faded = true;

            fontHUD = content.Load<SpriteFont>("Fonts/FontHUD");
            fontDeathCount = content.Load<SpriteFont>("Fonts/FontDeathCount");
            fontSmall = content.Load<SpriteFont>("Fonts/FontSmall");

            testREC = content.Load<Texture2D>("Sprites/fade");
            scull = content.Load<Texture2D>("Sprites/scull");
            scullPlayer = new AnimationPlayer();
            scullSound = content.Load<SoundEffect>("Sound/Effects/laugh");
            hurt = content.Load<SoundEffect>("Sound/Effects/Hurt");
            addCell = content.Load<SoundEffect>("Sound/Effects/AddCell");
            evolve = content.Load<SoundEffect>("Sound/Effects/Evolve");
            bossDie = content.Load<SoundEffect>("Sound/Effects/Boss_Die");
            // Sheet 1096 px wide with 274 px frames, which gives four frames. At 0.12 s per frame
            // a loop takes about half a second.
            scullTexture = new TileTexture();
            scullTexture.Texture = content.Load<Texture2D>("Sprites/cellrotate");
            scullTexture.FrameTime = 0.12f;
            scullTexture.IsLooping = true;
            scullTexture.FrameWidth = 274;
            scullTexture.Height = 274;
            scullTexture.Width = 1096;
            soundParticle = content.Load<SoundEffect>("Sound/Effects/explode");
            moveSound = content.Load<SoundEffect>("Sound/Effects/Powerup58");
            moveSoundAllUnlocked = content.Load<SoundEffect>("Sound/Effects/Powerup1");


            // ControllingPlayer is nullable, and reading Value throws if the screen was added
            // without a controlling player.
            forceFeedback = new ForceFeedbackManager(ControllingPlayer.Value);
            awardments = new Awardments();

            // On this first call player is still null, so LoadLevel skips its repositioning block.
            // LoadPlayer then creates the player at the start cell.
            LoadLevel(localLevel, localPlayerStartPosX, localPlayerStartPosY, Global.DoorDirection.Left, true);
            LoadPlayer(localPlayerStartPosX, localPlayerStartPosY);

            // One white pixel that can be tinted and stretched to any rectangle.
            this.BoundingTexture = new Texture2D(ScreenManager.GraphicsDevice, 1, 1);
            this.BoundingTexture.SetData<Color>(new Color[] { Color.White });

            // Stops the game from treating the time spent loading as elapsed game time on the next
            // update.
            ScreenManager.Game.ResetElapsedTime();
        }

        #endregion

        #region Saving

        /// <summary>
        /// Callback given to the save device. It reads the XML save and copies the level, start
        /// cell and death count into this screen and into Global.
        /// </summary>
        void DeserializeSave(Stream stream)
        {
            GameSaveSimple save = serializer.Deserialize(stream) as GameSaveSimple;

            localLevel = save.Level;
            localPlayerStartPosX = save.StartPosX;
            localPlayerStartPosY = save.StartPosY;
            Global.DeathCount = save.DeathCount;
        }

        /// <summary>
        /// Returns false immediately for the two new-game assets. Otherwise it asks the player to
        /// choose a storage device and returns whatever Load reports, with DeserializeSave filling
        /// the fields.
        /// </summary>
        bool LoadGameSave()
        {
            bool loaded = false;

            if (this.startSave == "Save/NewGame" || this.startSave == "Save/NewGameExtended")
            {
                return loaded;
            }

            Global.sharedSaveDevice.PromptForDevice();
            this.saveDevice = Global.sharedSaveDevice;
            loaded = Global.sharedSaveDevice.Load("TheDeepCaveSave", "CaveBottomSave1.sav", DeserializeSave);

            return loaded;
        }

        #endregion

        #region Loading

        /// <summary>
        /// Has three outcomes. The YouMadeIt asset shows an end screen. In trial mode, Level3_1
        /// shows the trial end screen instead of loading. Any other asset replaces levels and
        /// rebuilds all level state from levels[0]. The end-screen branches change MusicString on
        /// the level already loaded, so a level must be loaded before either of them can run.
        /// </summary>
        void LoadLevel(string levelLoader, int playerPosX, int playerPosY, Global.DoorDirection doorDirection, bool firstTime)
        {
            if (levelLoader != "Levels/YouMadeIt")
            {
                if (Guide.IsTrialMode && levelLoader == "Levels/Level3_1")
                {
                    levels[0].MusicString = "gyct_ludum";
                    LoadMusic();
                    ScreenManager.AddScreen(new BackgroundScreen("TitleScreen"), null);
                    ScreenManager.AddScreen(new EndTrialScreen(Global.DeathCount.ToString(), "Background1", 150, 600), null);
                }
                else
                {
                    // The new Level array replaces the old one entirely. Enemies, code breakers
                    // and backgrounds all come from the new levels[0].
                    levels = null;
                    levels = content.Load<Level[]>(levelLoader);
                    // Level size in tiles is read from the first tilemap, and LoadTiles uses the
                    // same tilemap.
                    levelWidth = levels[0].Tilemap[0].Columns;
                    levelHeight = levels[0].Tilemap[0].Rows;

                    // Copies the level's reverse setting into the global. LoadPlayer reads it to
                    // pick the sprite flip, and respawn in HandleInput sets it again.
                    Global.reverse = levels[0].Reverse;

                    // LoadEnemyValues runs before LoadTiles. This works because enemies keep
                    // references to the tile lists, and LoadTiles clears and refills those same
                    // lists afterwards.
                    LoadTileTextures();
                    LoadEnemyValues();
                    LoadParticles();
                    LoadItemValues();
                    LoadTiles(levels[0]);
                    LoadBackgroundTextures();
                    LoadMusic();
                    LoadBullets();
                    LoadMoves();

                    // The same four health bar textures are loaded again on each level load; the
                    // content manager hands back its cached copies.
                    h1 = content.Load<Texture2D>("Sprites/Hbar1");
                    h2 = content.Load<Texture2D>("Sprites/Hbar2");
                    h3 = content.Load<Texture2D>("Sprites/Hbar3");
                    hblue = content.Load<Texture2D>("Sprites/HbarBlue");

                    // player is null only on the first load from LoadContent. On later loads the
                    // player is rebuilt at the new start cell and shifted 8 px in the door's
                    // direction. For example, with a Top door the else branch adds 8 to X.
                    if (player != null)
                    {
                        player = null;
                        LoadPlayer(playerPosX, playerPosY);

                        // The start cell is converted to pixels with the player's size. Cell (3,5)
                        // with 40 px tiles gives a rectangle at (120,200).
                        Vector2 pos = GetBoundsPlayer(playerPosX, playerPosY).GetBottomCenter();

                        if (doorDirection == Global.DoorDirection.Left)
                        {
                            pos.X -= 8;
                        }
                        else
                        {
                            pos.X += 8;
                        }

                        player.Position = pos;
                    }
                }
            }
            else
            {
                // Changes the current level's music to the ending song before pushing the title
                // background and an end screen that shows the death count.
                levels[0].MusicString = "gyct_ludum";
                LoadMusic();

                if (Guide.IsTrialMode)
                {
                    ScreenManager.AddScreen(new BackgroundScreen("TitleScreen"), null);
                    ScreenManager.AddScreen(new EndScreen(Global.DeathCount.ToString(), "Background1", 150, 600), null);
                }
                else if (Global.DeathCount < 500)
                {
                    ScreenManager.AddScreen(new BackgroundScreen("TitleScreen"), null);
                    ScreenManager.AddScreen(new EndScreen(Global.DeathCount.ToString(), "Background1", 150, 600), null);
                }
                else
                {
                    ScreenManager.AddScreen(new BackgroundScreen("TitleScreen"), null);
                    ScreenManager.AddScreen(new EndScreen(Global.DeathCount.ToString(), "Background1", 150, 600), null);
                }
            }
        }

        /// <summary>
        /// Rebuilds the five player bullets from the bullet-cell sprite on each level load.
        /// FireBullet revives them one at a time.
        /// </summary>
        public void LoadBullets()
        {
            bulletsGun = new Bullet[maxBullets];

            for (int i = 0; i < maxBullets; i++)
            {
                bulletsGun[i] = new Bullet(1, 1, 0, 0.05f, 12, 24, 11, content.Load<Texture2D>("Sprites/bullet-cell"));
            }

            if (bulletGunSound == null)
            {
                bulletGunSound = content.Load<SoundEffect>("Sound/Effects/Laser_Shoot11");
            }
            if (bulletEnemyHitSound == null)
            {
                bulletEnemyHitSound = content.Load<SoundEffect>("Sound/Effects/explode");
            }
        }

        /// <summary>
        /// Does nothing when the level has no hidden moves. Otherwise it updates the input buffer
        /// and asks moveList for a match. A match records the move, rumbles the pad and fills the
        /// move's ID slot. It then plays the normal sound, or, once every slot is filled, the
        /// all-unlocked sound, and opens every code breaker.
        /// </summary>
        public void UpdateMoves(GameTime gameTime)
        {
            if (this.moves != null)
            {
                // The last detected move is forgotten one second after it was performed.
                if (gameTime.TotalGameTime - playerMoveTime > MoveTimeOut)
                {
                    playerMove = null;
                }

                InputManager state = this.inputManager;

                state.Update(gameTime);

                Move unlockedMove = moveList.DetectMove(state);

                if (unlockedMove != null)
                {
                    playerMove = unlockedMove;
                    playerMoveTime = gameTime.TotalGameTime;
                    // Add a bit of vibration to the controller.
                    forceFeedback.AddVibration(0.7f, 0.8f, 3.0f);

                    if (playerUnlockedMoves == null)
                    {
                        // Sized to moves.Length on the first match, so every Move.ID must be below
                        // the number of hidden moves.
                        playerUnlockedMoves = new Move[this.moves.Length];
                    }

                    // Performing the same move again only writes the same slot, so repeats do not
                    // move the unlock any closer.
                    playerUnlockedMoves[unlockedMove.ID] = playerMove;

                    bool allUnlocked = true;

                    // For example, with three moves, performing IDs 0 and 2 leaves slot 1 null, so
                    // allUnlocked stays false and the normal sound plays.
                    foreach (Move m in playerUnlockedMoves)
                    {
                        if (m == null)
                        {
                            allUnlocked = false;
                        }
                    }

                    if (allUnlocked)
                    {
                        moveSoundAllUnlocked.Play(Global.volumeEffects, 0.0f, 0.0f);

                        foreach (CodeBreaker codeBreaker in this.levels[0].CodeBreaker)
                        {
                            codeBreaker.IsOpening = true;
                        }
                    }
                    else
                    {
                        moveSound.Play(Global.volumeEffects, 0.0f, 0.0f);
                    }
                }
            }
        }

        /// <summary>
        /// Moves each live player bullet by its velocity once per update. A bullet outside the
        /// visible world rectangle dies. Otherwise it is tested against ground tiles in the visible
        /// window, then against chasers, then against bosses. Each later test checks bullet.alive,
        /// so a bullet that hit something earlier in this frame skips the rest.
        /// </summary>
        public void UpdateBullets(GameTime gametime)
        {
            foreach (Bullet bullet in bulletsGun)
            {
                if (bullet.alive)
                {
                    bullet.position += bullet.velocity;

                    // viewportRect is in world pixels because ScrollCamera keeps it on the camera,
                    // so this kills bullets that leave the view, not the level.
                    if (!viewportRect.Contains(new Point((int)bullet.position.X, (int)bullet.position.Y)))
                    {
                        bullet.alive = false;
                    }
                    else
                    {
                        // Visible window of tile cells. For example, with the camera at X 100, 40
                        // px tiles and a 1280 px viewport, left is 2 and right is 2 + 32 = 34.
                        // Rows use the same calculation, and bottom gets an extra 1 because the
                        // row loop is exclusive.
                        int left = (int)Math.Floor(this.cameraPositionXAxis / this.tileWidth);
                        int right = left + ScreenManager.GraphicsDevice.Viewport.Width / tileWidth;
                        right = Math.Min(right, ScreenManager.GraphicsDevice.Viewport.Width - 1);

                        int top = (int)Math.Floor(this.cameraPositionYAxis / this.tileHeight);
                        int bottom = top + ScreenManager.GraphicsDevice.Viewport.Height / tileHeight;
                        bottom = Math.Min(bottom, ScreenManager.GraphicsDevice.Viewport.Height - 1);
                        bottom += 1;

                        for (int y = top; y < bottom; ++y)
                        {
                            for (int x = left; x <= right; ++x)
                            {
                                // Only the upper bounds are checked here. The lower side relies on
                                // ScrollCamera clamping the camera to zero or more.
                                if (x < levels[0].Tilemap[0].Columns && y < levels[0].Tilemap[0].Rows)
                                {
                                    Tile tile = levelArray[y, x];

                                    // Tile.Position stores the cell column and row, not pixels, so
                                    // GetBounds converts it to a pixel rectangle.
                                    Rectangle bounds = GetBounds((int)tile.Position.X, (int)tile.Position.Y);

                                    if (tile.Collision == Global.TileCollision.Impassable)
                                    {
                                        Vector2 depth;

                                        depth = bullet.BoundingRectangle.GetIntersectionDepth(bounds);

                                        // A non-zero intersection depth means the bullet overlaps
                                        // a solid tile. This break leaves only the inner column
                                        // loop.
                                        if (depth != Vector2.Zero)
                                        {
                                            bullet.alive = false;
                                            break;
                                        }
                                    }
                                }
                            }
                        }

                        #region chaserCollusion

                        foreach (Enemy_Chaser enemy in levels[0].Enemy_Chaser)
                        {
                            if (enemy.IsAlive && bullet.alive)
                            {

                                // Box built from the run frame scaled by Global.Scale, with
                                // Position as the bottom centre. For example, a 40x40 frame at
                                // scale 2 with the enemy at (500,300) gives the rectangle
                                // (460,220,80,80).
                                Rectangle enemyBounds = new Rectangle(
                                (int)enemy.Position.X - enemy.RunAnimation.FrameWidth * Global.Scale / 2,
                                (int)enemy.Position.Y - enemy.RunAnimation.Height * Global.Scale,
                                enemy.RunAnimation.FrameWidth * Global.Scale,
                                enemy.RunAnimation.Height * Global.Scale);

                                Rectangle bulletBounds = bullet.BoundingRectangle;

                                if (bulletBounds.Intersects(enemyBounds))
                                {
                                    bullet.alive = false;
                                    // Each hit removes 10 life. LoadEnemyValues gives chasers 20
                                    // life, so two hits kill one.
                                    enemy.Life = enemy.Life - 10;
                                    this.AddExplosion(enemy.Position, 100, 150.0f, 1500.0f, gametime);
                                    bulletEnemyHitSound.Play(Global.volumeEffects, 0.0f, 0.0f);

                                    if (enemy.Life <= 0)
                                    {
                                        enemy.IsAlive = false;
                                    }

                                    // One bullet damages at most one chaser. It is now dead, so
                                    // the boss loop below skips it as well.
                                    break;
                                }
                            }
                        }
                        #endregion
                        #region bossColision

                        foreach (Enemy_Boss enemy in levels[0].Enemy_Boss)
                        {
                            if (enemy.IsAlive && bullet.alive)
                            {
                                Rectangle bulletBounds = bullet.BoundingRectangle;
                                if (bulletBounds.Intersects(enemy.BoundingRectangle))
                                {
                                    bullet.alive = false;
                                    // Damage depends on the boss texture name: snacka loses 5,
                                    // cancer loses 1, and block, potato and spider lose 2.
                                    // LoadEnemyValues gives bosses 200 life, so a snacka boss
                                    // takes 40 hits and a cancer boss 200. A name not in this list
                                    // still stops the bullet.
                                    if (enemy.RunAnimation.TextureString == "Block_blue")
                                    {
                                        enemy.Life = enemy.Life - 2;
                                    }
                                    else if (enemy.RunAnimation.TextureString == "snacka")
                                    {
                                        enemy.Life = enemy.Life - 5;
                                    }
                                    else if (enemy.RunAnimation.TextureString == "potato")
                                    {
                                        enemy.Life = enemy.Life - 2;
                                    }
                                    else if (enemy.RunAnimation.TextureString == "spider")
                                    {
                                        enemy.Life = enemy.Life - 2;
                                    }
                                    else if (enemy.RunAnimation.TextureString == "cancer")
                                    {
                                        enemy.Life = enemy.Life - 1;
                                    }

                                    // The potato boss gets a smaller burst of 20 particles, the
                                    // others 100. Every burst appears 50 px to the right of the
                                    // bullet.
                                    if (enemy.RunAnimation.TextureString == "potato")
                                    {
                                        this.AddExplosion(bullet.position + new Vector2(50, 0), 20, 150.0f, 1500.0f, gametime);
                                    }
                                    else
                                    {
                                        this.AddExplosion(bullet.position + new Vector2(50, 0), 100, 150.0f, 1500.0f, gametime);
                                    }

                                    bulletEnemyHitSound.Play(Global.volumeEffects, 0.0f, 0.0f);

                                    if (enemy.Life <= 0)
                                    {
                                        enemy.IsAlive = false;
                                    }

                                    break;
                                }
                            }
                        }

                        #endregion
                    }
                }
            }
        }

        /// <summary>
        /// Revives the first dead bullet in the pool. If all five are live, the press does nothing.
        /// </summary>
        public void FireBullet()
        {
            foreach (Bullet bullet in bulletsGun)
            {
                if (!bullet.alive)
                {
                    bullet.alive = true;

                    bulletGunSound.Play(Global.volumeEffects, 0.0f, 0.0f);

                    // Subtracting (-5, 7) places the shot 5 px to the right of the player's
                    // position and 7 px above it.
                    Vector2 tempPlayerPos = new Vector2(-5f, 7f);
                    bullet.rotation = 0;

                    bullet.position = player.Position - tempPlayerPos;
                    // Cos 0 and sin 0, rounded, give (1, 0), so every shot travels right at 20 px
                    // per update whatever the player is facing.
                    bullet.velocity = new Vector2((float)Math.Round(Math.Cos(0)), (float)Math.Round(Math.Sin(0))) * 20;

                    break;
                }
            }
        }

        /// <summary>
        /// Picks the ambient particle kind and the explosion texture from the name of the level
        /// that follows this one, building 100 particles when a name matches. If several names
        /// could match, the later checks overwrite the earlier ones.
        /// </summary>
        private void LoadParticles()
        {
            this.particles = new Particles();
            this.particles.startValue = 0.9f;

            if (levels[0].NextLevel == "Levels/Level2_1")
            {
                this.particles.CreateParticles(100, content, Global.ParticleChoice.Tea);
                particleTexture = content.Load<Texture2D>("Sprites/p1");
            }
            if (levels[0].NextLevel == "Levels/Level3_1")
            {
                this.particles.CreateParticles(100, content, Global.ParticleChoice.RottenSeashell);
                particleTexture = content.Load<Texture2D>("Sprites/p_RottenSeashell");
            }

            if (levels[0].NextLevel == "Levels/Level4_1")
            {
                this.particles.CreateParticles(100, content, Global.ParticleChoice.MutatedPotato);
                particleTexture = content.Load<Texture2D>("Sprites/p_MutatedPotato");
            }

            if (levels[0].NextLevel == "Levels/BossStage5")
            {
                this.particles.CreateParticles(100, content, Global.ParticleChoice.Spide);
                particleTexture = content.Load<Texture2D>("Sprites/p_SpideTheSpider");
            }

            if (levels[0].NextLevel == "Levels/YouMadeIt")
            {
                this.particles.CreateParticles(100, content, Global.ParticleChoice.Cancer);
                particleTexture = content.Load<Texture2D>("Sprites/p_Cancer");
            }
        }

        /// <summary>
        /// Drops the previous level's move state, then copies levels[0].HiddenMoves into a new
        /// array. With an empty list, moves stays null, and no new MoveList or InputManager is
        /// built.
        /// </summary>
        private void LoadMoves()
        {
            if (playerUnlockedMoves != null)
            {
                playerUnlockedMoves = null;
            }

            if (moves != null)
            {
                this.moves = null;
            }

            if (moveList != null)
            {
                moveList = null;
            }

            int c = 0;

            if (levels[0].HiddenMoves.Count > 0)
            {
                moves = new Move[levels[0].HiddenMoves.Count];
            }

            foreach (Move move in levels[0].HiddenMoves)
            {
                moves[c] = move;
                c++;
            }

            if (moves != null)
            {
                moveList = new MoveList(moves);

                // The input buffer holds as many inputs as the longest move, so a whole sequence
                // can be matched at once.
                inputManager = new InputManager(ControllingPlayer.Value, moveList.LongestMoveLength);
            }
        }

        /// <summary>
        /// Loads the texture named by each tile entry's TextureString from the Sprites folder.
        /// LoadTiles and Draw then read the entries by tile ID.
        /// </summary>
        void LoadTileTextures()
        {
            foreach (KeyValuePair<int, TileTexture> tileTexture in levels[0].TileTexture)
            {
                TileTexture temp = tileTexture.Value;
                temp.Texture = content.Load<Texture2D>("Sprites/" + temp.TextureString);
            }
        }

        void LoadItemValues()
        {

        }

        /// <summary>
        /// Puts every enemy of levels[0] into its start state: texture, pixel position from its
        /// tile cell, life, bullets and shared tile data. HandleInput calls it again on respawn, so
        /// enemies come back fully restored after a player death.
        /// </summary>
        void LoadEnemyValues()
        {
            foreach (Enemy_Boss enemy in levels[0].Enemy_Boss)
            {
                enemy.levelTiles = levelTilesGround;
                // Every boss gets the same fixed spider position and the same six cancer spawn
                // points, whatever its type.
                enemy.spiderPos = new Vector2(1080.0f, 0.0f);
                enemy.animTiles = levelTilesAnimated;
                enemy.levelWidth = levelWidth;
                enemy.levelHeight = levelHeight;
                enemy.RunAnimation.Texture = content.Load<Texture2D>("Sprites/Bosses/" + enemy.RunAnimation.TextureString);
                // The tile cell is turned into a pixel rectangle. Cell (10,5) with 40 px tiles
                // gives (400,200,40,40), and the enemy is placed at its bottom centre.
                enemy.Position = GetBounds(enemy.PosX, enemy.PosY).GetBottomCenter();
                enemy.localBounds = new Rectangle(0, 0, enemy.RunAnimation.FrameWidth, enemy.RunAnimation.Height);
                enemy.dir = 0;
                enemy.cancerCount = 0;
                enemy.cancerTimer = 0.0f;
                enemy.cancerRandom = new Random();
                enemy.cancerPos = new List<Vector2>();
                enemy.cancerPos.Add(new Vector2(970.0f, 100.0f));
                enemy.cancerPos.Add(new Vector2(970.0f, 410.0f));
                enemy.cancerPos.Add(new Vector2(850.0f, 260.0f));
                enemy.cancerPos.Add(new Vector2(140.0f, 120.0f));
                enemy.cancerPos.Add(new Vector2(140.0f, 370.0f));
                enemy.cancerPos.Add(new Vector2(520.0f, 260.0f));

                // Spider and cancer bosses are drawn with the tile flag set, and the potato boss
                // with the centre flag set.
                if (enemy.RunAnimation.TextureString == "spider" || enemy.RunAnimation.TextureString == "cancer")
                {
                    enemy.sprite.tile = true;
                }
                else
                {
                    enemy.sprite.tile = false;
                }

                if (enemy.RunAnimation.TextureString == "potato")
                {
                    enemy.sprite.center = true;
                }
                else
                {
                    enemy.sprite.center = false;
                }
                
                enemy.IsAlive = true;
                // Boss life of 200 matches the boss health bar in Draw, which is drawn Life - 1
                // pixels wide.
                enemy.Life = 200;
                enemy.scale = 1.0f;
                enemy.BulletCircleCounter = 0;
                // Movement limits keep the whole frame inside the viewport: a 1280 px view and a
                // 200 px frame give MaxX 1080.
                enemy.MaxX = ScreenManager.GraphicsDevice.Viewport.Width - enemy.RunAnimation.FrameWidth;
                enemy.MaxY = ScreenManager.GraphicsDevice.Viewport.Height - enemy.RunAnimation.Height;
                // (200, 200) normalised is about (0.707, 0.707), a diagonal unit vector.
                enemy.Direction = new Vector2(200.0f, 200.0f);
                enemy.Direction.Normalize();
                enemy.rotation = 0f;
               

                enemy.bullets = new Bullet[enemy.MaxBullets];
              
                // Each listed bullet sprite name has its own frame numbers for the Bullet
                // constructor. All of them use a frame time of 0.2.
                for (int i = 0; i < enemy.MaxBullets; ++i)
                {
                    if (enemy.BulletSpriteString == "Block_BlueBullet")
                    {
                        enemy.bullets[i] = new Bullet(1, 1, 0, 0.2f, 40, 120, 41, content.Load<Texture2D>("Sprites/" + enemy.BulletSpriteString));
                    }
                    else if (enemy.BulletSpriteString == "snackaBullet")
                    {
                        enemy.bullets[i] = new Bullet(1, 1, 0, 0.2f, 30, 60, 43, content.Load<Texture2D>("Sprites/" + enemy.BulletSpriteString));
                    }
                    else if (enemy.BulletSpriteString == "boss-potatobullet")
                    {
                        enemy.bullets[i] = new Bullet(1, 1, 0, 0.2f, 40, 80, 44, content.Load<Texture2D>("Sprites/" + enemy.BulletSpriteString));
                    }
                    else if (enemy.BulletSpriteString == "Boss-SpiderBullet")
                    {
                        enemy.bullets[i] = new Bullet(1, 1, 0, 0.2f, 40, 80, 49, content.Load<Texture2D>("Sprites/" + enemy.BulletSpriteString));
                    }
                    else if (enemy.BulletSpriteString == "boss-cancerBullet")
                    {
                        enemy.bullets[i] = new Bullet(1, 1, 0, 0.2f, 40, 80, 41, content.Load<Texture2D>("Sprites/" + enemy.BulletSpriteString));
                    }

                }

                // The sound is loaded only while the field is null, so an enemy object that
                // already holds a sound keeps it on respawn.
                if (enemy.bulletSound == null)
                {
                    enemy.bulletSound = content.Load<SoundEffect>("Sound/Effects/" + enemy.BulletSoundString);
                }
            }


            foreach (Cannon enemy in levels[0].Cannon)
            {
                enemy.levelTiles = levelTilesGround;
                enemy.animTiles = levelTilesAnimated;
                enemy.levelWidth = levelWidth;
                enemy.levelHeight = levelHeight;
                enemy.RunAnimation.Texture = content.Load<Texture2D>("Sprites/" + enemy.RunAnimation.TextureString);
                enemy.Position = GetBounds(enemy.PosX, enemy.PosY).GetBottomCenter();
                enemy.localBounds = new Rectangle(0, 0, enemy.RunAnimation.FrameWidth, enemy.RunAnimation.Height);
                enemy.sprite.tile = false;

                enemy.bullets = new Bullet[enemy.MaxBullets];

                for (int i = 0; i < enemy.MaxBullets; ++i)
                {
                    enemy.bullets[i] = new Bullet(1, 1, 0, 0.2f, 10, 10, 10, content.Load<Texture2D>("Sprites/" + enemy.BulletSpriteString));
                }

                if (enemy.bulletSound == null)
                {
                    enemy.bulletSound = content.Load<SoundEffect>("Sound/Effects/" + enemy.BulletSoundString);
                }
            }

            // Spikes share the ground tiles but not the animated ones, and they start at rest.
            foreach (Enemy_Spike enemy in levels[0].Enemy_Spike)
            {
                enemy.levelTiles = levelTilesGround;
                enemy.levelWidth = levelWidth;
                enemy.levelHeight = levelHeight;
                enemy.RunAnimation.Texture = content.Load<Texture2D>("Sprites/" + enemy.RunAnimation.TextureString);
                enemy.Position = GetBounds(enemy.PosX, enemy.PosY).GetBottomCenter();
                enemy.localBounds = new Rectangle(0, 0, enemy.RunAnimation.FrameWidth, enemy.RunAnimation.Height);
                enemy.sprite.tile = false;
                // Spike travel runs from its base up by one scaled frame height. For example, a
                // base at Y 240 with a 40 px frame at scale 1 gives a range from 200 to 240.
                enemy.maxPosY = (int)enemy.Position.Y - enemy.RunAnimation.Height * Global.Scale;
                enemy.minPosY = (int)enemy.Position.Y;
                enemy.move = false;
            }

            // Chasers start with 20 life, so two player shots kill one.
            foreach (Enemy_Chaser enemy in levels[0].Enemy_Chaser)
            {
                enemy.levelTiles = levelTilesGround;
                enemy.levelWidth = levelWidth;
                enemy.levelHeight = levelHeight;
                enemy.RunAnimation.Texture = content.Load<Texture2D>("Sprites/Enemies/" + enemy.RunAnimation.TextureString);
                enemy.Position = GetBounds(enemy.PosX, enemy.PosY).GetBottomCenter();
                enemy.localBounds = new Rectangle(0, 0, enemy.RunAnimation.FrameWidth, enemy.RunAnimation.Height);
                enemy.sprite.tile = false;
                enemy.IsAlive = true;
                enemy.Life = 20;
            }

            foreach (Enemy_Bouncer enemy in levels[0].Enemy_Bouncer)
            {
                enemy.levelTiles = levelTilesGround;
                enemy.animTiles = levelTilesAnimated;
                enemy.levelWidth = levelWidth;
                enemy.levelHeight = levelHeight;
                enemy.RunAnimation.Texture = content.Load<Texture2D>("Sprites/Enemies/" + enemy.RunAnimation.TextureString);
                enemy.Position = GetBounds(enemy.PosX, enemy.PosY).GetBottomCenter();
                enemy.localBounds = new Rectangle(0, 0, enemy.RunAnimation.FrameWidth, enemy.RunAnimation.Height);
                enemy.sprite.tile = false;
                enemy.IsAlive = true;
                enemy.Life = 100;


            }

            // Chase-bouncers spawn at StartPosX and StartPosY, with PosX and PosY then zeroed.
            // Their first target is a random point inside the viewport, not the player.
            foreach (Enemy_ChaseBounce enemy in levels[0].Enemy_ChaseBounce)
            {
                enemy.levelTiles = levelTilesGround;
                enemy.animTiles = levelTilesAnimated;
                enemy.levelWidth = levelWidth;
                enemy.levelHeight = levelHeight;
                enemy.RunAnimation.Texture = content.Load<Texture2D>("Sprites/Enemies/" + enemy.RunAnimation.TextureString);
                enemy.Position = GetBounds(enemy.StartPosX, enemy.StartPosY).GetBottomCenter();
                enemy.PosX = 0;
                enemy.PosY = 0;
                enemy.rotation = 0;
                enemy.localBounds = new Rectangle(0, 0, enemy.RunAnimation.FrameWidth, enemy.RunAnimation.Height);
                enemy.sprite.tile = false;
                enemy.IsAlive = true;
                enemy.Life = 100;
                enemy.PlayerPosition = new Vector2(randomizer.Next(0, ScreenManager.GraphicsDevice.Viewport.Width), randomizer.Next(0, ScreenManager.GraphicsDevice.Viewport.Height));
                enemy.MaxX = ScreenManager.GraphicsDevice.Viewport.Width - enemy.RunAnimation.FrameWidth;
                enemy.MaxY = ScreenManager.GraphicsDevice.Viewport.Height - enemy.RunAnimation.Height;
                enemy.Direction = new Vector2(200.0f, 200.0f);
                enemy.Direction.Normalize();
            }

            foreach (Enemy_Circle enemy in levels[0].Enemy_Circle)
            {
                enemy.levelTiles = levelTilesGround;
                enemy.levelWidth = levelWidth;
                enemy.levelHeight = levelHeight;
                enemy.RunAnimation.Texture = content.Load<Texture2D>("Sprites/Enemies/" + enemy.RunAnimation.TextureString);
                enemy.Position = GetBounds(enemy.StartPosX, enemy.StartPosY).GetBottomCenter();
                enemy.PosX = 0;
                enemy.PosY = 0;
                enemy.rotation = 0;
                enemy.localBounds = new Rectangle(0, 0, enemy.RunAnimation.FrameWidth, enemy.RunAnimation.Height);
                enemy.sprite.tile = false;
                enemy.IsAlive = true;
                enemy.Life = 100;
            }

            // Black holes only need their texture, position and bounds. Their isInBlackHole flag
            // is cleared so a respawn does not begin while the player is held.
            foreach (Enemy_BlackHole enemy in levels[0].Enemy_BlackHole)
            {
                enemy.AnimationIdle.Texture = content.Load<Texture2D>("Sprites/Enemies/" + enemy.AnimationIdle.TextureString);
                enemy.Position = GetBounds(enemy.PosX, enemy.PosY).GetBottomCenter();
                enemy.localBounds = new Rectangle(0, 0, enemy.AnimationIdle.FrameWidth, enemy.AnimationIdle.Height);
                enemy.animationPlayer.tile = false;
                enemy.isInBlackHole = false;
            }

            // Fire takes PosX and PosY directly as its position, without the tile-to-pixel step
            // used for the other enemies.
            foreach (Fire enemy in levels[0].Fire)
            {
                enemy.Animation.Texture = content.Load<Texture2D>("Sprites/" + enemy.Animation.TextureString);
                enemy.Position.X = enemy.PosX;
                enemy.Position.Y = enemy.PosY;

                enemy.sprite.tile = true;
            }
        }

        /// <summary>
        /// Loads the song named by MusicString when it is not empty. Unless a boss info screen is
        /// pending, it plays that song from the start when it differs from the active one, but only
        /// while the screen is active or transitioning on. When the song is already active, it
        /// resumes it instead.
        /// </summary>
        private void LoadMusic()
        {
            if (levels[0].MusicString != "")
            {
                levels[0].Music = content.Load<Song>("Sound/Music/" + levels[0].MusicString);
            }

            if (!BossLevelInfoScreen)
            {

                if (MediaPlayer.Queue.ActiveSong != levels[0].Music)
                {
                    if (ScreenState == ScreenState.Active || ScreenState == ScreenState.TransitionOn)
                    {
                        MediaPlayer.Volume = Global.volumeMusic;
                        MediaPlayer.Play(levels[0].Music);
                        MediaPlayer.IsRepeating = true;
                    }
                }
                else
                {
                    MediaPlayer.Volume = Global.volumeMusic;
                    MediaPlayer.Resume();
                    MediaPlayer.IsRepeating = true;
                }
            }
        }

        /// <summary>
        /// Gives each background ten texture slots, all loaded from the background's TextureString.
        /// </summary>
        private void LoadBackgroundTextures()
        {
            foreach (Background background in levels[0].Background)
            {
               Texture2D[] textures = new Texture2D [10];

               for (int i = 0; i < 10; i++ )
               {
                   textures[i] = content.Load<Texture2D>("Backgrounds/" + background.TextureString);
               }

               background.Textures = textures;
            }
        }

        /// <summary>
        /// Bosses can only be fought with bullets, so boss stages give the player 200 ammo and
        /// other stages give none.
        /// </summary>
        public void LoadPlayer(int startX, int startY)
        {
            int ammo = 0;

            if (levels[0].BossStage)
            {
                ammo = 200;
            }
            else
            {
                ammo = 0;
            }

            // The player gets the ground and animated tile lists, the code breakers and the
            // chase-bouncers of levels[0] by reference, so it sees the current level's objects.
            player = new Player(content, levelTilesGround, levelTilesAnimated, levelHeight, levelWidth, null, levels[0].CodeBreaker, ammo, levels[0].Enemy_ChaseBounce, ControllingPlayer);
                
            // The player is placed at the bottom centre of a player-sized rectangle at the start
            // cell.
            Vector2 pos = GetBoundsPlayer(startX, startY).GetBottomCenter();

            player.Position = pos;
            if (Global.reverse == Global.Reverse.Reversed)
            {
                player.flip = SpriteEffects.FlipHorizontally | SpriteEffects.FlipVertically;
            }
            else
            {
                player.flip = SpriteEffects.FlipHorizontally;
            }
        }

        /// <summary>
        /// Parses four comma-separated layers of tile IDs, read row by row: layer 3 fills the
        /// animated grid, 2 the in-front grid, 1 the ground grid and 0 the behind grid. Each cell
        /// gets a Tile with its column and row, its ID and a collision type. The collision comes
        /// from the level's TileTexture, and is Passable when the ID has no entry there.
        /// </summary>
        void LoadTiles(Level level)
        {
            int x = 0;
            int y = 0;
            int tilePosX = 0;
            int tilePosY = 0;
            string data = string.Empty;
            
            int rows = level.Tilemap[0].Rows;
            int columns = level.Tilemap[0].Columns;

            // The lists are cleared, not replaced, because the player and the enemies hold
            // references to them.
            levelTilesAnimated.Clear();
            levelTilesInfront.Clear();
            levelTilesGround.Clear();
            levelTilesBehind.Clear();
 
            data = level.Tilemap[0].TilemapLayer[3].Data;
            // A trailing comma makes every value, the last one included, end at a comma, so the
            // same cut works for every cell.
            data += ",";

            string tile = string.Empty;

            // New grids of the current level's size. Each cell is filled below, so Draw finds a
            // Tile in every position.
            levelArray = new Tile[rows, columns];
            levelInFront = new Tile[rows, columns];
            levelBehindArray = new Tile[rows, columns];
            levelAnimated = new Tile[rows, columns];

                        
                        while (y < rows)
                        {
                            while (x < columns)
                            {
                                AnimationPlayer anim = new AnimationPlayer();
                                anim.tile = true;

                                // The value before the first comma is cut off. For example, data
                                // "5,0,12," gives tile "5" and leaves "0,12,".
                                tile = data.Substring(0, data.IndexOf(','));

                                data = data.Substring(data.IndexOf(',') + 1, data.Length - data.IndexOf(',') - 1);

                                Tile newAnimatedTile = new Tile();

                                // Convert.ToInt32 throws on text that is not a number. A layer
                                // with fewer values than rows times columns runs out of commas,
                                // and Substring then throws.
                                if (level.TileTexture.ContainsKey(Convert.ToInt32(tile)))
                                {
                                    newAnimatedTile.Id = Convert.ToInt32(tile);
                                    newAnimatedTile.Position = new Vector2(tilePosX, tilePosY);
                                    newAnimatedTile.Collision = level.TileTexture[Convert.ToInt32(tile)].Collision;
                                    newAnimatedTile.AniPlayer = anim;
                                    // Only the animated layer gives its tiles the TileTexture on
                                    // their animation player. Draw starts the animation again from
                                    // the level entry on every frame.
                                    newAnimatedTile.AniPlayer.TileTexture = level.TileTexture[Convert.ToInt32(tile)];
                                    levelTilesAnimated.Add(newAnimatedTile);
                                    levelAnimated[y, x] = newAnimatedTile;
                                }
                                else
                                {
                                    newAnimatedTile.Id = Convert.ToInt32(tile);
                                    newAnimatedTile.Position = new Vector2(tilePosX, tilePosY);
                                    newAnimatedTile.Collision = Global.TileCollision.Passable;
                                    newAnimatedTile.AniPlayer = anim;
                                    levelTilesAnimated.Add(newAnimatedTile);
                                    levelAnimated[y, x] = newAnimatedTile;
                                }

                                 
                               
                                // Position counts cells, not pixels. Draw multiplies it by the
                                // tile size.
                                tilePosX += 1;
                                ++x;
                            }

                            tilePosX = 0;
                            tilePosY += 1;
                            x = 0;
                            ++y;
                        }

                        // The in-front layer is parsed the same way as the animated layer, into
                        // levelTilesInfront and levelInFront.
                        data = level.Tilemap[0].TilemapLayer[2].Data;
                        data += ",";

                        y = 0;
                        x = 0;
                        tilePosX = 0;
                        tilePosY = 0;

                        while (y < rows)
                        {
                            while (x < columns)
                            {
                                AnimationPlayer anim = new AnimationPlayer();
                                anim.tile = true;

                                tile = data.Substring(0, data.IndexOf(','));

                                data = data.Substring(data.IndexOf(',') + 1, data.Length - data.IndexOf(',') - 1);

                                Tile newAnimatedTile = new Tile();

                                if (level.TileTexture.ContainsKey(Convert.ToInt32(tile)))
                                {
                                    newAnimatedTile.Id = Convert.ToInt32(tile);
                                    newAnimatedTile.Position = new Vector2(tilePosX, tilePosY);
                                    newAnimatedTile.Collision = level.TileTexture[Convert.ToInt32(tile)].Collision;
                                    newAnimatedTile.AniPlayer = anim;
                                    levelTilesInfront.Add(newAnimatedTile);
                                    levelInFront[y, x] = newAnimatedTile;
                                }
                                else
                                {
                                    newAnimatedTile.Id = Convert.ToInt32(tile);
                                    newAnimatedTile.Position = new Vector2(tilePosX, tilePosY);
                                    newAnimatedTile.Collision = Global.TileCollision.Passable;
                                    newAnimatedTile.AniPlayer = anim;
                                    levelTilesInfront.Add(newAnimatedTile);
                                    levelInFront[y, x] = newAnimatedTile;
                                }
                             

                                tilePosX += 1;
                                ++x;
                            }

                            tilePosX = 0;
                            tilePosY += 1;
                            x = 0;
                            ++y;
                        }

                        // The ground layer fills levelArray and levelTilesGround. Bullets,
                        // GetCollision and the entities that share the list read it.
                        data = level.Tilemap[0].TilemapLayer[1].Data;
                        data += ",";

                        y = 0;
                        x = 0;
                        tilePosX = 0;
                        tilePosY = 0;

                        while (y < rows)
                        {
                            while (x < columns)
                            {
                                AnimationPlayer anim = new AnimationPlayer();
                                anim.tile = true;

                                tile = data.Substring(0, data.IndexOf(','));

                                data = data.Substring(data.IndexOf(',') + 1, data.Length - data.IndexOf(',') - 1);

                                Tile newAnimatedTile = new Tile();

                                if (level.TileTexture.ContainsKey(Convert.ToInt32(tile)))
                                {
                                    newAnimatedTile.Id = Convert.ToInt32(tile);
                                    newAnimatedTile.Position = new Vector2(tilePosX, tilePosY);
                                    newAnimatedTile.Collision = level.TileTexture[Convert.ToInt32(tile)].Collision;
                                    newAnimatedTile.AniPlayer = anim;
                                    levelTilesGround.Add(newAnimatedTile);
                                    levelArray[y, x] = newAnimatedTile;
                                }
                                else
                                {
                                    newAnimatedTile.Id = Convert.ToInt32(tile);
                                    newAnimatedTile.Position = new Vector2(tilePosX, tilePosY);
                                    newAnimatedTile.Collision = Global.TileCollision.Passable;
                                    newAnimatedTile.AniPlayer = anim;
                                    levelTilesGround.Add(newAnimatedTile);
                                    levelArray[y, x] = newAnimatedTile;
                                }

                                

                               
                                tilePosX += 1;
                                ++x;
                            }

                            tilePosX = 0;
                            tilePosY += 1;
                            x = 0;
                            ++y;
                        }

                        // The behind layer is parsed last and is drawn first, under everything
                        // except the backgrounds, spikes and fire.
                        data = level.Tilemap[0].TilemapLayer[0].Data;
                        data += ",";

                        y = 0;
                        x = 0;
                        tilePosX = 0;
                        tilePosY = 0;

                        while (y < rows)
                        {
                            while (x < columns)
                            {
                                AnimationPlayer anim = new AnimationPlayer();
                                anim.tile = true;

                                tile = data.Substring(0, data.IndexOf(','));

                                data = data.Substring(data.IndexOf(',') + 1, data.Length - data.IndexOf(',') - 1);

                                Tile newAnimatedTile = new Tile();

                                if (level.TileTexture.ContainsKey(Convert.ToInt32(tile)))
                                {
                                    newAnimatedTile.Id = Convert.ToInt32(tile);
                                    newAnimatedTile.Position = new Vector2(tilePosX, tilePosY);
                                    newAnimatedTile.Collision = level.TileTexture[Convert.ToInt32(tile)].Collision;
                                    newAnimatedTile.AniPlayer = anim;
                                    levelTilesBehind.Add(newAnimatedTile);
                                    levelBehindArray[y, x] = newAnimatedTile;
                                }
                                else
                                {
                                    newAnimatedTile.Id = Convert.ToInt32(tile);
                                    newAnimatedTile.Position = new Vector2(tilePosX, tilePosY);
                                    newAnimatedTile.Collision = Global.TileCollision.Passable;
                                    newAnimatedTile.AniPlayer = anim;
                                    levelTilesBehind.Add(newAnimatedTile);
                                    levelBehindArray[y, x] = newAnimatedTile;
                                }

                              
                                tilePosX += 1;
                                ++x;
                            }

                            tilePosX = 0;
                            tilePosY += 1;
                            x = 0;
                            ++y;
                        }
        }
        #endregion
        #region Unloading

        /// <summary>
        /// Releases everything loaded through this screen's content manager, including the level
        /// assets.
        /// </summary>
        public override void UnloadContent()
        {
            content.Unload();
        }

        #endregion
        #region Update and HandleInput

        /// <summary>
        /// Runs only while the screen is active. It first handles the music delay after a boss info
        /// screen. With a dead player, only rumble and player physics advance. Otherwise the full
        /// frame step runs: timer, moves, zoom, player, enemies, bullets and particles. Ambient
        /// particles, code breakers and the door fade update in both cases.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (IsActive)
            {
                if (BossLevelInfoScreen)
                {
                    // Adds frame time in milliseconds. At about 16.7 ms per frame, the 1000 ms
                    // delay below ends after roughly 60 frames.
                    BossLevelInfoScreenTimer += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                }

                // Once the delay ends, the level's song starts if it is not already active, or the
                // active song resumes.
                if (BossLevelInfoScreenTimer >= 1000.0f)
                {
                    BossLevelInfoScreen = false;
                    BossLevelInfoScreenTimer = 0.0f;

                    if (MediaPlayer.Queue.ActiveSong != levels[0].Music)
                    {
                        if (ScreenState == ScreenState.Active || ScreenState == ScreenState.TransitionOn)
                        {
                            MediaPlayer.Volume = Global.volumeMusic;
                            MediaPlayer.Play(levels[0].Music);
                            MediaPlayer.IsRepeating = true;
                        }
                    }
                    else
                    {
                        MediaPlayer.Volume = Global.volumeMusic;
                        MediaPlayer.Resume();
                        MediaPlayer.IsRepeating = true;
                    }
                }

                if (player.IsAlive == false)
                {
                    // A dead player still falls and the pad still rumbles, but no enemies or
                    // bullets move.
                    forceFeedback.Update((float)gameTime.ElapsedGameTime.TotalSeconds);
                    this.player.ApplyPhysics(gameTime);
                }
                else
                {
                    TimeRemaining -= gameTime.ElapsedGameTime;
                    forceFeedback.Update((float)gameTime.ElapsedGameTime.TotalSeconds);

                    awardments.Update();

                    UpdateMoves(gameTime);


                    KeyboardState currentKeyboardState = Keyboard.GetState();

                    // Holding G or H changes the zoom by 0.05 on every frame, not once per press.
                    if (currentKeyboardState.IsKeyDown(Keys.G))
                    {
                        cam.IncrementZoom(0.05f);
                    }
                    if (currentKeyboardState.IsKeyDown(Keys.H))
                    {
                        cam.IncrementZoom(-0.05f);
                    }


                    // True if any black hole currently holds the player. The loop stops at the
                    // first one that does.
                    isInBlackHole = false;

                    foreach (Enemy_BlackHole enemyBH in levels[0].Enemy_BlackHole)
                    {
                        isInBlackHole = enemyBH.isInBlackHole;

                        if (isInBlackHole)
                        {
                            break;
                        }
                    }

                    if (!isInBlackHole)
                    {
                        this.player.Update(gameTime);
                    }

                    // If the player's top rises above -20, the player is pushed down 20 px and
                    // Global.reverse is set back to Normal.
                    if (this.player.BoundingRectangle.Top < -20)
                    {
                        Vector2 pos = player.Position;
                        pos.Y += 20;
                        player.Position = pos;

                        Global.reverse = Global.Reverse.Normal;
                    }

                    // Enemies update before the player's bullets, so enemy contact damage for this
                    // frame is applied before any boss killed by a shot in this frame is noticed.
                    UpdateEnemies(gameTime);

                    UpdateItems(gameTime);

                    UpdateBullets(gameTime);

                    // Skips the particle loop when no explosion is live.
                    if (particleList.Count > 0)
                    {
                        UpdateParticles(gameTime);
                    }
                }

                if (TimeRemaining < TimeSpan.Zero)
                    TimeRemaining = TimeSpan.Zero;

                particles.Update((float)gameTime.ElapsedGameTime.TotalSeconds);
                UpdateCodeBreakers(gameTime);

                if (!doorFade.Faded)
                {
                    doorFade.Update(gameTime);
                }

            }
        }

        /// <summary>
        /// Spawns the given number of particles at one point. Each particle picks its own random
        /// speed and direction.
        /// </summary>
        private void AddExplosion(Vector2 explosionPos, int numberOfParticles, float size, float maxAge, GameTime gameTime)
        {
            for (int i = 0; i < numberOfParticles; i++)
            {
                AddExplosionParticle(explosionPos, size, maxAge, gameTime);
            }
        }

        /// <summary>
        /// Speed is random in [0, size), the angle is a whole number of degrees from 0 to 359, and
        /// Direction is twice the rotated velocity. For example, size 150, NextDouble 0.5 and angle
        /// 90 give velocity (0, 75), Direction (0, 150) and Accelaration (0, -150).
        /// </summary>
        private void AddExplosionParticle(Vector2 explosionPos, float explosionSize, float maxAge, GameTime gameTime)
        {
            ParticleData particle = new ParticleData();

            particle.OrginalPosition = explosionPos;
            particle.Position = particle.OrginalPosition;

            particle.BirthTime = (float)gameTime.TotalGameTime.TotalMilliseconds;
            particle.MaxAge = maxAge;
            particle.Scaling = 0.25f;
            particle.ModColor = Color.White;

            float speed = (float)randomizer.NextDouble() * explosionSize;
            Vector2 velocity = new Vector2(speed, 0);

            float angle = MathHelper.ToRadians(randomizer.Next(360));

            velocity = Vector2.Transform(velocity, Matrix.CreateRotationZ(angle));
            particle.Direction = velocity * 2f;
            particle.Accelaration = -particle.Direction;

            particleList.Add(particle);
        }

        /// <summary>
        /// Walks the list from the end so RemoveAt does not shift entries that have not been
        /// visited yet. The position comes from p = 0.5·a·t² + d·t + p0, with t the relative age
        /// from 0 to 1.
        /// </summary>
        private void UpdateParticles(GameTime gameTime)
        {
            float time = (float)gameTime.TotalGameTime.TotalMilliseconds;

            for (int i = particleList.Count - 1; i >= 0; i--)
            {
                ParticleData particle = (ParticleData)particleList[i];

                float age = time - particle.BirthTime;

                if (age > particle.MaxAge)
                {
                    particleList.RemoveAt(i);
                }
                else
                {
                    float relAge = age / particle.MaxAge;

                    // The stored acceleration gains 5 on every update, so the downward pull
                    // depends on how many frames the particle has lived through.
                    particle.Accelaration.Y += 5f;

                    // For example, with t = 0.5, d = (0, 150) and a = (0, -150), the offset is
                    // -18.75 + 75 = 56.25 px below the spawn point.
                    particle.Position = 0.5f * particle.Accelaration * relAge * relAge + particle.Direction * relAge + particle.OrginalPosition;

                    float invAge = 1.0f - relAge;
                    // All four channels fall together, so the particle fades out fully at the end
                    // of its life.
                    particle.ModColor = new Color(new Vector4(invAge, invAge, invAge, invAge));


                    Vector2 partPos = particle.Position - particle.OrginalPosition;
                    float distance = partPos.Length();

                    // Scale is (50 + distance) / 200: 0.25 at spawn and 0.5 once the particle is
                    // 50 px away.
                    particle.Scaling = 50f + distance;
                    particle.Scaling /= 200;

                    particleList[i] = particle;
                }
            }
        }

        /// <summary>
        /// Reads the controlling player's keyboard and pad. Movement comes from the left stick with
        /// a 0.5 dead zone and is then overridden to a full ±1 by the d-pad, the stick directions
        /// or the arrow keys. Further on, it handles pause, facing, firing or growth, level advance
        /// and respawn, and finally stores this frame's states for press detection.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            // Reading ControllingPlayer.Value throws if the screen has no controlling player.
            int playerIndex = (int)ControllingPlayer.Value;
            KeyboardState keyboardState = input.CurrentKeyboardStates[playerIndex];
            GamePadState gamePadState = input.CurrentGamePadStates[playerIndex];

            if (player.IsAlive)
            {
                player.movementX = gamePadState.ThumbSticks.Left.X * 1.0f;
                player.movementY = gamePadState.ThumbSticks.Left.Y * 1.0f;

                // Stick values below 0.5 in size count as zero. For example, a tilt of 0.4 gives
                // no movement, and 0.6 gives 0.6.
                if (Math.Abs(player.movementX) < 0.5f)
                {
                    player.movementX = 0.0f;
                }

                if (Math.Abs(player.movementY) < 0.5f)
                {
                    player.movementY = 0.0f;
                }

                // Left is checked before right, so holding both moves left. Up is -1 on Y.
                if (gamePadState.IsButtonDown(Buttons.DPadLeft) || gamePadState.IsButtonDown(Buttons.LeftThumbstickLeft) || keyboardState.IsKeyDown(Keys.Left))
                {
                    player.movementX = -1.0f;
                }
                else if (gamePadState.IsButtonDown(Buttons.DPadRight) || gamePadState.IsButtonDown(Buttons.LeftThumbstickRight) || keyboardState.IsKeyDown(Keys.Right))
                {
                    player.movementX = 1.0f;
                }

                if (gamePadState.IsButtonDown(Buttons.DPadUp) || gamePadState.IsButtonDown(Buttons.LeftThumbstickUp) || keyboardState.IsKeyDown(Keys.Up))
                {
                    player.movementY = -1.0f;
                }
                else if (gamePadState.IsButtonDown(Buttons.DPadDown) || gamePadState.IsButtonDown(Buttons.LeftThumbstickDown) || keyboardState.IsKeyDown(Keys.Down))
                {
                    player.movementY = 1.0f;
                }

                // Fresh presses of H and J switch the debug rectangles on and off. H also zooms
                // out in Update while held.
                if (keyboardState.IsKeyDown(Keys.H) && previousKeyboardState.IsKeyUp(Keys.H))
                {
                    DrawBoundingRectangles = true;
                }
                if (keyboardState.IsKeyDown(Keys.J) && previousKeyboardState.IsKeyUp(Keys.J))
                {
                    DrawBoundingRectangles = false;
                }

                // Jumping is read as held on every frame, not as a single press.
                player.isJumping = gamePadState.IsButtonDown(Buttons.A) || keyboardState.IsKeyDown(Keys.Z);
            }


            // A pad that was connected earlier and is now unplugged opens the pause menu too.
            bool gamePadDisconnected = !gamePadState.IsConnected && input.GamePadWasConnected[playerIndex];
            if (input.IsPauseGame(ControllingPlayer) || gamePadDisconnected)
            {
                ScreenManager.AddScreen(new PauseMenuScreen(150, 400, ControllingPlayer.Value),ControllingPlayer);
            }
            else
            {
                // Facing is set by four separate checks. A later check wins, so left overrides
                // right, up and down when they are held together.
                if (gamePadState.IsButtonDown(Buttons.DPadUp) || gamePadState.IsButtonDown(Buttons.LeftThumbstickUp) || keyboardState.IsKeyDown(Keys.Up))
                {
                    player.Rotation = -1.57f;
                }

                if (gamePadState.IsButtonDown(Buttons.DPadDown) || gamePadState.IsButtonDown(Buttons.LeftThumbstickDown) || keyboardState.IsKeyDown(Keys.Down))
                {
                    player.Rotation = -4.71f;
                }

                if (gamePadState.IsButtonDown(Buttons.DPadRight) || gamePadState.IsButtonDown(Buttons.LeftThumbstickRight) || keyboardState.IsKeyDown(Keys.Right))
                {
                    player.Rotation = 0.0f;
                }

                if (gamePadState.IsButtonDown(Buttons.DPadLeft) || gamePadState.IsButtonDown(Buttons.LeftThumbstickLeft) || keyboardState.IsKeyDown(Keys.Left))
                {
                    player.Rotation = -3.14f;
                }

                if (player.IsAlive)
                {
                    // A fresh X or B press fires on boss stages. On other stages it adds 20 life
                    // instead, so growth comes from repeated presses.
                    if ((keyboardState.IsKeyDown(Keys.X) && previousKeyboardState.IsKeyUp(Keys.X)) || gamePadState.IsButtonDown(Buttons.B) && previousGamePadState.IsButtonUp(Buttons.B))
                    {
                        if (levels[0].BossStage)
                        {
                            FireBullet();
                        }
                        else
                        {
                            player.Life += 20;
                        }
                    }

                    if (!levels[0].BossStage)
                    {
                        // Reaching 200 life gives one Evolve step, plays a sound and sets life
                        // back to 0. That takes ten presses per step.
                        if (player.Life >= 200)
                        {
                            addCell.Play(Global.volumeEffects, 0.0f, 0.0f);
                            player.Evolve += 1;
                            player.EvolveAnimations();
                            player.Life = 0;
                        }

                        // When Evolve goes past 5, the sixth step ends the level. A boss-alert or
                        // level-info screen is pushed, growth is reset, and NextLevel is loaded at
                        // its start cell.
                        if (player.Evolve > 5)
                        {
                            evolve.Play(Global.volumeEffects, 0.0f, 0.0f);

                            if (levels[0].NextLevel == "Levels/BossStage1"
                                || levels[0].NextLevel == "Levels/BossStage2"
                                || levels[0].NextLevel == "Levels/BossStage3"
                                || levels[0].NextLevel == "Levels/BossStage4"
                                || levels[0].NextLevel == "Levels/BossStage5")
                            {
                                ScreenManager.AddScreen(new TextScreen(false, TextScreenMode.BossFight, "1", levels[0].Name, 150, 600), ControllingPlayer);
                                BossLevelInfoScreen = true;
                            }
                            else
                            {
                                ScreenManager.AddScreen(new TextScreen(false, TextScreenMode.LevelInfo, levels[0].Id, levels[0].Name, 150, 600), ControllingPlayer);
                            }

                            player.Evolve = 0;
                            player.EvolveAnimations();
                            player.Life = 0;
                            // The respawn cell is updated before loading, so a later death
                            // restarts the player in the new level.
                            localPlayerStartPosX = levels[0].StartX;
                            localPlayerStartPosY = levels[0].StartY;
                            LoadLevel(levels[0].NextLevel, levels[0].StartX, levels[0].StartY, Global.DoorDirection.Top, false);
                        }
                    }
                }
                // The keyboard A key must be a fresh press, but pad A counts while held. Either
                // one only acts while the player is dead.
                if ((keyboardState.IsKeyDown(Keys.A) && previousKeyboardState.IsKeyUp(Keys.A)) || gamePadState.IsButtonDown(Buttons.A))
                {
                    if (player.IsAlive == false)
                    {
                        if (Guide.IsTrialMode)
                        {
                            // Trial mode allows four lives. For example, DeathCount 1 leaves 3 and
                            // respawns the player. DeathCount 4 or more restarts the whole run
                            // from startSave.
                            if (4 - Global.DeathCount > 0)
                            {
                                // Respawn keeps the loaded level and its tiles, rebuilds the
                                // player at the saved cell, re-applies the level's reverse setting
                                // and resets every enemy.
                                Global.reverse = levels[0].Reverse;

                                LoadPlayer(localPlayerStartPosX, localPlayerStartPosY);

                                // The flip set by LoadPlayer is replaced here. A reversed level
                                // gets a vertical flip only.
                                if (Global.reverse == Global.Reverse.Reversed)
                                {
                                    player.flip = SpriteEffects.FlipVertically;
                                }
                                else
                                {
                                    player.flip = SpriteEffects.FlipHorizontally;
                                }

                                LoadEnemyValues();
                                LoadItemValues();
                            }
                            else
                            {
                                Global.DeathCount = 0;

                                gameSave = content.Load<GameSave>(this.startSave);
                                localLevel = gameSave.Level;
                                localPlayerStartPosX = gameSave.StartPosX;
                                localPlayerStartPosY = gameSave.StartPosY;
                                LoadLevel(localLevel, localPlayerStartPosX, localPlayerStartPosY, Global.DoorDirection.Left, true);
                            }
                        }
                        else
                        {
                            // Outside trial mode, Global.gameMode is the number of lives allowed.
                            // Lives left is gameMode minus DeathCount, as Draw shows.
                            if (Global.gameMode - Global.DeathCount > 0)
                            {
                                Global.reverse = levels[0].Reverse;

                                LoadPlayer(localPlayerStartPosX, localPlayerStartPosY);

                                if (Global.reverse == Global.Reverse.Reversed)
                                {
                                    player.flip = SpriteEffects.FlipVertically;
                                }
                                else
                                {
                                    player.flip = SpriteEffects.FlipHorizontally;
                                }

                                LoadEnemyValues();
                                LoadItemValues();
                            }
                            else
                            {
                                Global.DeathCount = 0;

                                gameSave = content.Load<GameSave>(this.startSave);
                                localLevel = gameSave.Level;
                                localPlayerStartPosX = gameSave.StartPosX;
                                localPlayerStartPosY = gameSave.StartPosY;
                                LoadLevel(localLevel, localPlayerStartPosX, localPlayerStartPosY, Global.DoorDirection.Left, true);
                            }
                        }
                    }
                }
            }

            // Stored at the end so the next call can tell a fresh press from a held key.
            previousKeyboardState = keyboardState;
            previousGamePadState = gamePadState;
        }

        void UpdateItems (GameTime gameTime)
        {
            Rectangle playerBounds = player.BoundingRectangle;
            double time = gameTime.ElapsedGameTime.TotalSeconds;
            float bottom = player.BoundingRectangle.Bottom;
        }

        /// <summary>
        /// Goes through each enemy type in turn: update it, then test it against the player.
        /// Touching a boss or a boss bullet costs life while any is left and kills only at zero or
        /// less. Cannon bullets cost 10. Spikes, chasers, bouncers, chase-bouncers, circles and
        /// fire kill on contact. Black holes pull the player in. A dead boss advances the level.
        /// </summary>
        void UpdateEnemies(GameTime gameTime)
        {
            foreach (Enemy_Boss enemy in levels[0].Enemy_Boss)
            {
                if (enemy.IsAlive)
                {
                    enemy.PlayerPosition = player.Position;
                    enemy.Update(gameTime);
                    Rectangle bounds = enemy.BoundingRectangle;
                    // hurtTime at zero or below is required, which gives the player a grace period
                    // after each hit.
                    if (bounds.Intersects(player.BoundingRectangle) && player.hurtTime <= 0)
                    {
                        player.isHurt = true;

                        forceFeedback.AddVibration(0.3f, 0.7f, 0.5f);

                        if (player.Life > 0)
                        {
                            // Boss contact costs 60. From 200 life that goes 140, 80, 20, -40, and
                            // the next contact after that kills.
                            player.Life -= 60;
                        }
                        else
                        {
                            OnPlayerKilled();
                        }
                    }

                    // Boss bullets are tested against the player first and moved afterwards. A
                    // bullet dies only when it leaves the visible area, so a hit does not remove
                    // it.
                    foreach (Bullet bullet in enemy.bullets)
                    {
                        if (bullet.alive)
                        {
                            Rectangle bounds2 = bullet.BoundingRectangle;
                            if (bounds2.Intersects(player.BoundingRectangle) && player.hurtTime <= 0)
                            {
                                player.isHurt = true;

                                forceFeedback.AddVibration(0.3f, 0.7f, 0.5f);

                                if (player.Life > 0)
                                {
                                    // A potato boss's bullets cost 60, and every other boss's
                                    // bullets cost 30.
                                    if (enemy.RunAnimation.TextureString == "potato")
                                    {
                                        player.Life -= 60;
                                    }
                                    else
                                    {
                                        player.Life -= 30;
                                    }
                                }
                                else
                                {
                                    OnPlayerKilled();
                                }
                            }


                            bullet.position += bullet.velocity;
                            if(!viewportRect.Contains(new Point((int)bullet.position.X, (int)bullet.position.Y)))
                            {
                                bullet.alive = false;
                            }
                            else
                            {
                                int left = (int)Math.Floor(this.cameraPositionXAxis / this.tileWidth);
                                int right = left + ScreenManager.GraphicsDevice.Viewport.Width / tileWidth;
                                right = Math.Min(right, ScreenManager.GraphicsDevice.Viewport.Width - 1);

                                int top = (int)Math.Floor(this.cameraPositionYAxis / this.tileHeight);
                                int bottom = top + ScreenManager.GraphicsDevice.Viewport.Height / tileHeight;
                                bottom = Math.Min(bottom, ScreenManager.GraphicsDevice.Viewport.Height - 1);
                                bottom += 1;
                            }
                        }
                    }
                }
                else
                {
                    // A boss whose life reached zero from player shots ends the stage here. The
                    // level advances the same way as after a full evolve in HandleInput.
                    bossDie.Play(Global.volumeEffects, 0.0f, 0.0f);

                    if (levels[0].NextLevel == "Levels/BossStage1"
                                            || levels[0].NextLevel == "Levels/BossStage2"
                                            || levels[0].NextLevel == "Levels/BossStage3"
                                            || levels[0].NextLevel == "Levels/BossStage4"
                                            || levels[0].NextLevel == "Levels/BossStage5")
                    {
                        ScreenManager.AddScreen(new TextScreen(false, TextScreenMode.BossFight, "1", levels[0].Name, 150, 600), ControllingPlayer);
                        BossLevelInfoScreen = true;
                    }
                    else
                    {
                        ScreenManager.AddScreen(new TextScreen(false, TextScreenMode.LevelInfo, levels[0].Id, levels[0].Name, 150, 600), ControllingPlayer);
                    }

                    player.Evolve = 0;
                    player.EvolveAnimations();
                    player.Life = 0;
                    localPlayerStartPosX = levels[0].StartX;
                    localPlayerStartPosY = levels[0].StartY;
                    LoadLevel(levels[0].NextLevel, levels[0].StartX, levels[0].StartY, Global.DoorDirection.Top, false);
                }
            }

            // Cannons always update and fire. They have no life and cannot be shot.
            foreach (Cannon enemy in levels[0].Cannon)
            {
                enemy.PlayerPosition = player.Position;
                enemy.Update(gameTime);

                foreach (Bullet bullet in enemy.bullets)
                {
                    if (bullet.alive)
                    {
                        Rectangle bounds = bullet.BoundingRectangle;
                        if (bounds.Intersects(player.BoundingRectangle) && player.hurtTime <= 0)
                        {
                            player.isHurt = true;

                            forceFeedback.AddVibration(0.3f, 0.7f, 0.5f);

                            if (player.Life > 0)
                            {
                                player.Life -= 10;
                            }
                            else
                            {
                                OnPlayerKilled();
                            }
                        }


                        bullet.position += bullet.velocity;
                        if (!viewportRect.Contains(new Point((int)bullet.position.X, (int)bullet.position.Y)))
                        {
                            bullet.alive = false;
                        }
                        else
                        {
                            int left = (int)Math.Floor(this.cameraPositionXAxis / this.tileWidth);
                            int right = left + ScreenManager.GraphicsDevice.Viewport.Width / tileWidth;
                            right = Math.Min(right, ScreenManager.GraphicsDevice.Viewport.Width - 1);

                            int top = (int)Math.Floor(this.cameraPositionYAxis / this.tileHeight);
                            int bottom = top + ScreenManager.GraphicsDevice.Viewport.Height / tileHeight;
                            bottom = Math.Min(bottom, ScreenManager.GraphicsDevice.Viewport.Height - 1);
                            bottom += 1;

                            for (int y = top; y < bottom; ++y)
                            {
                                for (int x = left; x <= right; ++x)
                                {
                                    // Tiles in the cannon's own row or column are skipped, so its
                                    // shots are not stopped at once by the cells around the
                                    // cannon.
                                    if (x < levels[0].Tilemap[0].Columns && y < levels[0].Tilemap[0].Rows && x != enemy.PosX && y != enemy.PosY)
                                    {
                                        Tile tile = levelArray[y, x];

                                        Rectangle bulletBounds = GetBounds((int)tile.Position.X, (int)tile.Position.Y);

                                        if (tile.Collision == Global.TileCollision.Impassable)
                                        {
                                            Vector2 depth;

                                            depth = bullet.BoundingRectangle.GetIntersectionDepth(bulletBounds);

                                            if (depth != Vector2.Zero)
                                            {
                                                bullet.alive = false;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Touching a spike kills immediately, with no hurtTime check.
            foreach (Enemy_Spike enemy in levels[0].Enemy_Spike)
            {
                enemy.Update(gameTime);

                Rectangle bounds2 = enemy.BoundingRectangle;
                if (bounds2.Intersects(player.BoundingRectangle))
                {
                    OnPlayerKilled();
                }

                Rectangle bounds1 = enemy.BoundingRectangle;
                // Both rectangles are placed at Y 0, so the test only compares horizontal spans.
                // The spike starts moving once the player is in a strip level with it, whatever
                // the height.
                Rectangle enemyRect = new Rectangle(bounds1.Center.X, 0, enemy.RunAnimation.FrameWidth, enemy.RunAnimation.Height);

                Rectangle bounds3 = player.BoundingRectangle;
                Rectangle playerRect = new Rectangle(bounds3.Center.X, 0, 20, 40);

                if (enemyRect.Intersects(playerRect))
                {
                    enemy.move = true;
                }
            }

            foreach (Enemy_Chaser enemy in levels[0].Enemy_Chaser)
            {

                if (enemy.IsAlive)
                {
                    // Chasers are given the player's position directly as their Update argument.
                    enemy.Update(player.Position);
                    Rectangle bounds = enemy.BoundingRectangle;
                    if (bounds.Intersects(player.BoundingRectangle) && (player.hurtTime <= 0))
                    {
                        player.isHurt = true;

                        forceFeedback.AddVibration(0.3f, 0.7f, 0.5f);

                        OnPlayerKilled();
                    }
                }
            }

            foreach (Enemy_Bouncer enemy in levels[0].Enemy_Bouncer)
            {
                enemy.Update(gameTime);

                Rectangle bounds = enemy.BoundingRectangle;

                if (bounds.Intersects(player.BoundingRectangle) && (player.hurtTime <= 0))
                {
                    player.isHurt = true;

                    forceFeedback.AddVibration(0.3f, 0.7f, 0.5f);

                    OnPlayerKilled();
                }


            }

            foreach (Enemy_ChaseBounce enemy in levels[0].Enemy_ChaseBounce)
            {
                enemy.PlayerPosition = player.Position;
                enemy.Update(gameTime);

                Rectangle bounds = enemy.BoundingRectangle;

                if (bounds.Intersects(player.BoundingRectangle) && (player.hurtTime <= 0))
                {
                    player.isHurt = true;

                    forceFeedback.AddVibration(0.3f, 0.7f, 0.5f);

                    OnPlayerKilled();
                }
            }

            foreach (Enemy_Circle enemy in levels[0].Enemy_Circle)
            {
                enemy.Update(gameTime);
                Rectangle bounds = enemy.BoundingRectangle;

                if (bounds.Intersects(player.BoundingRectangle) && (player.hurtTime <= 0))
                {
                    player.isHurt = true;

                    forceFeedback.AddVibration(0.3f, 0.7f, 0.5f);

                    OnPlayerKilled();
                }
            }

            // While overlapping, the black hole pulls the player 1 px per update toward its
            // position, using the unit vector from player to hole. Within 2 px of its position,
            // the player is killed.
            foreach (Enemy_BlackHole enemy in levels[0].Enemy_BlackHole)
            {
                Rectangle bounds = enemy.BoundingRectangle;

                if (bounds.Intersects(player.BoundingRectangle))
                {
                    enemy.isInBlackHole = true;
                    Vector2 enemyPlayerDistance = enemy.Position - player.Position;

                    if (2.0f > enemyPlayerDistance.Length())
                    {
                        forceFeedback.AddVibration(0.3f, 0.7f, 0.5f);

                        OnPlayerKilled();
                    }
                    else
                    {
                        enemyPlayerDistance.Normalize();

                        this.player.Position = this.player.Position + enemyPlayerDistance;
                    }
                }
                else
                {
                    enemy.isInBlackHole = false;
                }

            }


            // Fire kills on contact without checking hurtTime.
            foreach (Fire enemy in levels[0].Fire)
            {
                enemy.Update(gameTime);

                if (enemy.BoundingRectangle.Intersects(player.BoundingRectangle))
                {
                    forceFeedback.AddVibration(0.3f, 0.7f, 0.5f);

                    OnPlayerKilled();
                }
            }
        }

        /// <summary>
        /// Code breakers update on every active frame, even while the player is dead. UpdateMoves
        /// can open them.
        /// </summary>
        private void UpdateCodeBreakers(GameTime gameTime)
        {
            foreach (CodeBreaker codeBreaker in this.levels[0].CodeBreaker)
            {
                codeBreaker.Update(gameTime);
            }
        }

        /// <summary>
        /// Returns fixed dialogue for a few level asset names, and an empty string for any other
        /// name.
        /// </summary>
        private string LoadTextScreen(string level)
        {
            string text = string.Empty;

            if (level == "Levels/Level2_1")
            {
                text = "You made it. Mother of cubes is dead.\n";
                text += "This is just the beginning. You have\n";
                text += "a long journey ahead of you. May the\n";
                text += "best cell win!!!\n";
            }
            else if (level == "Levels/BossStage1")
            {
                text = "WARNING!!!\n";
                text += "Boss alert\n";
            }
            else if (level == "Levels/TheDeepCave_08")
            {
                text = "PI: At last. I had to make a big barf splash\n";
                text += "in there.\n\n";
                text += "YOU: Get together Pi. You need all your\n";
                text += "energy to go deeper.\n\n";
                text += "PI: I know, I know. It is just that I was\n";
                text += "really afraid in there.\n\n";
                text += "YOU: It is nothing to be afraid of. I will\n";
                text += "guide you. Come on!\n\n";
                text += "PI: Ok, let us go.";
            }
            else if (level == "Levels/TheDeepCave_21")
            {
                text = "PI: It is darker now. And what is that green\n";
                text += "light over there?\n\n";
                text += "YOU: I do not know.\n\n";
                text += "PI: This is really scary stuff.\n\n";
                text += "YOU: Try to jump in that light Pi.\n\n";
                text += "PI: Ok, let us go.";
            }
            else if (level == "Levels/TheDeepCave_61")
            {
                text = "PI: We must be at the bottom of the cave\n";
                text += "soon.\n\n";
                text += "YOU: Why do you think so Pi?.\n\n";
                text += "PI: My pants are burning. It is really warm\n";
                text += "down here.\n\n";
                text += "YOU: Yeah. I can smell some sausages\n";
                text += "burning.\n\n";
                text += "PI: You are funny. You keep me in a good\n";
                text += "mood.\n\n";
                text += "YOU: You will need it.\n\n";
                text += "PI: It will be tough.\nLet us go!";
            }
            return text;
        }

        /// <summary>
        /// Puts every spike back at rest with direction -1 before telling the player. It can run
        /// several times in one frame if the player touches several hazards.
        /// </summary>
        void OnPlayerKilled()
        {
            foreach (Enemy_Spike enemy in levels[0].Enemy_Spike)
            {
                enemy.move = false;
                enemy.direction = -1;
            }

            player.OnKilled(String.Empty);
        }
        #endregion
        #region Draw

        /// <summary>
        /// Draws in two batches. The world batch uses the camera and zoom matrix and draws
        /// backgrounds, spikes, fire, the four tile layers in back-to-front order, enemies, the
        /// player, bullets, the door fade and particles. The HUD batch has no matrix and draws text
        /// and health bars in screen pixels. ScrollCamera runs first, so the camera used for this
        /// frame also updates viewportRect for the next update.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            this.ScreenManager.GraphicsDevice.Clear(ClearOptions.Target, Color.Black, 0, 0);

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            
            ScrollCamera(spriteBatch.GraphicsDevice.Viewport);
            // Shifts the world by the negative camera position, then scales by the zoom, so zoom
            // is applied after the view has moved.
            Matrix translation = Matrix.CreateTranslation(-cameraPositionXAxis, -cameraPositionYAxis, 0) * Matrix.CreateScale(cam.Zoom);
            // Immediate mode draws sprites in call order, so the order of calls below sets the
            // layering. PointClamp keeps pixel art sharp when scaled.
            spriteBatch.Begin
            (
                    SpriteSortMode.Immediate,
                    BlendState.AlphaBlend,
                    SamplerState.PointClamp,
                    null, null, null, translation
            );

            for (int i = 0; i <= levels[0].Background.Count - 1; ++i)
            {
                levels[0].Background[i].Draw(spriteBatch, cameraPositionXAxis, cameraPositionYAxis, levels[0].Background[i].DrawHorizontal);
            }

            // Same visible cell window as in UpdateBullets. For example, a camera at (400, 120)
            // with 40 px tiles starts at column 10, row 3.
            int left = (int)Math.Floor(this.cameraPositionXAxis / this.tileWidth);

            int right = left + spriteBatch.GraphicsDevice.Viewport.Width / tileWidth;
            right = Math.Min(right, spriteBatch.GraphicsDevice.Viewport.Width - 1);

            int top = (int)Math.Floor(this.cameraPositionYAxis / this.tileHeight);
            int bottom = top + spriteBatch.GraphicsDevice.Viewport.Height / tileHeight;
            bottom = Math.Min(bottom, spriteBatch.GraphicsDevice.Viewport.Height - 1);
            bottom += 1;

            // Spikes and fire are drawn before the tile layers, so tiles in any layer cover them.
            foreach (Enemy_Spike enemy in levels[0].Enemy_Spike)
            {
                enemy.Draw(gameTime, spriteBatch);

                #region Debug

                if (DrawBoundingRectangles)
                {
                    spriteBatch.Draw(this.BoundingTexture, enemy.BoundingRectangle, new Color(250, 100, 100, 100));
                }

                #endregion
            }

            foreach (Fire enemy in levels[0].Fire)
            {
                enemy.Draw(gameTime, spriteBatch);
            }


            // The behind layer uses each texture's own size. A tile at column 5 with a 40 px wide
            // texture at scale 2 is drawn at X 400.
            for (int y = top; y < bottom; ++y)
            {
                for (int x = left; x <= right; ++x)
                {
                    if (x < levels[0].Tilemap[0].Columns && y < levels[0].Tilemap[0].Rows)
                    {
                        Tile tile = levelBehindArray[y, x];

                        if (levels[0].TileTexture.ContainsKey(tile.Id))
                        {
                            spriteBatch.Draw(levels[0].TileTexture[tile.Id].Texture, new Vector2(tile.Position.X * (levels[0].TileTexture[tile.Id].Width * Global.Scale), tile.Position.Y * (levels[0].TileTexture[tile.Id].Height * Global.Scale)), new Rectangle(levels[0].TileTexture[tile.Id].PosX, levels[0].TileTexture[tile.Id].PosY, levels[0].TileTexture[tile.Id].Width, levels[0].TileTexture[tile.Id].Height), Color.White, 0.0f, new Vector2(0, 0), new Vector2(Global.Scale, Global.Scale), SpriteEffects.None, 0.0f);
                        }
                    }
                }
            }

            for (int y = top; y < bottom; ++y)
            {
                for (int x = left; x <= right; ++x)
                {
                    if (x < levels[0].Tilemap[0].Columns && y < levels[0].Tilemap[0].Rows)
                    {
                        Tile tile = levelArray[y, x];

                        if (levels[0].TileTexture.ContainsKey(tile.Id))
                        {
                            spriteBatch.Draw(levels[0].TileTexture[tile.Id].Texture, new Vector2(tile.Position.X * (levels[0].TileTexture[tile.Id].Width * Global.Scale), tile.Position.Y * (levels[0].TileTexture[tile.Id].Height * Global.Scale)), new Rectangle(levels[0].TileTexture[tile.Id].PosX, levels[0].TileTexture[tile.Id].PosY, levels[0].TileTexture[tile.Id].Width, levels[0].TileTexture[tile.Id].Height), Color.White, 0.0f, new Vector2(0, 0), new Vector2(Global.Scale, Global.Scale), SpriteEffects.None, 0.0f);
                        }
                    }
                }
            }

            for (int y = top; y < bottom; ++y)
            {
                for (int x = left; x <= right; ++x)
                {
                    if (x < levels[0].Tilemap[0].Columns && y < levels[0].Tilemap[0].Rows)
                    {
                        Tile tile = levelInFront[y, x];

                        if (levels[0].TileTexture.ContainsKey(tile.Id))
                        {
                            spriteBatch.Draw(levels[0].TileTexture[tile.Id].Texture, new Vector2(tile.Position.X * (levels[0].TileTexture[tile.Id].Width * Global.Scale), tile.Position.Y * (levels[0].TileTexture[tile.Id].Height * Global.Scale)), new Rectangle(levels[0].TileTexture[tile.Id].PosX, levels[0].TileTexture[tile.Id].PosY, levels[0].TileTexture[tile.Id].Width, levels[0].TileTexture[tile.Id].Height), Color.White, 0.0f, new Vector2(0, 0), new Vector2(Global.Scale, Global.Scale), SpriteEffects.None, 0.0f);
                        }
                    }
                }
            }

            // Animated tiles are positioned with tileWidth and tileHeight, and start their
            // animation from the level's entry on every draw.
            for (int y = top; y < bottom; ++y)
            {
                for (int x = left; x <= right; ++x)
                {
                    if (x < levels[0].Tilemap[0].Columns && y < levels[0].Tilemap[0].Rows)
                    {
                        Tile tile = levelAnimated[y, x];

                        if (levels[0].TileTexture.ContainsKey(tile.Id))
                        {
                            tile.AniPlayer.PlayAnimation(levels[0].TileTexture[tile.Id]);
                            tile.AniPlayer.Draw(gameTime, spriteBatch, new Vector2(tile.Position.X * tileWidth, tile.Position.Y * tileHeight), SpriteEffects.None, 0.0f, Color.White, Global.Scale);
                        }
                    }
                }
            }

           

            foreach (Enemy_Chaser enemy in levels[0].Enemy_Chaser)
            {
                enemy.Draw(gameTime, spriteBatch);
            }

           


            // The player is drawn after every tile layer, so in-front tiles do not hide it.
            player.Draw(gameTime, spriteBatch);
            #region Debug

            if (DrawBoundingRectangles)
            {
                spriteBatch.Draw(this.BoundingTexture, player.BoundingRectangle, new Color(250, 100, 100, 100));
            }

            #endregion
           

            foreach (Enemy_BlackHole enemy in levels[0].Enemy_BlackHole)
            {
                enemy.Draw(gameTime, spriteBatch);
                #region Debug

                if (DrawBoundingRectangles)
                {
                    spriteBatch.Draw(this.BoundingTexture, enemy.BoundingRectangle, new Color(250, 100, 100, 100));
                }

                #endregion
            }

            foreach (Enemy_ChaseBounce enemy in levels[0].Enemy_ChaseBounce)
            {
                enemy.Draw(gameTime, spriteBatch);
            }

            foreach (Enemy_Circle enemy in levels[0].Enemy_Circle)
            {
                enemy.Draw(gameTime, spriteBatch);
            }

            foreach (Enemy_Bouncer enemy in levels[0].Enemy_Bouncer)
            {
                enemy.Draw(gameTime, spriteBatch);
            }

            foreach (Enemy_Boss enemy in levels[0].Enemy_Boss)
            {
                enemy.Draw(gameTime, spriteBatch);

                foreach (Bullet bullet in enemy.bullets)
                {
                    if (bullet.alive)
                    {
                        bullet.AniPlayer.PlayAnimation(bullet.bulletFireAnimation);
                        bullet.AniPlayer.Draw(gameTime, spriteBatch, bullet.position, SpriteEffects.None, bullet.rotation, Color.White, Global.Scale);

                        #region Debug

                        if (DrawBoundingRectangles)
                        {
                            spriteBatch.Draw(this.BoundingTexture, bullet.BoundingRectangle, new Color(250, 100, 100, 100));
                        }

                        #endregion
                    }
                }

                #region Debug

                if (DrawBoundingRectangles)
                {
                    spriteBatch.Draw(this.BoundingTexture, enemy.BoundingRectangle, new Color(250, 100, 100, 100));
                }

                #endregion
            }

            foreach (Cannon enemy in levels[0].Cannon)
            {
                enemy.Draw(gameTime, spriteBatch);

                foreach (Bullet bullet in enemy.bullets)
                {
                    if (bullet.alive)
                    {
                        bullet.AniPlayer.PlayAnimation(bullet.bulletFireAnimation);
                        bullet.AniPlayer.Draw(gameTime, spriteBatch, bullet.position, SpriteEffects.None, bullet.rotation, Color.White, Global.Scale);

                        #region Debug

                        if (DrawBoundingRectangles)
                        {
                            spriteBatch.Draw(this.BoundingTexture, bullet.BoundingRectangle, new Color(250, 100, 100, 100));
                        }

                        #endregion
                    }
                }

                #region Debug

                if (DrawBoundingRectangles)
                {
                    spriteBatch.Draw(this.BoundingTexture, enemy.BoundingRectangle, new Color(250, 100, 100, 100));
                }

                #endregion
            }

            foreach (Bullet bullet in this.bulletsGun)
            {
                if (bullet.alive)
                {
                    bullet.AniPlayer.PlayAnimation(bullet.bulletFireAnimation);
                    bullet.AniPlayer.Draw(gameTime, spriteBatch, bullet.position, SpriteEffects.None, bullet.rotation, Color.White, Global.Scale);

                    #region Debug

                    if (DrawBoundingRectangles)
                    {
                        spriteBatch.Draw(this.BoundingTexture, bullet.BoundingRectangle, new Color(250, 100, 100, 100));
                    }

                    #endregion
                }
            }  

            // The fade is drawn at the camera position with the fixed back-buffer size while it is
            // fading.
            if (doorFade.Faded == false)
            {
                doorFade.Draw(spriteBatch, (int)cameraPositionXAxis, (int)cameraPositionYAxis, BackBufferWidth, BackBufferHeight);
            }

            particles.Draw(spriteBatch, gameTime);
            
            // Each particle is rotated by its list index, about a (20, 20) origin, at its computed
            // scale and fading colour.
            for (int i = 0; i < particleList.Count; i++)
            {
                ParticleData particle = (ParticleData)particleList[i];
                spriteBatch.Draw(particleTexture, particle.Position, null, particle.ModColor, i, new Vector2(20), particle.Scaling, SpriteEffects.None, 1);
            }

            spriteBatch.End();
            // Second batch without a transform, so HUD positions are in screen pixels and ignore
            // the camera and zoom.
            spriteBatch.Begin
            (
                    SpriteSortMode.Immediate,
                    BlendState.AlphaBlend,
                    SamplerState.PointClamp,
                    null, null
            );

            #region DrawText

            string level = "Level: " + levels[0].Name;
            string lives = "Lives left";
            Color energyColor = new Color(255, 255, 255, 200);

            spriteBatch.DrawString(fontSmall, "Energy", new Vector2(80, 47), energyColor);
            spriteBatch.DrawString(fontSmall, level, new Vector2(80, 87), energyColor);

            // While the player is dead, a spinning icon appears at the screen centre with the
            // lives left, or GAME OVER when none remain. The limits are the same as in
            // HandleInput.
            if (player.IsAlive == false)
            {
                scullPlayer.PlayAnimation(scullTexture);
                scullPlayer.Draw(gameTime, spriteBatch, new Vector2(640, 400), SpriteEffects.None, 0.0f, Global.normalColor, 1);

                // Half the measured width is subtracted so the text is centred on X 640.
                Vector2 lpos = fontDeathCount.MeasureString(lives);
                Vector2 pos = new Vector2(640, 450) - new Vector2(lpos.X / 2, 0);

                if (Guide.IsTrialMode)
                {
                    if (4 - Global.DeathCount > 0)
                    {
                        spriteBatch.DrawString(fontDeathCount, lives, pos, Color.White);
                        spriteBatch.DrawString(fontDeathCount, (4 - Global.DeathCount).ToString(), new Vector2(590, 550), Color.White);
                    }
                    else
                    {
                        Vector2 gameOver = fontDeathCount.MeasureString("GAME OVER");
                        pos = new Vector2(640, 450) - new Vector2(gameOver.X / 2, 0);

                        spriteBatch.DrawString(fontDeathCount, "GAME OVER", pos, Color.White);
                    }
                }
                else if (Global.gameMode - Global.DeathCount > 0)
                {
                    spriteBatch.DrawString(fontDeathCount, lives, pos, Color.White);
                    spriteBatch.DrawString(fontDeathCount, (Global.gameMode - Global.DeathCount).ToString(), new Vector2(590, 550), Color.White);
                }
                else
                {
                    Vector2 gameOver = fontDeathCount.MeasureString("GAME OVER");
                    pos = new Vector2(640, 450) - new Vector2(gameOver.X / 2, 0);

                    spriteBatch.DrawString(fontDeathCount, "GAME OVER", pos, Color.White);
                }
            }

            // Prints the name of every move performed so far at that move's own screen position.
            if (playerUnlockedMoves != null)
            {
                foreach (Move move in playerUnlockedMoves)
                {
                    if (move != null)
                    {
                        spriteBatch.DrawString(fontHUD, move.Name, new Vector2(move.PosX, move.PosY), energyColor);
                    }
                }
            }

            bool testAwardment = awardments.CompleteKonamiCode;

            // The player's health fill is Life - 1 pixels wide. 200 life shows 199 px, and growth
            // empties the bar back to zero.
            spriteBatch.Draw(h1, new Vector2(250, 50), Color.White);
            spriteBatch.Draw(h2, new Vector2(256, 56), Color.White);
            spriteBatch.Draw(h3, new Vector2(256, 56), new Rectangle(0, 0, player.Life - 1, h3.Height), Color.White);

            if (levels[0].BossStage)
            {
                // Boss stages read the first boss for the second health bar, so a boss stage needs
                // at least one Enemy_Boss.
                Enemy_Boss Boss = levels[0].Enemy_Boss[0];
                spriteBatch.DrawString(fontSmall, "BOSS", new Vector2(80, 647), energyColor);
                spriteBatch.Draw(h1, new Vector2(250, 650), Color.White);
                spriteBatch.Draw(h2, new Vector2(256, 656), Color.White);
                spriteBatch.Draw(hblue, new Vector2(256, 656), new Rectangle(0, 0, Boss.Life - 1, h3.Height), Color.White);
            }

            spriteBatch.End();

            #endregion


            // During screen transitions the whole back buffer is darkened as the transition alpha
            // changes.
            if (TransitionPosition > 0)
            {
                this.ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
            }

        }
        #endregion
        #region Camera

        /// <summary>
        /// With WindowSize 0.5, the left and right margins meet at the view's centre, so the camera
        /// follows the player to keep it centred. For example, with a 1280 px view, camera X 0 and
        /// player X 800, both margins are 640, so the camera moves 160 and the player sits at the
        /// centre. The result is clamped to the level: 100 tiles of 40 px minus 1280 gives a
        /// largest X of 2720.
        /// </summary>
        void ScrollCamera(Viewport viewport)
        {
            #region Camera

            const float WindowSize = 0.5f;

            float marginWidth = viewport.Width * WindowSize;
            float marginLeft = cameraPositionXAxis + marginWidth;
            float marginRight = cameraPositionXAxis + viewport.Width - marginWidth;

            float marginTop = cameraPositionYAxis + viewport.Height * WindowSize;
            float marginBottom = cameraPositionYAxis + viewport.Height - viewport.Height * WindowSize;

            float cameraMovementX = 0.0f;
            if (player.Position.X < marginLeft)
                cameraMovementX = player.Position.X - marginLeft;
            else if (player.Position.X > marginRight) cameraMovementX = player.Position.X - marginRight;

            float cameraMovementY = 0.0f;
            if (player.Position.Y < marginTop) cameraMovementY = player.Position.Y - marginTop;
            else if (player.Position.Y > marginBottom)
                cameraMovementY = player.Position.Y - marginBottom;

            float maxCameraPositionX = tileWidth * levelWidth - viewport.Width;
            float maxCameraPositionY = tileHeight * levelHeight - viewport.Height;

            cameraPositionXAxis = MathHelper.Clamp(cameraPositionXAxis + cameraMovementX, 0.0f, maxCameraPositionX);
            cameraPositionYAxis = MathHelper.Clamp(cameraPositionYAxis + cameraMovementY, 0.0f, maxCameraPositionY);

            // Published as globals so code outside this screen can read the camera position.
            Global.cameraX = cameraPositionXAxis;
            Global.cameraY = cameraPositionYAxis;
            // Keeps the bullet culling rectangle on the visible world area for the next update.
            viewportRect.X = (int)cameraPositionXAxis;
            viewportRect.Y = (int)cameraPositionYAxis;

            #endregion
        }

        #endregion

        #region Returns

        /// <summary>
        /// Converts a tile cell to a pixel rectangle. For example, cell (3, 2) with 40 px tiles
        /// gives (120, 80, 40, 40).
        /// </summary>
        public Rectangle GetBounds(int x, int y)
        {
            return new Rectangle(x * tileWidth, y * tileHeight, tileWidth, tileHeight);
        }

        /// <summary>
        /// Same cell-to-pixel step, but sized to the player, so player must already exist.
        /// </summary>
        public Rectangle GetBoundsPlayer(int x, int y)
        {
            return new Rectangle(x * tileWidth, y * tileHeight, player.playerWidth, player.playerHeight);
        }

        /// <summary>
        /// Cells left or right of the level count as Impassable walls, and cells above or below
        /// count as Passable. Inside the level, it scans the ground tile list for a matching column
        /// and row, costing up to rows times columns comparisons per call. A cell with no tile is
        /// Passable.
        /// </summary>
        public Global.TileCollision GetCollision(int x, int y)
        {
            if (x < 0 || x >= levelWidth)
                return Global.TileCollision.Impassable;
            if (y < 0 || y >= levelHeight)
                return Global.TileCollision.Passable;

            foreach (Tile tile in levelTilesGround)
            {
                if (tile.Position.X == x && tile.Position.Y == y)
                {
                    return tile.Collision;
                }
            }

            return Global.TileCollision.Passable;
        }

        #endregion
    }
}
