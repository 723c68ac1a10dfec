using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace TheDeepCave2
{
    /// <summary>
    /// Rumbles a player's pad: each motor runs at the strongest of the requests still running.
    /// </summary>
    class ForceFeedbackManager
    {
        private PlayerIndex playerIndex;
        private List<Vibration> vibrations = new List<Vibration>();

        public ForceFeedbackManager(PlayerIndex playerIndex)
        {
            this.playerIndex = playerIndex;
        }

        /// <summary>
        /// Starts a request at once; duration is in seconds.
        /// </summary>
        public void AddVibration(float leftMotor, float rightMotor, float duration)
        {
            vibrations.Add(new Vibration(leftMotor, rightMotor, duration * 1000.0f));
            GamePad.SetVibration(playerIndex, leftMotor, rightMotor);
        }

        /// <summary>
        /// Counts the requests down by elapsed seconds and drops the finished ones.
        /// </summary>
        public void Update(float elapsed)
        {
            float leftMotor = 0.0f;
            float rightMotor = 0.0f;

            for (int i = vibrations.Count - 1; i >= 0; i--)
            {
                Vibration vibration = vibrations[i];
                vibration.MSLeft -= elapsed * 1000.0f;

                if (vibration.MSLeft <= 0)
                {
                    vibrations.RemoveAt(i);
                }
                else
                {
                    leftMotor = MathHelper.Max(leftMotor, vibration.LeftMotor);
                    rightMotor = MathHelper.Max(rightMotor, vibration.RightMotor);
                }
            }

            GamePad.SetVibration(playerIndex, leftMotor, rightMotor);
        }
    }
}
