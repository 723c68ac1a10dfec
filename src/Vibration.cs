/*
 * Holds one rumble request: the strength for each of the two motors and the milliseconds it has
 * left, all settable so a caller can count the time down.
 */
using Microsoft.Xna.Framework;

namespace TheDeepCave2
{
    public class Vibration
    {
        float leftMotor;
        float rightMotor;
        float msLeft;

        public float LeftMotor
        {
            get { return leftMotor; }
            set { leftMotor = value; }
        }

        public float RightMotor
        {
            get { return rightMotor; }
            set { rightMotor = value; }
        }

        public float MSLeft
        {
            get { return msLeft; }
            set { msLeft = value; }
        }

        /// <summary>
        /// durationMS becomes the starting value of MSLeft.
        /// </summary>
        public Vibration(float leftMotor, float rightMotor, float durationMS)
        {
            this.leftMotor = leftMotor;
            this.rightMotor = rightMotor;
            this.msLeft = durationMS;
        }
    }
}
