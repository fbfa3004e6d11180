// Part of the stand-in for XNA 3.1: game pad and keyboard input, read from the pad script on
// standard input (one line a frame; see PadScript). Pad one is connected unless a line says
// `Disconnect`; pads two to four never are. Vibration is printed as `frame N: rumble L R`, not felt.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Microsoft.Xna.Framework.Input
{
    public enum ButtonState
    {
        Released,
        Pressed
    }

    public enum Keys
    {
        Space = 32
    }

    public struct GamePadButtons
    {
        private readonly List<string> held;

        internal GamePadButtons(List<string> held)
        {
            this.held = held;
        }

        public ButtonState A { get { return State("A"); } }
        public ButtonState B { get { return State("B"); } }
        public ButtonState X { get { return State("X"); } }
        public ButtonState Y { get { return State("Y"); } }
        public ButtonState Start { get { return State("Start"); } }
        public ButtonState Back { get { return State("Back"); } }
        public ButtonState LeftShoulder { get { return State("LeftShoulder"); } }
        public ButtonState RightShoulder { get { return State("RightShoulder"); } }
        public ButtonState LeftStick { get { return State("LeftStick"); } }

        internal ButtonState State(string button)
        {
            return (held != null && held.Contains(button)) ? ButtonState.Pressed : ButtonState.Released;
        }
    }

    public struct GamePadDPad
    {
        private readonly GamePadButtons buttons;

        internal GamePadDPad(GamePadButtons buttons)
        {
            this.buttons = buttons;
        }

        public ButtonState Up { get { return buttons.State("DPadUp"); } }
        public ButtonState Down { get { return buttons.State("DPadDown"); } }
        public ButtonState Left { get { return buttons.State("DPadLeft"); } }
        public ButtonState Right { get { return buttons.State("DPadRight"); } }
    }

    public struct GamePadThumbSticks
    {
        internal GamePadThumbSticks(Vector2 left, Vector2 right)
            : this()
        {
            Left = left;
            Right = right;
        }

        public Vector2 Left { get; private set; }
        public Vector2 Right { get; private set; }
    }

    public struct GamePadTriggers
    {
        internal GamePadTriggers(float left, float right)
            : this()
        {
            Left = left;
            Right = right;
        }

        public float Left { get; private set; }
        public float Right { get; private set; }
    }

    public struct GamePadState
    {
        internal GamePadState(List<string> held, GamePadThumbSticks thumbSticks, GamePadTriggers triggers)
            : this()
        {
            IsConnected = true;
            Buttons = new GamePadButtons(held);
            DPad = new GamePadDPad(Buttons);
            ThumbSticks = thumbSticks;
            Triggers = triggers;
        }

        public bool IsConnected { get; private set; }
        public GamePadButtons Buttons { get; private set; }
        public GamePadDPad DPad { get; private set; }
        public GamePadThumbSticks ThumbSticks { get; private set; }
        public GamePadTriggers Triggers { get; private set; }
    }

    public static class GamePad
    {
        internal static GamePadState padOne;
        internal static float rumbleLeft;
        internal static float rumbleRight;

        public static GamePadState GetState(PlayerIndex playerIndex)
        {
            return playerIndex == PlayerIndex.One ? padOne : new GamePadState();
        }

        public static bool SetVibration(PlayerIndex playerIndex, float leftMotor, float rightMotor)
        {
            if (leftMotor != rumbleLeft || rightMotor != rumbleRight)
            {
                rumbleLeft = leftMotor;
                rumbleRight = rightMotor;
                FrameLog.Write("rumble " + leftMotor.ToString(CultureInfo.InvariantCulture) + " " + rightMotor.ToString(CultureInfo.InvariantCulture));
            }
            return true;
        }
    }

    public struct KeyboardState
    {
        private readonly List<Keys> held;

        internal KeyboardState(List<Keys> held)
        {
            this.held = held;
        }

        public bool IsKeyDown(Keys key)
        {
            return held != null && held.Contains(key);
        }

        public bool IsKeyUp(Keys key)
        {
            return !IsKeyDown(key);
        }
    }

    public static class Keyboard
    {
        internal static KeyboardState state;

        public static KeyboardState GetState()
        {
            return state;
        }
    }

    /// <summary>
    /// One line of the pad script: button names, `LeftThumb=x,y`, `RightThumb=x,y`,
    /// `LeftTrigger=v`, `RightTrigger=v`, Keys names, `Disconnect` and `*N` (N frames).
    /// `#` starts a comment; a line holding only a comment is no frame, a blank line is one.
    /// </summary>
    internal static class PadScript
    {
        private static readonly string[] ButtonNames =
        {
            "A", "B", "X", "Y", "Start", "Back", "LeftShoulder", "RightShoulder", "LeftStick",
            "RightStick", "DPadUp", "DPadDown", "DPadLeft", "DPadRight"
        };

        /// <summary>
        /// Sets the pad and keyboard state of the line; returns how many frames it lasts.
        /// </summary>
        internal static int Read(string line)
        {
            int comment = line.IndexOf('#');
            if (comment >= 0)
            {
                line = line.Substring(0, comment);
                if (line.Trim().Length == 0)
                {
                    return 0;
                }
            }

            List<string> buttons = new List<string>();
            List<Keys> keys = new List<Keys>();
            Vector2 leftThumb = Vector2.Zero;
            Vector2 rightThumb = Vector2.Zero;
            float leftTrigger = 0;
            float rightTrigger = 0;
            bool connected = true;
            int frames = 1;
            foreach (string word in line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = word.Split('=');
                if (parts[0] == "LeftThumb")
                {
                    leftThumb = ReadStick(parts[1]);
                }
                else if (parts[0] == "RightThumb")
                {
                    rightThumb = ReadStick(parts[1]);
                }
                else if (parts[0] == "LeftTrigger")
                {
                    leftTrigger = float.Parse(parts[1], CultureInfo.InvariantCulture);
                }
                else if (parts[0] == "RightTrigger")
                {
                    rightTrigger = float.Parse(parts[1], CultureInfo.InvariantCulture);
                }
                else if (word == "Disconnect")
                {
                    connected = false;
                }
                else if (word.StartsWith("*"))
                {
                    frames = int.Parse(word.Substring(1), CultureInfo.InvariantCulture);
                }
                else if (Array.IndexOf(ButtonNames, word) >= 0)
                {
                    buttons.Add(word);
                }
                else
                {
                    keys.Add((Keys)Enum.Parse(typeof(Keys), word));
                }
            }

            GamePad.padOne = connected ? new GamePadState(buttons, new GamePadThumbSticks(leftThumb, rightThumb), new GamePadTriggers(leftTrigger, rightTrigger)) : new GamePadState();
            Keyboard.state = new KeyboardState(keys);
            return frames;
        }

        private static Vector2 ReadStick(string value)
        {
            string[] axes = value.Split(',');
            return new Vector2(float.Parse(axes[0], CultureInfo.InvariantCulture), float.Parse(axes[1], CultureInfo.InvariantCulture));
        }
    }
}
