using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace IndieEngine
{
    /// <summary>
    /// Polls the keyboard, the mouse and four gamepads once per frame. Every query (Controller,
    /// MouseControl) reads the public state fields below, so they can also be set by hand between
    /// polls.
    /// </summary>
    public class InputModule
    {
        public static InputModule Get { get; private set; }

        public KeyboardState keyboardState;
        public KeyboardState previousKeyboardState;
        public MouseState mouseState;
        public MouseState previousMouseState;
        public GamePadState[] gamePadStates = new GamePadState[4];
        public GamePadState[] previousGamePadStates = new GamePadState[4];

        readonly Controller keyboardController = new Controller(-1);
        readonly Controller[] padControllers = { new Controller(0), new Controller(1), new Controller(2), new Controller(3) };
        Controller mainController;

        public MouseControl MouseControl { get; private set; }

        public bool DebugKeysEnabled { get; set; }

        public InputModule()
        {
            Get = this;
            MouseControl = new MouseControl();
            mainController = keyboardController;
        }

        /// <summary>
        /// The controller playing the game; it also decides PlatformModule.IsUsingGamePad. On this
        /// PC build it starts as the keyboard and mouse (the splash screen reads it before any
        /// "press start"), and each poll hands it to the device on which GetJoiningController
        /// sees a new press, so the last device used plays.
        /// </summary>
        public Controller MainController
        {
            get { return mainController; }
            set
            {
                mainController = value;
                if (value != null)
                {
                    PlatformModule.IsUsingGamePad = value.IsGamePad;
                }
            }
        }

        public PlayerIndex MainPlayerIndex
        {
            get { return mainController != null && mainController.IsGamePad ? mainController.PlayerIndex : PlayerIndex.One; }
        }

        /// <summary>
        /// Makes the keyboard and mouse the main controller without a "press start".
        /// </summary>
        public void ActivateDebugController()
        {
            MainController = keyboardController;
        }

        /// <summary>
        /// The keyboard (a key or mouse button newly pressed) or the first gamepad with A or
        /// Start newly pressed; null when none.
        /// </summary>
        public Controller GetJoiningController()
        {
            if (keyboardController.IsAnyKeyPressed())
            {
                return keyboardController;
            }
            foreach (Controller controller in padControllers)
            {
                if (controller.IsNewButton(Buttons.A) || controller.IsNewButton(Buttons.Start))
                {
                    return controller;
                }
            }
            return null;
        }

        public void Update()
        {
            previousKeyboardState = keyboardState;
            keyboardState = Keyboard.GetState();
            previousMouseState = mouseState;
            mouseState = Mouse.GetState();
            for (int i = 0; i < gamePadStates.Length; i++)
            {
                previousGamePadStates[i] = gamePadStates[i];
                gamePadStates[i] = GamePad.GetState(i);
            }
            MouseControl.Update();
            Controller joining = GetJoiningController();
            if (joining != null && joining != mainController)
            {
                MainController = joining;
            }
            keyboardController.Update();
            foreach (Controller controller in padControllers)
            {
                controller.Update();
            }
        }
    }

    /// <summary>
    /// The mouse in window pixels. While PinMouse is set (during play) the pointer is held at the
    /// window centre and its movement adds up in offsets; IsUp/IsDown tell the vertical offset is
    /// past deadZoneRange pixels.
    /// </summary>
    public class MouseControl
    {
        public float deadZoneRange = 200f;
        public bool PinMouse { get; set; }

        Vector2 offset;
        bool wasPinned;

        MouseState Current
        {
            get { return InputModule.Get.mouseState; }
        }

        MouseState Previous
        {
            get { return InputModule.Get.previousMouseState; }
        }

        public Vector2 MousePosition
        {
            get { return new Vector2(Current.X, Current.Y); }
        }

        public bool IsButtonLeft
        {
            get { return Current.LeftButton == ButtonState.Pressed; }
        }

        public bool WasButtonLeft
        {
            get { return Previous.LeftButton == ButtonState.Pressed; }
        }

        public bool IsButtonRight
        {
            get { return Current.RightButton == ButtonState.Pressed; }
        }

        public bool WasButtonRight
        {
            get { return Previous.RightButton == ButtonState.Pressed; }
        }

        public bool IsButtonMiddle
        {
            get { return Current.MiddleButton == ButtonState.Pressed; }
        }

        public int ScrollWheelValue
        {
            get { return Current.ScrollWheelValue; }
        }

        public int PreviousScrollWheelValue
        {
            get { return Previous.ScrollWheelValue; }
        }

        public bool IsUp
        {
            get { return offset.Y < -deadZoneRange; }
        }

        public bool IsDown
        {
            get { return offset.Y > deadZoneRange; }
        }

        /// <summary>
        /// A left button press that was not down in the previous poll.
        /// </summary>
        public bool IsNewClick()
        {
            return IsButtonLeft && !WasButtonLeft;
        }

        public void ResetOffsets()
        {
            offset = Vector2.Zero;
        }

        public void ResetXOffset()
        {
            offset.X = 0;
        }

        public void ResetYOffset()
        {
            offset.Y = 0;
        }

        internal void Update()
        {
            bool pinned = PinMouse && IndieGame.Get != null && IndieGame.Get.IsActive;
            if (pinned)
            {
                Point centre = new Point((int)(GraphicsModule.Get.ViewportSize.X / 2), (int)(GraphicsModule.Get.ViewportSize.Y / 2));
                // The first pinned poll only centres the pointer.
                if (wasPinned)
                {
                    offset += new Vector2(Current.X - centre.X, Current.Y - centre.Y);
                }
                Mouse.SetPosition(centre.X, centre.Y);
            }
            wasPinned = pinned;
        }
    }
}
