using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TheDeepCave2.Tests
{
    /// <summary>
    /// The one game of the test run, in its window, on a thread of its own (the graphics device
    /// belongs to the thread that made it). Run hands a test's body to that thread; the body
    /// steps the game frame by frame and presses keys through the keyboard that
    /// Keyboard.GetState reads.
    /// </summary>
    static class Play
    {
        static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        public static List<Keys> keysDown;
        static TheDeepCave2 game;

        public static ScreenManager Manager { get; private set; }

        static Play()
        {
            // Saves go to a folder of this run.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", System.IO.Directory.CreateTempSubdirectory("deepcave").FullName);

            Thread thread = new Thread(() =>
            {
                game = new TheDeepCave2();
                keysDown = (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                game.RunOneFrame();
                Manager = game.Components.OfType<ScreenManager>().Single();

                foreach (Action action in work.GetConsumingEnumerable())
                    action();
            });
            thread.IsBackground = true;
            thread.Start();
        }

        public static TheDeepCave2 Game
        {
            get { return game; }
        }

        public static void Run(Action body)
        {
            ExceptionDispatchInfo failure = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                work.Add(() =>
                {
                    try
                    {
                        // Each test starts in a trial game with the default options.
                        Guide.SimulateTrialMode = true;
                        Global.DeathCount = 0;
                        Global.gameMode = 20;
                        Global.reverse = Global.Reverse.Normal;
                        body();
                    }
                    catch (Exception e)
                    {
                        failure = ExceptionDispatchInfo.Capture(e);
                    }
                    finally
                    {
                        keysDown.Clear();
                        done.Set();
                    }
                });
                done.Wait();
            }

            if (failure != null)
                failure.Throw();
        }

        /// <summary>
        /// Starts from these screens alone.
        /// </summary>
        public static void StartWith(params GameScreen[] screens)
        {
            // The game leaves a level only from the pause menu, with its song paused. A song
            // disposed while it plays can be restarted by MonoGame's streaming thread and hand
            // its source on still playing, so that the next song fails to load.
            MediaPlayer.Pause();

            foreach (GameScreen screen in Manager.GetScreens())
                Manager.RemoveScreen(screen);

            foreach (GameScreen screen in screens)
                Manager.AddScreen(screen, PlayerIndex.One);

            Frames(1);
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
                game.RunOneFrame();
        }

        /// <summary>
        /// Each key down for a frame, then up for a frame.
        /// </summary>
        public static void Press(params Keys[] keys)
        {
            foreach (Keys key in keys)
            {
                keysDown.Add(key);
                Frames(1);
                keysDown.Remove(key);
                Frames(1);
            }
        }

        public static void Hold(Keys key, int frames)
        {
            keysDown.Add(key);
            Frames(frames);
            keysDown.Remove(key);
        }

        /// <summary>
        /// Writes the one save slot as Save Game does, for the given level and start tile.
        /// </summary>
        public static void WriteSave(string level, int deathCount = 0)
        {
            GameSaveSimple save = new GameSaveSimple { Name = "Save State 1", Id = 1, StartPosX = 2, StartPosY = 15, Level = level, DeathCount = deathCount };
            Global.sharedSaveDevice.Save("TheDeepCaveSave", "CaveBottomSave1.sav", stream => new System.Xml.Serialization.XmlSerializer(typeof(GameSaveSimple)).Serialize(stream, save));
        }

        /// <summary>
        /// Plays the level from the save slot, as Load Game does.
        /// </summary>
        public static GameplayScreen StartLevel(string level)
        {
            WriteSave(level);
            GameplayScreen gameplay = new GameplayScreen("Save/Save1");
            StartWith(gameplay);
            return gameplay;
        }

        public static Level LevelOf(GameplayScreen gameplay)
        {
            return Field<Level[]>(gameplay, "levels")[0];
        }

        public static Player PlayerOf(GameplayScreen gameplay)
        {
            return Field<Player>(gameplay, "player");
        }

        public static GameScreen Top
        {
            get { return Manager.GetScreens().Last(); }
        }

        public static T Screen<T>() where T : GameScreen
        {
            return Manager.GetScreens().OfType<T>().Single();
        }

        /// <summary>
        /// A private field of a screen or of something it holds.
        /// </summary>
        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(owner);
        }
    }
}
