using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace TheDeepCave2
{
    /// <summary>
    /// Remembers the last buttons a player pressed, for MoveList to match against hidden moves.
    /// The keyboard counts too: the arrows are the d-pad, Z is A and X is B, as in play.
    /// </summary>
    class InputManager
    {
        /// <summary>
        /// A pause longer than this between two presses starts a new sequence.
        /// </summary>
        private static readonly TimeSpan BufferTimeOut = TimeSpan.FromSeconds(0.5);

        private static readonly Dictionary<Buttons, Keys> ButtonKeys = new Dictionary<Buttons, Keys>
        {
            { Buttons.DPadUp, Keys.Up },
            { Buttons.DPadDown, Keys.Down },
            { Buttons.DPadLeft, Keys.Left },
            { Buttons.DPadRight, Keys.Right },
            { Buttons.A, Keys.Z },
            { Buttons.B, Keys.X },
        };

        /// <summary>
        /// The presses, oldest first, at most bufferSize of them.
        /// </summary>
        public readonly List<Buttons> Buffer = new List<Buttons>();

        private PlayerIndex playerIndex;
        private int bufferSize;
        private TimeSpan lastPressTime;
        private GamePadState previousGamePadState;
        private KeyboardState previousKeyboardState;

        public InputManager(PlayerIndex playerIndex, int bufferSize)
        {
            this.playerIndex = playerIndex;
            this.bufferSize = bufferSize;
        }

        public void Update(GameTime gameTime)
        {
            GamePadState gamePadState = GamePad.GetState(playerIndex);
            KeyboardState keyboardState = Keyboard.GetState();

            if (gameTime.TotalGameTime - lastPressTime > BufferTimeOut)
                Buffer.Clear();

            foreach (KeyValuePair<Buttons, Keys> buttonKey in ButtonKeys)
            {
                bool isDown = gamePadState.IsButtonDown(buttonKey.Key) || keyboardState.IsKeyDown(buttonKey.Value);
                bool wasDown = previousGamePadState.IsButtonDown(buttonKey.Key) || previousKeyboardState.IsKeyDown(buttonKey.Value);

                if (isDown && !wasDown)
                {
                    Buffer.Add(buttonKey.Key);
                    lastPressTime = gameTime.TotalGameTime;

                    if (Buffer.Count > bufferSize)
                        Buffer.RemoveAt(0);
                }
            }

            previousGamePadState = gamePadState;
            previousKeyboardState = keyboardState;
        }
    }
}
