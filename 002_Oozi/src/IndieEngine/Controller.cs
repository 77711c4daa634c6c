using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace IndieEngine
{
    /// <summary>
    /// One input device: the keyboard with the mouse, or one gamepad. An action is a list of input
    /// codes; a code of the other device reads as nothing.
    ///
    /// Input codes (vectors and Y axes use the pad convention, up = +Y):
    ///   gamepad:  0 A, 1 X, 2 B, 3 Y, 6 Start, 7 Back (buttons);
    ///             4 left stick, 5 right stick, 12 dpad (vectors);
    ///             27/28 left stick X/Y, 31/32 dpad X/Y (axes);
    ///             33/34 left stick X/Y as -1/0/+1 past 0.5 (axes)
    ///   keyboard: 36/37 arrows X/Y, 38/39 WASD X/Y, 43/44 numpad 4-6/2-8 X/Y (axes);
    ///             40 arrows, 41 WASD, 45 numpad (vectors);
    ///             46 Space, 47 E, 48 Enter, 49 Escape, 80 Z (buttons)
    ///   mouse:    210 left button, 211 right button
    ///   either:   13 the strongest of 4, 12, 40, 41, 45 with Y flipped (screen convention, down = +Y)
    /// A button reads 1 when down. getBool is true when an entry is deflected past DeadZone
    /// (a button when down); getFloat and getVector2 give the strongest entry.
    ///
    /// Engine commands (work on every controller):
    ///   113730 menu horizontal axis: 31, 33, 36, 38     113731 menu vertical axis: 32, 34, 37, 39
    ///   113732 accept: 0, 46, 48                        113733 back: 2, 7, 49
    ///   113734 KEY_JUMP: 0, 46, 80                      113735 MOVE_STICK: 13
    ///   113736 GameButtons.Smart: 3                     736552 start (pause): 6, 49
    /// </summary>
    public class Controller
    {
        public const float DeadZone = 0.5f;

        public static bool VibrationsEnabled = true;
        public const int KEY_JUMP = 113734;
        public const int MOVE_STICK = 113735;

        static readonly Dictionary<int, List<int>> actions = new Dictionary<int, List<int>>();
        static readonly int[] leftThumbstickCodes = { 4, 12, 40, 41, 45 };
        static readonly int[] rightThumbstickCodes = { 5, 40, 41, 4, 12 };
        static readonly Buttons[] buttons = { Buttons.A, Buttons.B, Buttons.X, Buttons.Y, Buttons.Start, Buttons.Back, Buttons.LeftShoulder, Buttons.RightShoulder, Buttons.LeftTrigger, Buttons.RightTrigger, Buttons.LeftStick, Buttons.RightStick, Buttons.DPadUp, Buttons.DPadDown, Buttons.DPadLeft, Buttons.DPadRight };

        static Controller()
        {
            DeclareCommand(113730, 31, 33, 36, 38);
            DeclareCommand(113731, 32, 34, 37, 39);
            DeclareCommand(113732, 0, 46, 48);
            DeclareCommand(113733, 2, 7, 49);
            DeclareCommand(113734, 0, 46, 80);
            DeclareCommand(113735, 13);
            DeclareCommand(113736, 3);
            DeclareCommand(736552, 6, 49);
        }

        static void DeclareCommand(int action, params int[] codes)
        {
            actions[action] = new List<int>(codes);
        }

        /// <summary>
        /// Starts (or restarts) the game action with no entries.
        /// </summary>
        public static void DeclareGameAction(int action)
        {
            actions[action] = new List<int>();
        }

        public static void AddControlEntry(int action, int code)
        {
            if (!actions.ContainsKey(action))
            {
                DeclareGameAction(action);
            }
            actions[action].Add(code);
        }

        readonly int pad;
        float vibration;
        bool vibrating;

        internal Controller(int pad)
        {
            this.pad = pad;
        }

        public bool IsGamePad
        {
            get { return pad >= 0; }
        }

        internal PlayerIndex PlayerIndex
        {
            get { return (PlayerIndex)pad; }
        }

        /// <summary>
        /// While set, this controller reads as idle; it clears itself at the first poll in which
        /// nothing on the device is held, so a press that locked it is not seen again.
        /// </summary>
        public bool Locked { get; set; }

        public MouseState PreviousMouseState
        {
            get { return InputModule.Get.previousMouseState; }
        }

        public bool getBool(int action, bool newPressOnly = false)
        {
            if (Locked)
            {
                return false;
            }
            bool down = Strongest(action, false).LengthSquared() > DeadZone * DeadZone;
            return down && (!newPressOnly || Strongest(action, true).LengthSquared() <= DeadZone * DeadZone);
        }

        public float getFloat(int action)
        {
            return Locked ? 0 : Value(Strongest(action, false));
        }

        public Vector2 getVector2(int action)
        {
            return Locked ? Vector2.Zero : Strongest(action, false);
        }

        public Vector2 getVector2(InputManager.SmartVector2 vector)
        {
            if (Locked)
            {
                return Vector2.Zero;
            }
            return Strongest(vector == InputManager.SmartVector2.LEFT_THUMBSTICK ? leftThumbstickCodes : rightThumbstickCodes, false);
        }

        /// <summary>
        /// -1 or +1 in the poll in which the action's value passes DeadZone in that direction,
        /// else 0.
        /// </summary>
        public int GetAxisChange(int action)
        {
            if (Locked)
            {
                return 0;
            }
            int now = Step(Value(Strongest(action, false)));
            return now != 0 && now != Step(Value(Strongest(action, true))) ? now : 0;
        }

        /// <summary>
        /// A new press of up or down on the menu vertical axis.
        /// </summary>
        public bool GetBoolThrustByControlKey(ControlKey key)
        {
            int change = GetAxisChange(113731);
            return key == ControlKey.Up ? change > 0 : key == ControlKey.Down ? change < 0 : false;
        }

        /// <summary>
        /// True when a key or a mouse button (keyboard controller) or a pad button was newly
        /// pressed.
        /// </summary>
        public bool IsAnyKeyPressed()
        {
            if (Locked)
            {
                return false;
            }
            InputModule input = InputModule.Get;
            if (pad >= 0)
            {
                foreach (Buttons button in buttons)
                {
                    if (IsNewButton(button))
                    {
                        return true;
                    }
                }
                return false;
            }
            foreach (Keys key in input.keyboardState.GetPressedKeys())
            {
                if (input.previousKeyboardState.IsKeyUp(key))
                {
                    return true;
                }
            }
            return (input.mouseState.LeftButton == ButtonState.Pressed && input.previousMouseState.LeftButton == ButtonState.Released)
                || (input.mouseState.RightButton == ButtonState.Pressed && input.previousMouseState.RightButton == ButtonState.Released);
        }

        /// <summary>
        /// Rumbles a gamepad (when VibrationsEnabled) at the given strength, fading out over about
        /// 20 polls.
        /// </summary>
        public void SetVibration(float amount)
        {
            if (pad >= 0 && VibrationsEnabled)
            {
                vibration = MathHelper.Clamp(amount, 0, 1);
            }
        }

        internal bool IsNewButton(Buttons button)
        {
            return pad >= 0 && InputModule.Get.gamePadStates[pad].IsButtonDown(button) && InputModule.Get.previousGamePadStates[pad].IsButtonUp(button);
        }

        internal void Update()
        {
            if (Locked && !IsAnyHeld())
            {
                Locked = false;
            }
            if (pad >= 0 && (vibration > 0 || vibrating))
            {
                GamePad.SetVibration(pad, vibration, vibration);
                vibrating = vibration > 0;
                vibration = Math.Max(0, vibration - 0.05f);
            }
        }

        bool IsAnyHeld()
        {
            InputModule input = InputModule.Get;
            if (pad >= 0)
            {
                GamePadState state = input.gamePadStates[pad];
                foreach (Buttons button in buttons)
                {
                    if (state.IsButtonDown(button))
                    {
                        return true;
                    }
                }
                return state.ThumbSticks.Left.Length() > DeadZone || state.ThumbSticks.Right.Length() > DeadZone;
            }
            return input.keyboardState.GetPressedKeyCount() > 0 || input.mouseState.LeftButton == ButtonState.Pressed
                || input.mouseState.RightButton == ButtonState.Pressed;
        }

        Vector2 Strongest(int action, bool previous)
        {
            List<int> codes;
            return actions.TryGetValue(action, out codes) ? Strongest(codes, previous) : Vector2.Zero;
        }

        Vector2 Strongest(IList<int> codes, bool previous)
        {
            Vector2 best = Vector2.Zero;
            foreach (int code in codes)
            {
                Vector2 value = Read(code, previous);
                if (value.LengthSquared() > best.LengthSquared())
                {
                    best = value;
                }
            }
            return best;
        }

        static float Value(Vector2 value)
        {
            return Math.Abs(value.X) >= Math.Abs(value.Y) ? value.X : value.Y;
        }

        static int Step(float value)
        {
            return value > DeadZone ? 1 : value < -DeadZone ? -1 : 0;
        }

        static float Axis(bool negative, bool positive)
        {
            return (positive ? 1 : 0) - (negative ? 1 : 0);
        }

        Vector2 Read(int code, bool previous)
        {
            InputModule input = InputModule.Get;
            if (code == 13)
            {
                Vector2 move = Strongest(leftThumbstickCodes, previous);
                return new Vector2(move.X, -move.Y);
            }
            if (pad >= 0)
            {
                GamePadState g = previous ? input.previousGamePadStates[pad] : input.gamePadStates[pad];
                Vector2 left = g.ThumbSticks.Left;
                Vector2 dpad = new Vector2(Axis(g.IsButtonDown(Buttons.DPadLeft), g.IsButtonDown(Buttons.DPadRight)), Axis(g.IsButtonDown(Buttons.DPadDown), g.IsButtonDown(Buttons.DPadUp)));
                switch (code)
                {
                    case 0: return Button(g.IsButtonDown(Buttons.A));
                    case 1: return Button(g.IsButtonDown(Buttons.X));
                    case 2: return Button(g.IsButtonDown(Buttons.B));
                    case 3: return Button(g.IsButtonDown(Buttons.Y));
                    case 6: return Button(g.IsButtonDown(Buttons.Start));
                    case 7: return Button(g.IsButtonDown(Buttons.Back));
                    case 4: return left;
                    case 5: return g.ThumbSticks.Right;
                    case 12: return dpad;
                    case 27: return new Vector2(left.X, 0);
                    case 28: return new Vector2(0, left.Y);
                    case 31: return new Vector2(dpad.X, 0);
                    case 32: return new Vector2(0, dpad.Y);
                    case 33: return new Vector2(Step(left.X), 0);
                    case 34: return new Vector2(0, Step(left.Y));
                }
                return Vector2.Zero;
            }
            KeyboardState k = previous ? input.previousKeyboardState : input.keyboardState;
            MouseState m = previous ? input.previousMouseState : input.mouseState;
            Vector2 arrows = new Vector2(Axis(k.IsKeyDown(Keys.Left), k.IsKeyDown(Keys.Right)), Axis(k.IsKeyDown(Keys.Down), k.IsKeyDown(Keys.Up)));
            Vector2 wasd = new Vector2(Axis(k.IsKeyDown(Keys.A), k.IsKeyDown(Keys.D)), Axis(k.IsKeyDown(Keys.S), k.IsKeyDown(Keys.W)));
            Vector2 numpad = new Vector2(Axis(k.IsKeyDown(Keys.NumPad4), k.IsKeyDown(Keys.NumPad6)), Axis(k.IsKeyDown(Keys.NumPad2), k.IsKeyDown(Keys.NumPad8)));
            switch (code)
            {
                case 36: return new Vector2(arrows.X, 0);
                case 37: return new Vector2(0, arrows.Y);
                case 38: return new Vector2(wasd.X, 0);
                case 39: return new Vector2(0, wasd.Y);
                case 40: return arrows;
                case 41: return wasd;
                case 43: return new Vector2(numpad.X, 0);
                case 44: return new Vector2(0, numpad.Y);
                case 45: return numpad;
                case 46: return Button(k.IsKeyDown(Keys.Space));
                case 47: return Button(k.IsKeyDown(Keys.E));
                case 48: return Button(k.IsKeyDown(Keys.Enter));
                case 49: return Button(k.IsKeyDown(Keys.Escape));
                case 80: return Button(k.IsKeyDown(Keys.Z));
                case 210: return Button(m.LeftButton == ButtonState.Pressed);
                case 211: return Button(m.RightButton == ButtonState.Pressed);
            }
            return Vector2.Zero;
        }

        static Vector2 Button(bool down)
        {
            return down ? Vector2.UnitX : Vector2.Zero;
        }
    }

    public enum ControlKey
    {
        Up,
        Down
    }

    public class InputManager
    {
        public enum SmartVector2
        {
            /// <summary>Movement: left stick, dpad, arrows, WASD or numpad (up = +Y).</summary>
            LEFT_THUMBSTICK,
            /// <summary>Looking (the game's look action): right stick, movement stick, dpad, arrows or WASD (up = +Y).</summary>
            RIGHT_THUMBSTICK
        }
    }

    public static class GameButtons
    {
        public const int Fire = 113732;
        public const int EscButton = 113733;
        public const int Smart = 113736;
    }

    public static class InputModuleButtons
    {
        public const int ACCEPT = 113732;
    }

    public static class PlayerControlKeys
    {
        public const int ACTION_BACK = 113733;
        public const int ACTION_CANCEL = 113733;
    }
}
