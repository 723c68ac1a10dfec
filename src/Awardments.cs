using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace TheDeepCave2
{
    /// <summary>
    /// Watches player one's input for the Konami code.
    /// </summary>
    class Awardments
    {
        public bool CompleteKonamiCode;

        private InputManager input;
        private MoveList konamiCode;
        /// <summary>
        /// Update is given no game time, so the pauses between presses are timed here.
        /// </summary>
        private Stopwatch clock = Stopwatch.StartNew();

        public Awardments()
        {
            Move konamiMove = new Move();
            konamiMove.Name = "Konami code";
            konamiMove.Sequence = new List<Buttons> { Buttons.DPadUp, Buttons.DPadUp, Buttons.DPadDown, Buttons.DPadDown, Buttons.DPadLeft, Buttons.DPadRight, Buttons.DPadLeft, Buttons.DPadRight, Buttons.B, Buttons.A };

            konamiCode = new MoveList(new Move[] { konamiMove });
            input = new InputManager(PlayerIndex.One, konamiCode.LongestMoveLength);
        }

        public void Update()
        {
            input.Update(new GameTime(clock.Elapsed, System.TimeSpan.Zero));

            if (konamiCode.DetectMove(input) != null)
                CompleteKonamiCode = true;
        }
    }
}
