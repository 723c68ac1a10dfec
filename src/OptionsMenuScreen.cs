using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace TheDeepCave2
{
    /// <summary>
    /// The options screen lets the player change the difficulty
    /// and the music and effect volumes.
    /// </summary>
    class OptionsMenuScreen : MenuScreen
    {
        #region Fields
        private MenuEntry volumeMenuEntry;
        private MenuEntry effectVolumeMenuEntry;
        private MenuEntry modeEntry;

        /// <summary>
        /// Static, so the chosen indexes survive between visits to this screen.
        /// </summary>
        private static float[] volumes = { 0.1f, 0.2f, 0.3f, 0.4f, 0.5f, 0.6f, 0.7f, 0.8f, 0.9f, 1.0f };
        static float[] effectVolumes = { 0.1f, 0.2f, 0.3f, 0.4f, 0.5f, 0.6f, 0.7f, 0.8f, 0.9f, 1.0f };
        /// <summary>
        /// modes and modesStr are matched by index, so their order must stay the same: "Easy"
        /// writes 20, "Normal" 5, "Hard" 100.
        /// </summary>
        static int[] modes = { 20, 5, 100 };
        static String[] modesStr = { "Easy", "Normal", "Hard" };
        static int currentEffectVolume = 9;
        /// <summary>
        /// Global values are written only when an entry is selected, not when the screen is built.
        /// </summary>
        static int currentVolume = 9;
        static int currentMode = 0;
        #endregion

        #region Initialization

        /// <summary>
        /// Constructor fills in the menu contents.
        /// </summary>
        public OptionsMenuScreen(int xPos, int yPos)
            : base("", xPos, yPos)
        {
            // Create our menu entries.
            volumeMenuEntry = new MenuEntry(string.Empty);
            effectVolumeMenuEntry = new MenuEntry(string.Empty);
            modeEntry = new MenuEntry(string.Empty);
            // Must come after the three entries are created, because it sets their Text.
            SetMenuEntryText();
            MenuEntry backMenuEntry = new MenuEntry("Back");

            // Hook up menu event handlers.
            volumeMenuEntry.Selected += VolumeMenuEntrySelected;
            effectVolumeMenuEntry.Selected += EffectVolumeMenuEntrySelected;
            backMenuEntry.Selected += OnCancel;
            modeEntry.Selected += ModeMenuEntrySelected;

            // Add entries to the menu.
            MenuEntries.Add(modeEntry);
            MenuEntries.Add(volumeMenuEntry);
            MenuEntries.Add(effectVolumeMenuEntry);
            MenuEntries.Add(backMenuEntry);
        }

        /// <summary>
        /// Fills in the latest values for the options screen menu text.
        /// </summary>
        void SetMenuEntryText()
        {
            volumeMenuEntry.Text = "Music: " + (volumes[currentVolume] * 100f).ToString();
            effectVolumeMenuEntry.Text = "Effect: " + (effectVolumes[currentEffectVolume] * 100f).ToString();
            modeEntry.Text = "Mode: " + modesStr[currentMode];
        }

        #endregion

        #region Handle Input

        /// <summary>
        /// Volume menu entry selected.
        /// </summary>
        void VolumeMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Wraps around: from index 9 (1.0) the next press gives index 0 (0.1), so the volume
            // never reaches zero.
            currentVolume = (currentVolume + 1) % volumes.Length;
            Global.volumeMusic = volumes[currentVolume];
            SetMenuEntryText();
        }

        /// <summary>
        /// Mode entry selected.
        /// </summary>
        void ModeMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            currentMode = (currentMode + 1) % modes.Length;
            Global.gameMode = modes[currentMode];
            SetMenuEntryText();
        }

        /// <summary>
        /// Effect volume menu entry selected.
        /// </summary>
        void EffectVolumeMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            currentEffectVolume = (currentEffectVolume + 1) % effectVolumes.Length;
            Global.volumeEffects = effectVolumes[currentEffectVolume];
            SetMenuEntryText();
        }


        #endregion
    }
}
