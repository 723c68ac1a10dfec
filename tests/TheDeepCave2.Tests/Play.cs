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
        static List<Keys> keysDown;
        static TheDeepCave2 game;

        public static ScreenManager Manager { get; private set; }

        static Play()
        {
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
        /// Starts from these screens alone, in a trial game with the default options.
        /// </summary>
        public static void StartWith(params GameScreen[] screens)
        {
            foreach (GameScreen screen in Manager.GetScreens())
                Manager.RemoveScreen(screen);

            Guide.SimulateTrialMode = true;
            Global.DeathCount = 0;
            Global.gameMode = 20;
            Global.reverse = Global.Reverse.Normal;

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
