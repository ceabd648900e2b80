// Stand-in for the XNA Framework 3.1 (Microsoft.Xna.Framework.Input): the keyboard and controller of PlayerIndex.One, read as steps from standard input.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Xna.Framework.Input
{
    public enum ButtonState { Released, Pressed }

    [Flags]
    public enum Buttons
    {
        DPadUp = 1, DPadDown = 2, DPadLeft = 4, DPadRight = 8, Start = 16, Back = 32,
        LeftShoulder = 256, RightShoulder = 512, A = 4096, B = 8192, X = 16384, Y = 32768
    }

    public enum Keys
    {
        Enter = 13, Escape = 27, Space = 32, Left = 37, Up = 38, Right = 39, Down = 40,
        F = 70, M = 77, S = 83, F7 = 118, F8 = 119, F9 = 120, F10 = 121
    }

    public struct KeyboardState
    {
        private readonly Keys[] pressed;

        public KeyboardState(params Keys[] keys)
        {
            pressed = keys == null ? new Keys[0] : (Keys[])keys.Clone();
        }

        public bool IsKeyDown(Keys key) { return pressed != null && pressed.Contains(key); }
    }

    public struct GamePadButtons
    {
        private readonly Buttons buttons;

        public GamePadButtons(Buttons buttons)
        {
            this.buttons = buttons;
        }

        public ButtonState A { get { return Get(Buttons.A); } }
        public ButtonState B { get { return Get(Buttons.B); } }
        public ButtonState X { get { return Get(Buttons.X); } }
        public ButtonState Y { get { return Get(Buttons.Y); } }
        public ButtonState Start { get { return Get(Buttons.Start); } }
        public ButtonState Back { get { return Get(Buttons.Back); } }
        public ButtonState LeftShoulder { get { return Get(Buttons.LeftShoulder); } }
        public ButtonState RightShoulder { get { return Get(Buttons.RightShoulder); } }

        private ButtonState Get(Buttons button) { return (buttons & button) != 0 ? ButtonState.Pressed : ButtonState.Released; }
    }

    public struct GamePadDPad
    {
        public GamePadDPad(ButtonState upValue, ButtonState downValue, ButtonState leftValue, ButtonState rightValue)
            : this()
        {
            Up = upValue;
            Down = downValue;
            Left = leftValue;
            Right = rightValue;
        }

        public ButtonState Up { get; private set; }
        public ButtonState Down { get; private set; }
        public ButtonState Left { get; private set; }
        public ButtonState Right { get; private set; }
    }

    public struct GamePadThumbSticks
    {
        public GamePadThumbSticks(Vector2 leftThumbstick, Vector2 rightThumbstick)
            : this()
        {
            Left = leftThumbstick;
            Right = rightThumbstick;
        }

        public Vector2 Left { get; private set; }
        public Vector2 Right { get; private set; }
    }

    public struct GamePadState
    {
        private readonly Buttons buttons;

        internal GamePadState(Buttons buttons, bool isConnected)
            : this()
        {
            this.buttons = buttons;
            IsConnected = isConnected;
        }

        public bool IsConnected { get; private set; }
        /// <summary>
        /// Never set in this stub, so both sticks always read zero. XNA reports the sticks' actual
        /// positions.
        /// </summary>
        public GamePadThumbSticks ThumbSticks { get; private set; }
        public GamePadButtons Buttons { get { return new GamePadButtons(buttons); } }

        public GamePadDPad DPad
        {
            get
            {
                return new GamePadDPad(Get(Input.Buttons.DPadUp), Get(Input.Buttons.DPadDown),
                    Get(Input.Buttons.DPadLeft), Get(Input.Buttons.DPadRight));
            }
        }

        private ButtonState Get(Buttons button) { return (buttons & button) != 0 ? ButtonState.Pressed : ButtonState.Released; }
    }

    public static class Keyboard
    {
        /// <summary>
        /// Returns the keys that the last Steps.NextFrame call set, not the hardware keyboard as in
        /// XNA. The state changes only when NextFrame runs.
        /// </summary>
        public static KeyboardState GetState() { return Steps.Keyboard; }
    }

    public static class GamePad
    {
        public static GamePadState GetState(PlayerIndex playerIndex)
        {
            // Players other than One always get a default state, disconnected with nothing
            // pressed. XNA reads each controller.
            return playerIndex == PlayerIndex.One ? Steps.GamePad : new GamePadState();
        }
    }

    /// <summary>
    /// Reads the steps from standard input, one line a step: what it names is held for one frame, then 29 frames with nothing held.
    /// </summary>
    internal static class Steps
    {
        private const int FramesPerStep = 30;
        private static readonly string[] ButtonWords =
            { "A", "B", "X", "Y", "Start", "Back", "LeftShoulder", "RightShoulder", "DPadUp", "DPadDown", "DPadLeft", "DPadRight" };
        private static int framesLeft;
        private static bool connected = true;

        internal static KeyboardState Keyboard = new KeyboardState();
        internal static GamePadState GamePad = new GamePadState(0, true);
        internal static bool Snapshot;
        internal static bool Guide;

        internal static void Reset()
        {
            framesLeft = 0;
            connected = true;
            Keyboard = new KeyboardState();
            GamePad = new GamePadState(0, true);
            Snapshot = false;
            Guide = false;
        }

        /// <summary>
        /// Sets the next frame's input; false when the input has ended.
        /// </summary>
        internal static bool NextFrame()
        {
            List<Keys> keys = new List<Keys>();
            Buttons buttons = 0;
            Snapshot = false;
            Guide = false;
            if (framesLeft == 0)
            {
                string line = Console.In.ReadLine();
                if (line == null)
                {
                    return false;
                }
                framesLeft = FramesPerStep;
                foreach (string word in line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string button = ButtonWords.FirstOrDefault(w => string.Equals(w, word, StringComparison.OrdinalIgnoreCase));
                    Keys key;
                    if (button != null)
                    {
                        buttons |= (Buttons)Enum.Parse(typeof(Buttons), button);
                    }
                    else if (string.Equals(word, "Disconnect", StringComparison.OrdinalIgnoreCase))
                    {
                        connected = false;
                    }
                    else if (string.Equals(word, "Connect", StringComparison.OrdinalIgnoreCase))
                    {
                        connected = true;
                    }
                    else if (string.Equals(word, "Snapshot", StringComparison.OrdinalIgnoreCase))
                    {
                        Snapshot = true;
                    }
                    else if (string.Equals(word, "Guide", StringComparison.OrdinalIgnoreCase))
                    {
                        Guide = true;
                    }
                    else if (string.Equals(word, "SignOut", StringComparison.OrdinalIgnoreCase))
                    {
                        GamerServices.SignedInGamer.SignOutAll();
                    }
                    else if (Enum.TryParse(word, true, out key) && Enum.IsDefined(typeof(Keys), key))
                    {
                        keys.Add(key);
                    }
                    else
                    {
                        Console.Error.WriteLine("unknown step word: " + word);
                    }
                }
            }
            framesLeft--;
            Keyboard = new KeyboardState(keys.ToArray());
            // The Disconnect and Connect words change the pad's connection here. XNA takes it from
            // the hardware.
            GamePad = new GamePadState(connected ? buttons : 0, connected);
            return true;
        }
    }
}
