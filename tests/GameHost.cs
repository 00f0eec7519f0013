using System;
using System.Collections.Concurrent;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Doodle.Escape.UI;
using Doodle.Escape.UI.Models;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Doodle.Escape.UI.Tests
{
    /// <summary>
    /// The real game, made once and run on one thread of its own, since its window and graphics
    /// belong to the thread that made them.
    /// </summary>
    public static class GameHost
    {
        public class TestGame : PuzzleGame
        {
            // As MonoGame closes a game: the screens are saved, then the content is unloaded.
            public void Close() { OnExiting(this, new ExitingEventArgs()); UnloadContent(); }
            public void Start() { LoadContent(); }
        }

        private static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        private static TestGame game;

        static GameHost()
        {
            var thread = new Thread(() => { foreach (var action in work.GetConsumingEnumerable()) action(); });
            thread.IsBackground = true;
            thread.Start();
        }

        private static void StartGame()
        {
            // The test run has a store of its own: start from no progress and no saved screens, with
            // the count of created levels that clearing data leaves.
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                foreach (var name in store.GetFileNames("*"))
                    store.DeleteFile(name);
            ExtensionMethods.Write(1, "numberoflevels.txt");
            game = new TestGame();
            game.RunOneFrame();
        }

        public static TestGame RunningGame { get { return game; } }

        public static ScreenManager Screens { get { return game.Components.OfType<ScreenManager>().Single(); } }

        /// <summary>
        /// Runs the action on the game's thread, with only the main menu on the stack and no input.
        /// </summary>
        public static void Run(Action action)
        {
            Exception failure = null;
            using (var done = new ManualResetEventSlim())
            {
                work.Add(() =>
                {
                    try
                    {
                        if (game == null)
                            StartGame();
                        else
                        {
                            foreach (var screen in Screens.GetScreens().Skip(1))
                                Screens.RemoveScreen(screen);
                            InputManager.Gestures.Clear();
                        }
                        action();
                    }
                    catch (Exception e) { failure = e; }
                    done.Set();
                });
                done.Wait();
            }
            if (failure != null)
                throw new Exception(failure.Message, failure);
        }

        public static void Tap(int x, int y)
        {
            InputManager.Gestures.Add(new GestureSample(GestureType.Tap, TimeSpan.Zero, new Vector2(x, y), Vector2.Zero, Vector2.Zero, Vector2.Zero));
        }

        public static void Tap(Rectangle rectangle)
        {
            Tap(rectangle.Center.X, rectangle.Center.Y);
        }

        public static void Swipe(GestureType type, float x, float y)
        {
            InputManager.Gestures.Add(new GestureSample(type, TimeSpan.Zero, Vector2.Zero, Vector2.Zero, new Vector2(x, y), Vector2.Zero));
        }

        /// <summary>
        /// A level from its rows, in the level file format.
        /// </summary>
        public static Level LevelOf(int index, params string[] rows)
        {
            return new Level(new MemoryStream(Encoding.ASCII.GetBytes(string.Join("\n", rows))), index);
        }

        /// <summary>
        /// Moves through the on-screen arrows, as a tap on the arrow for that movement would.
        /// </summary>
        public static void Move(Level level, Vector2 movement)
        {
            TapArrow(movement);
            level.Update();
        }

        public static void TapArrow(Vector2 movement)
        {
            int slot = Enumerable.Range(0, 4).Single(i => PositionManager.ControlMovements[Settings.Controls[i]] == movement);
            Tap(PositionManager.ControlPositions[slot]);
        }

        /// <summary>
        /// The movement of a step written as U, D, L or R.
        /// </summary>
        public static Vector2 Step(char step)
        {
            return step == 'U' ? Up : step == 'D' ? Down : step == 'L' ? Left : Right;
        }

        /// <summary>
        /// Lets the given time pass in the level's clocks, which only Draw advances.
        /// </summary>
        public static void Wait(Level level, double seconds)
        {
            Screens.SpriteBatch.Begin();
            level.Draw(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(seconds)), Screens.SpriteBatch);
            Screens.SpriteBatch.End();
        }

        /// <summary>
        /// What the action writes to standard output.
        /// </summary>
        public static string Output(Action action)
        {
            var original = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try { action(); }
            finally { Console.SetOut(original); }
            return output.ToString();
        }

        /// <summary>
        /// Runs the action behind the trial gate, as the full game would.
        /// </summary>
        public static void AsFullGame(Action action)
        {
            Guide.SimulateTrialMode = false;
            try { action(); }
            finally { Guide.SimulateTrialMode = true; }
        }

        /// <summary>
        /// Hands the input an SDL event as SDL queues one: a key (its repeat byte and key code in x)
        /// or a mouse button (its button and position).
        /// </summary>
        public static void SdlEvent(int type, uint milliseconds, byte repeat, byte button, int x, int y)
        {
            IntPtr sdlEvent = Marshal.AllocHGlobal(56);
            Marshal.Copy(new byte[56], 0, sdlEvent, 56);
            Marshal.WriteInt32(sdlEvent, 0, type);
            Marshal.WriteInt32(sdlEvent, 4, (int)milliseconds);
            Marshal.WriteByte(sdlEvent, 13, repeat);
            Marshal.WriteByte(sdlEvent, 16, button);
            Marshal.WriteInt32(sdlEvent, 20, x);
            Marshal.WriteInt32(sdlEvent, 24, y);
            InputManager.WatchEvents(IntPtr.Zero, sdlEvent);
            Marshal.FreeHGlobal(sdlEvent);
        }

        /// <summary>
        /// Escape goes down, and the next frame's input reads it as Back.
        /// </summary>
        public static void Back()
        {
            SdlEvent(0x300, 0, 0, 0, 27, 0);
            InputManager.Update();
        }

        /// <summary>
        /// What the screen draws, after the given time has passed in its clocks.
        /// </summary>
        public static Color[] Render(GameScreen screen, double seconds = 0)
        {
            GraphicsDevice device = game.GraphicsDevice;
            using (var target = new RenderTarget2D(device, 800, 480))
            {
                device.SetRenderTarget(target);
                screen.Draw(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(seconds)));
                device.SetRenderTarget(null);
                var pixels = new Color[800 * 480];
                target.GetData(pixels);
                return pixels;
            }
        }

        /// <summary>
        /// Whether the drawing shows the texture's colour at x, y.
        /// </summary>
        public static bool Shows(Color[] pixels, Texture2D texture, int x, int y)
        {
            var colour = new Color[1];
            texture.GetData(0, new Rectangle(0, 0, 1, 1), colour, 0, 1);
            return pixels[y * 800 + x] == colour[0];
        }

        public static readonly Vector2 Up = new Vector2(0, -1), Down = new Vector2(0, 1), Left = new Vector2(-1, 0), Right = new Vector2(1, 0);
    }
}
