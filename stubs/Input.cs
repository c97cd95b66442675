// Stand-in for XNA Framework 3.1 (Microsoft.Xna.Framework.Input: gamepads and keyboard): not the real framework,
// written for this game's calls. When the game runs, the pads follow a script read from standard input, one command a line:
//   [2:]NAME [FRAMES]   NAME: a b x y start back up down left right (buttons, d-pad), lt rt (a trigger fully pressed),
//                       ls:X,Y (left stick), wait (nothing pressed); "2:" is PlayerIndex.Two, otherwise PlayerIndex.One.
// The state holds for FRAMES updates (default 1), then every pad is at rest for one update; '#' starts a comment.
// Tests set pad and keyboard states with GamePad.SetState and Keyboard.SetState. The keyboard is otherwise at rest.
using System;
using System.Globalization;
using System.IO;

namespace Microsoft.Xna.Framework.Input
{
    public enum ButtonState { Released = 0, Pressed = 1 }

    [Flags]
    public enum Buttons
    {
        None = 0, DPadUp = 1, DPadDown = 2, DPadLeft = 4, DPadRight = 8, Start = 16, Back = 32,
        LeftStick = 64, RightStick = 128, LeftShoulder = 256, RightShoulder = 512, A = 4096, B = 8192, X = 16384, Y = 32768
    }

    public struct GamePadButtons
    {
        public ButtonState A, B, X, Y, Back, Start, LeftShoulder, RightShoulder, LeftStick, RightStick;
    }

    public struct GamePadDPad
    {
        public ButtonState Up, Down, Left, Right;
    }

    public struct GamePadThumbSticks
    {
        public Vector2 Left, Right;
    }

    public struct GamePadTriggers
    {
        public float Left, Right;
    }

    public struct GamePadState
    {
        public GamePadButtons Buttons;
        public GamePadDPad DPad;
        public GamePadThumbSticks ThumbSticks;
        public GamePadTriggers Triggers;

        public GamePadState(Vector2 leftThumbStick, Vector2 rightThumbStick, float leftTrigger, float rightTrigger, params Buttons[] buttons)
        {
            Buttons b = 0;
            foreach (Buttons button in buttons)
                b |= button;
            Buttons = new GamePadButtons
            {
                A = Pressed(b, Input.Buttons.A), B = Pressed(b, Input.Buttons.B), X = Pressed(b, Input.Buttons.X), Y = Pressed(b, Input.Buttons.Y),
                Back = Pressed(b, Input.Buttons.Back), Start = Pressed(b, Input.Buttons.Start),
                LeftShoulder = Pressed(b, Input.Buttons.LeftShoulder), RightShoulder = Pressed(b, Input.Buttons.RightShoulder),
                LeftStick = Pressed(b, Input.Buttons.LeftStick), RightStick = Pressed(b, Input.Buttons.RightStick)
            };
            DPad = new GamePadDPad
            {
                Up = Pressed(b, Input.Buttons.DPadUp), Down = Pressed(b, Input.Buttons.DPadDown),
                Left = Pressed(b, Input.Buttons.DPadLeft), Right = Pressed(b, Input.Buttons.DPadRight)
            };
            ThumbSticks = new GamePadThumbSticks { Left = leftThumbStick, Right = rightThumbStick };
            Triggers = new GamePadTriggers { Left = leftTrigger, Right = rightTrigger };
        }

        static ButtonState Pressed(Buttons all, Buttons button)
        {
            return (all & button) != 0 ? ButtonState.Pressed : ButtonState.Released;
        }
    }

    public static class GamePad
    {
        static GamePadState[] states = new GamePadState[4];
        internal static TextReader script;
        static int holdFrames;
        static bool restNext;

        /// <summary>
        /// Returns the stored state exactly as set, with no dead zone on the sticks, whereas XNA's
        /// GetState applies its default dead zone to the thumbsticks.
        /// </summary>
        public static GamePadState GetState(PlayerIndex playerIndex) { return states[(int)playerIndex]; }

        /// <summary>Sets what a pad reads until the next call (for tests).</summary>
        public static void SetState(PlayerIndex playerIndex, GamePadState state) { states[(int)playerIndex] = state; }

        /// <summary>
        /// Always reports success and drives no motor, whereas XNA's SetVibration returns false
        /// when the pad is not connected.
        /// </summary>
        public static bool SetVibration(PlayerIndex playerIndex, float leftMotor, float rightMotor) { return true; }

        static void SetAllAtRest()
        {
            for (int i = 0; i < states.Length; i++)
                states[i] = new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0);
        }

        /// <summary>Sets the pads for the next update from the script; false at the end of the input.</summary>
        internal static bool AdvanceScript()
        {
            if (holdFrames > 0)
            {
                holdFrames--;
                return true;
            }
            if (restNext)
            {
                restNext = false;
                SetAllAtRest();
                return true;
            }
            string line;
            while ((line = script.ReadLine()) != null)
            {
                int comment = line.IndexOf('#');
                if (comment >= 0)
                    line = line.Substring(0, comment);
                line = line.Trim();
                if (line.Length == 0)
                    continue;
                SetAllAtRest();
                if (Apply(line))
                    break;
                Console.Error.WriteLine("unknown pad command: " + line);
            }
            if (line == null)
                return false;
            restNext = true;
            return true;
        }

        static bool Apply(string command)
        {
            string[] parts = command.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            int frames = 1;
            if (parts.Length > 2 || (parts.Length == 2 && !int.TryParse(parts[1], out frames)) || frames < 1)
                return false;
            string name = parts[0].ToLowerInvariant();
            PlayerIndex player = PlayerIndex.One;
            if (name.StartsWith("2:"))
            {
                player = PlayerIndex.Two;
                name = name.Substring(2);
            }
            Vector2 stick = Vector2.Zero;
            float leftTrigger = 0, rightTrigger = 0;
            Buttons button = Buttons.None;
            switch (name)
            {
                case "a": button = Buttons.A; break;
                case "b": button = Buttons.B; break;
                case "x": button = Buttons.X; break;
                case "y": button = Buttons.Y; break;
                case "start": button = Buttons.Start; break;
                case "back": button = Buttons.Back; break;
                case "up": button = Buttons.DPadUp; break;
                case "down": button = Buttons.DPadDown; break;
                case "left": button = Buttons.DPadLeft; break;
                case "right": button = Buttons.DPadRight; break;
                case "lt": leftTrigger = 1; break;
                case "rt": rightTrigger = 1; break;
                case "wait": break;
                default:
                    string[] xy = name.StartsWith("ls:") ? name.Substring(3).Split(',') : null;
                    if (xy == null || xy.Length != 2 || !float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out stick.X)
                        || !float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out stick.Y))
                        return false;
                    break;
            }
            states[(int)player] = new GamePadState(stick, Vector2.Zero, leftTrigger, rightTrigger, button);
            holdFrames = frames - 1;
            return true;
        }
    }

    public enum Keys { None = 0, Enter = 13, Left = 37, Up = 38, Right = 39, Down = 40 }

    public struct KeyboardState
    {
        Keys[] pressed;

        public KeyboardState(params Keys[] keys) { pressed = keys; }

        public bool IsKeyDown(Keys key) { return pressed != null && Array.IndexOf(pressed, key) >= 0; }
        public bool IsKeyUp(Keys key) { return !IsKeyDown(key); }
    }

    public static class Keyboard
    {
        static KeyboardState state = new KeyboardState();

        public static KeyboardState GetState() { return state; }

        /// <summary>Sets what the keyboard reads until the next call (for tests).</summary>
        public static void SetState(KeyboardState keyboardState) { state = keyboardState; }
    }
}
