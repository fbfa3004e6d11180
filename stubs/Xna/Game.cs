// Part of the stand-in for XNA 3.1: Game, GameTime, GraphicsDeviceManager and the game loop.
// Run plays one frame per line of the pad script on standard input, in simulated time (no
// waiting), and prints what SpriteBatch drew as a line `frame N: ...`. No window, no picture.
using System;
using System.Collections.ObjectModel;
using System.Reflection;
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
    /// The frame counter and the numbered lines the stand-in prints.
    /// </summary>
    internal static class FrameLog
    {
        internal static int Frame;

        /// <summary>
        /// Waits for the threads the game keeps in its fields, or one level down (the island
        /// loader, the replay's file thread), so loading and saving take no frames of simulated time.
        /// </summary>
        internal static void JoinThreads(object owner, int depth)
        {
            foreach (FieldInfo field in owner.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                object value = field.GetValue(owner);
                Thread thread = value as Thread;
                if (thread != null && thread.IsAlive && thread != Thread.CurrentThread)
                {
                    thread.Join();
                }
                else if (value != null && depth > 0 && value.GetType().Assembly == owner.GetType().Assembly)
                {
                    JoinThreads(value, depth - 1);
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
                    FrameLog.JoinThreads(this, 1);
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
