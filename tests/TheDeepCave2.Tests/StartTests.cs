/*
 * Plays the opening from the splash screen: after 60 frames it is still on top. By 260 frames it
 * has given way to the background with the start screen above, where Enter opens the main menu.
 */
using System.Linq;
using Microsoft.Xna.Framework.Input;
using Xunit;
using static TheDeepCave2.Tests.Play;

namespace TheDeepCave2.Tests
{
    public class StartTests
    {
        [Fact]
        public void SplashGivesWayToStartScreenAndConfirmOpensMainMenu()
        {
            Run(() =>
            {
                StartWith(new ValtavoScreen(0, 0));
                Frames(60);
                Assert.IsType<ValtavoScreen>(Top);

                Frames(200);
                Assert.IsType<BackgroundScreen>(Manager.GetScreens()[0]);
                Assert.IsType<StartScreen>(Top);

                Press(Keys.Enter);
                Assert.IsType<MainMenuScreen>(Top);
            });
        }
    }
}
