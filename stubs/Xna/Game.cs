// Part of the stand-in for XNA 3.1: Game, GameTime, GraphicsDeviceManager and the game loop.
// Run plays one frame per line of the pad script on standard input, in simulated time (no
// waiting), and prints what SpriteBatch drew as a line `frame N: ...`. No window, no picture.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework
{
    public enum PlayerIndex
    {
        One,
        Two,
        Three,
        Four
    }

    public interface IGameComponent
    {
        void Initialize();
    }

    public sealed class GameComponentCollection : Collection<IGameComponent>
    {
    }

    public class GameTime
    {
        internal GameTime(TimeSpan elapsedGameTime, TimeSpan totalGameTime)
        {
            ElapsedGameTime = elapsedGameTime;
            TotalGameTime = totalGameTime;
        }

        public TimeSpan ElapsedGameTime { get; private set; }
        public TimeSpan TotalGameTime { get; private set; }
    }

    public class GraphicsDeviceManager
    {
        public GraphicsDeviceManager(Game game)
        {
            game.graphicsDeviceManager = this;
            PreferredBackBufferWidth = 800;
            PreferredBackBufferHeight = 600;
        }

        public GraphicsDevice GraphicsDevice { get; private set; }
        public bool IsFullScreen { get; set; }
        public bool PreferMultiSampling { get; set; }
        public int PreferredBackBufferWidth { get; set; }
        public int PreferredBackBufferHeight { get; set; }
        public bool SynchronizeWithVerticalRetrace { get; set; }

        internal void CreateDevice()
        {
            GraphicsDevice = new GraphicsDevice(PreferredBackBufferWidth, PreferredBackBufferHeight);
        }
    }

    /// <summary>
    /// The frame counter and the numbered lines the stand-in prints. A thread of the game that
    /// loads or saves (it creates buffers or opens files off the main thread) is waited for
    /// before the next frame, so such work takes no frames of simulated time.
    /// </summary>
    internal static class FrameLog
    {
        internal static int Frame;
        internal static Thread MainThread;
        private static List<Thread> workers = new List<Thread>();

        internal static void NoteWorker()
        {
            lock (workers)
            {
                if (MainThread != null && Thread.CurrentThread != MainThread && !workers.Contains(Thread.CurrentThread))
                {
                    workers.Add(Thread.CurrentThread);
                }
            }
        }

        internal static void JoinWorkers()
        {
            Thread[] started;
            lock (workers)
            {
                started = workers.ToArray();
                workers.Clear();
            }
            foreach (Thread worker in started)
            {
                if (worker != Thread.CurrentThread)
                {
                    worker.Join();
                }
            }
        }

        internal static void Write(string text)
        {
            Console.WriteLine("frame " + Frame + ": " + text);
        }
    }

    public class Game : IDisposable
    {
        internal GraphicsDeviceManager graphicsDeviceManager;
        private bool exitRequested;

        public Game()
        {
            Content = new ContentManager();
            Components = new GameComponentCollection();
            TargetElapsedTime = TimeSpan.FromTicks(166667);
        }

        public ContentManager Content { get; private set; }
        public GameComponentCollection Components { get; private set; }
        public bool IsFixedTimeStep { get; set; }
        public TimeSpan TargetElapsedTime { get; set; }

        public GraphicsDevice GraphicsDevice
        {
            get { return graphicsDeviceManager.GraphicsDevice; }
        }

        public bool IsActive
        {
            get { return !Guide.IsVisible; }
        }

        /// <summary>
        /// Initialize (which loads the content), then one Update and Draw per frame of the pad
        /// script, until Exit or the end of standard input.
        /// </summary>
        public void Run()
        {
            graphicsDeviceManager.CreateDevice();
            FrameLog.Frame = 0;
            FrameLog.MainThread = Thread.CurrentThread;
            Guide.IsVisible = false;
            PadScript.Read("");
            GamePad.rumbleLeft = 0;
            GamePad.rumbleRight = 0;
            Initialize();
            GameTime gameTime = new GameTime(TimeSpan.Zero, TimeSpan.Zero);
            string lastScreen = "";
            string line;
            while (!exitRequested && (line = Console.In.ReadLine()) != null)
            {
                for (int frames = PadScript.Read(line); frames > 0 && !exitRequested; frames--)
                {
                    FrameLog.JoinWorkers();
                    FrameLog.Frame++;
                    Guide.CompleteOverlay();
                    gameTime = new GameTime(TargetElapsedTime, gameTime.TotalGameTime + TargetElapsedTime);
                    Update(gameTime);
                    Draw(gameTime);
                    string screen = SpriteBatch.TakeScreen();
                    if (screen != lastScreen)
                    {
                        FrameLog.Write(screen);
                        lastScreen = screen;
                    }
                }
            }
            UnloadContent();
            FrameLog.MainThread = null;
        }

        public void Exit()
        {
            exitRequested = true;
        }

        public void Dispose()
        {
        }

        protected virtual void Initialize()
        {
            foreach (IGameComponent component in Components)
            {
                component.Initialize();
            }
            LoadContent();
        }

        protected virtual void LoadContent()
        {
        }

        protected virtual void UnloadContent()
        {
        }

        protected virtual void Update(GameTime gameTime)
        {
        }

        protected virtual void Draw(GameTime gameTime)
        {
        }
    }
}
