using Microsoft.Xna.Framework;

namespace TheDeepCave2
{
    /// <summary>
    /// Settings and state shared by the screens, the level content and the player.
    /// </summary>
    public static class Global
    {
        public enum Reverse
        {
            Normal = 1,
            Reversed = -1
        }

        public enum DoorDirection
        {
            Left,
            Top
        }

        public enum TileCollision
        {
            Passable,
            Impassable
        }

        public enum ParticleChoice
        {
            Tea,
            RottenSeashell,
            MutatedPotato,
            Spide,
            Cancer
        }

        // The options screen starts at index 9 of its volumes and at "Easy".
        public static float volumeMusic = 1.0f;
        public static float volumeEffects = 1.0f;
        /// <summary>
        /// The number of deaths allowed outside the trial.
        /// </summary>
        public static int gameMode = 20;
        public static int DeathCount = 0;
        /// <summary>
        /// Multiplies the 40 px base tile size and every sprite.
        /// </summary>
        public static int Scale = 1;
        /// <summary>
        /// Multiplies gravity; Reversed makes the cell fall upward.
        /// </summary>
        public static Reverse reverse = Reverse.Normal;
        public static float cameraX;
        public static float cameraY;
        public static Color normalColor = Color.White;
        public static SharedSaveDevice sharedSaveDevice;
    }
}
