/*
 * Turns raw gamepad or keyboard input into menu events and movement vectors. Controller polls one
 * player's device in Update and compares it with the state saved on the previous call. It raises
 * ButtonPressed only on the frame a button goes down, or a stick first crosses half deflection.
 * GetPosition and GetEffect read the current device state directly, with no edge detection, for
 * continuous movement. AnyController wraps four gamepad controllers, one per player index, and
 * re-raises all of their events as its own, so a menu can react to any pad.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Meerkat.Util
{
    #region Controller

    public class Controller : IMenuController
    {
        #region Fields

        /// <summary>
        /// Chooses which device Update, GetPosition and GetEffect poll. A controller never reads
        /// both the gamepad and the keyboard.
        /// </summary>
        private ControllerType m_type = ControllerType.Gamepad;

        /// <summary>
        /// Snapshots from the last Update or SaveState. Only the one matching m_type is ever
        /// refreshed.
        /// </summary>
        private GamePadState m_previous_gamepad;
        private KeyboardState m_previous_keyboard;

        private PlayerIndex m_player_index;

        #endregion

        #region Constructor

        public Controller(PlayerIndex index, ControllerType type)
        {
            m_type = type;

            m_player_index = index;
            // Takes a snapshot at construction, so a button already held when the controller is
            // created does not fire an event on the first Update.
            SaveState();
        }

        public Controller(PlayerIndex index)
            : this(index, ControllerType.Gamepad)
        {
        }

        /// <summary>
        /// Builds a fresh controller for the same player index using the single-argument
        /// constructor, so the copy is always gamepad-typed.
        /// </summary>
        public IMenuController GetNew()
        {
            return new Controller(this.m_player_index);
        }

        #endregion

        #region IsConnected

        public bool IsConnected
        {
            get
            {
                // A keyboard controller always reports itself connected.
                if (m_type == ControllerType.Gamepad)
                    return GamePad.GetState(m_player_index).IsConnected;

                return true;
            }
        }

        #endregion

        #region SaveState

        /// <summary>
        /// Call this to discard input that happened in between, so presses made before the call do
        /// not become events on the next Update.
        /// </summary>
        public void SaveState()
        {
            if (m_type == ControllerType.Gamepad)
                m_previous_gamepad = GamePad.GetState(m_player_index);
            else
                m_previous_keyboard = Keyboard.GetState();
        }

        #endregion

        #region Events

        public event ButtonPressedHandler ButtonPressed;

        #endregion

        #region Update

        /// <summary>
        /// The previous-state snapshot is replaced only after the events for this frame are raised.
        /// Each comparison therefore sees the last frame's state.
        /// </summary>
        public void Update()
        {
            if (m_type == ControllerType.Gamepad)
            {
                GamePadState state = GamePad.GetState(m_player_index);

                UpdateGamepad(state);

                m_previous_gamepad = state;
            }
            else
            {
                KeyboardState state = Keyboard.GetState();

                UpdateKeyboard(state);

                m_previous_keyboard = state;
            }
        }

        #endregion

        #region UpdateGamepad

        private void UpdateGamepad(GamePadState st)
        {
            // With no subscriber, nothing is checked, but Update still stores the new state, so no
            // presses are queued for later.
            if (ButtonPressed == null)
                return;

            // Start
            if (st.Buttons.Start == ButtonState.Pressed &&
                    m_previous_gamepad.Buttons.Start == ButtonState.Released)
                ButtonPressed(this, new ButtonPressedArgs(m_player_index, Button.Start));
            // B
            if (st.Buttons.B == ButtonState.Pressed &&
                    m_previous_gamepad.Buttons.B == ButtonState.Released)
                ButtonPressed(this, new ButtonPressedArgs(m_player_index, Button.Back));

            // A
            if (st.Buttons.A == ButtonState.Pressed &&
                    m_previous_gamepad.Buttons.A == ButtonState.Released)
                ButtonPressed(this, new ButtonPressedArgs(m_player_index, Button.Accept));
            // X
            if (st.Buttons.X == ButtonState.Pressed &&
                    m_previous_gamepad.Buttons.X == ButtonState.Released)
                ButtonPressed(this, new ButtonPressedArgs(m_player_index, Button.Buy));

            // Left stick
            if (st.ThumbSticks.Left.X < -0.5f &&
                    m_previous_gamepad.ThumbSticks.Left.X >= -0.5f)
                ButtonPressed(this, new ButtonPressedArgs(m_player_index, Button.Left));
            // The thresholds make each stick direction fire once when it passes 0.5. For example,
            // moving from 0.3 to 0.8 fires Right once, and holding it at 0.8 does not fire again
            // until it drops to 0.5 or below.
            if (st.ThumbSticks.Left.X > 0.5f &&
                    m_previous_gamepad.ThumbSticks.Left.X <= 0.5f)
                ButtonPressed(this, new ButtonPressedArgs(m_player_index, Button.Right));
            if (st.ThumbSticks.Left.Y < -0.5f &&
                    m_previous_gamepad.ThumbSticks.Left.Y >= -0.5f)
                ButtonPressed(this, new ButtonPressedArgs(m_player_index, Button.Down));
            // Positive Y on the stick is up, so it maps to Button.Up.
            if (st.ThumbSticks.Left.Y > 0.5f &&
                    m_previous_gamepad.ThumbSticks.Left.Y <= 0.5f)
                ButtonPressed(this, new ButtonPressedArgs(m_player_index, Button.Up));
        }

        #endregion

        #region UpdateKeyboard

        private void UpdateKeyboard(KeyboardState st)
        {
            if (ButtonPressed == null)
                return;

            // Only player indices One and Two have keyboard layouts: WASD with Escape, Q and R for
            // One, and the arrow keys with Space, Backspace and Enter for Two. Other indices raise
            // no events.
            if (m_player_index == PlayerIndex.One)
            {
                if (st.IsKeyDown(Keys.Escape) &&
                        m_previous_keyboard.IsKeyUp(Keys.Escape))
                    ButtonPressed(this, new ButtonPressedArgs(m_player_index, Button.Start));
                if (st.IsKeyDown(Keys.Q) &&
                        m_previous_keyboard.IsKeyUp(Keys.Q))
                    ButtonPressed(this, new ButtonPressedArgs(m_player_index, Button.Back));

                if (st.IsKeyDown(Keys.R) &&
                        m_previous_keyboard.IsKeyUp(Keys.R))
                    ButtonPressed(this, new ButtonPressedArgs(m_player_index, Button.Accept));

                if (st.IsKeyDown(Keys.A) &&
                        m_previous_keyboard.IsKeyUp(Keys.A))
                    ButtonPressed(this, new ButtonPressedArgs(m_player_index, Button.Left));
                if (st.IsKeyDown(Keys.D) &&
                        m_previous_keyboard.IsKeyUp(Keys.D))
                    ButtonPressed(this, new ButtonPressedArgs(m_player_index, Button.Right));

                if (st.IsKeyDown(Keys.S) &&
                        m_previous_keyboard.IsKeyUp(Keys.S))
                    ButtonPressed(this, new ButtonPressedArgs(m_player_index, Button.Down));
                if (st.IsKeyDown(Keys.W) &&
                        m_previous_keyboard.IsKeyUp(Keys.W))
                    ButtonPressed(this, new ButtonPressedArgs(m_player_index, Button.Up));
            }
            else if (m_player_index == PlayerIndex.Two)
            {
                if (st.IsKeyDown(Keys.Space) &&
                        m_previous_keyboard.IsKeyUp(Keys.Space))
                    ButtonPressed(this, new ButtonPressedArgs(m_player_index, Button.Start));
                if (st.IsKeyDown(Keys.Back) &&
                        m_previous_keyboard.IsKeyUp(Keys.Back))
                    ButtonPressed(this, new ButtonPressedArgs(m_player_index, Button.Back));

                if (st.IsKeyDown(Keys.Enter) &&
                        m_previous_keyboard.IsKeyUp(Keys.Enter))
                    ButtonPressed(this, new ButtonPressedArgs(m_player_index, Button.Accept));

                if (st.IsKeyDown(Keys.Left) &&
                        m_previous_keyboard.IsKeyUp(Keys.Left))
                    ButtonPressed(this, new ButtonPressedArgs(m_player_index, Button.Left));
                if (st.IsKeyDown(Keys.Right) &&
                        m_previous_keyboard.IsKeyUp(Keys.Right))
                    ButtonPressed(this, new ButtonPressedArgs(m_player_index, Button.Right));

                if (st.IsKeyDown(Keys.Down) &&
                        m_previous_keyboard.IsKeyUp(Keys.Down))
                    ButtonPressed(this, new ButtonPressedArgs(m_player_index, Button.Down));
                if (st.IsKeyDown(Keys.Up) &&
                        m_previous_keyboard.IsKeyUp(Keys.Up))
                    ButtonPressed(this, new ButtonPressedArgs(m_player_index, Button.Up));
            }
        }

        #endregion

        #region GetPosition

        /// <summary>
        /// Unlike the events, this reads the device now, so a held direction gives a value every
        /// frame. X and Y range from -1 to 1, with positive Y meaning up.
        /// </summary>
        public Vector2 GetPosition()
        {
            Vector2 position = new Vector2();

            if (m_type == ControllerType.Gamepad)
            {
                GamePadState st = GamePad.GetState(m_player_index);

                position = st.ThumbSticks.Left;

                // A pressed D-pad direction overrides the stick on that axis with full deflection.
                // The other axis keeps the stick value.
                if (st.DPad.Down == ButtonState.Pressed)
                    position.Y = -1.0f;
                else if (st.DPad.Up == ButtonState.Pressed)
                    position.Y = 1.0f;

                if (st.DPad.Left == ButtonState.Pressed)
                    position.X = -1.0f;
                else if (st.DPad.Right == ButtonState.Pressed)
                    position.X = 1.0f;
            }
            else
            {
                KeyboardState st = Keyboard.GetState();

                if (m_player_index == PlayerIndex.One)
                {
                    // When both opposite keys are held, the first one checked wins. Here, S beats
                    // W and A beats D.
                    if (st.IsKeyDown(Keys.S))
                        position.Y = -1.0f;
                    else if (st.IsKeyDown(Keys.W))
                        position.Y = 1.0f;

                    if (st.IsKeyDown(Keys.A))
                        position.X = -1.0f;
                    else if (st.IsKeyDown(Keys.D))
                        position.X = 1.0f;
                }
                else if (m_player_index == PlayerIndex.Two)
                {
                    if (st.IsKeyDown(Keys.Down))
                        position.Y = -1.0f;
                    else if (st.IsKeyDown(Keys.Up))
                        position.Y = 1.0f;

                    if (st.IsKeyDown(Keys.Left))
                        position.X = -1.0f;
                    else if (st.IsKeyDown(Keys.Right))
                        position.X = 1.0f;
                }

                // Keyboard vectors are normalized so diagonals are not faster. For example, (1, 1)
                // becomes about (0.707, 0.707). Gamepad values are returned as read.
                if (position != Vector2.Zero)
                    position.Normalize();
            }

            return position;
        }

        #endregion

        #region GetEffect

        /// <summary>
        /// Reads the right stick for gamepads. The keyboard has no equivalent, so it always gives
        /// zero.
        /// </summary>
        public Vector2 GetEffect()
        {
            Vector2 effect = new Vector2();

            if (m_type == ControllerType.Gamepad)
                effect = GamePad.GetState(m_player_index).ThumbSticks.Right;
            else
                effect = Vector2.Zero;

            return effect;
        }

        #endregion
    }

    #endregion

    #region AnyController

    /// <summary>
    /// Groups one gamepad-typed Controller per player index. Keyboard input is therefore never
    /// polled through this class.
    /// </summary>
    public class AnyController : IMenuController
    {
        #region Fields

        private Controller[] m_controllers;

        #endregion

        #region Constructor

        public AnyController()
        {
            m_controllers = new Controller[4];

            m_controllers[0] = new Controller(PlayerIndex.One);
            m_controllers[1] = new Controller(PlayerIndex.Two);
            m_controllers[2] = new Controller(PlayerIndex.Three);
            m_controllers[3] = new Controller(PlayerIndex.Four);

            // Each inner controller's events go through OnButtonPressed, which re-raises them to
            // this object's subscribers.
            foreach (Controller c in m_controllers)
                c.ButtonPressed += OnButtonPressed;
        }

        #endregion

        #region Update

        public void Update()
        {
            // Updating all four pads each frame keeps every pad's snapshot current, even when no
            // one is listening.
            foreach (Controller c in m_controllers)
                c.Update();
        }

        #endregion

        #region OnButtonPressed

        // Réenvoie l'évènement
        private void OnButtonPressed(object sender, ButtonPressedArgs args)
        {
            // Passes the original Controller as the sender, and the args carry its player index,
            // so a handler can tell which pad was pressed.
            if (ButtonPressed != null)
                ButtonPressed(sender, args);
        }

        #endregion

        #region SaveState

        /// <summary>
        /// Sends SaveState to all four pads, so any button held right now is ignored on the next
        /// Update.
        /// </summary>
        public void SaveState()
        {
            foreach (Controller c in m_controllers)
                c.SaveState();
        }

        #endregion

        #region GetNew

        public IMenuController GetNew()
        {
            return new AnyController();
        }

        #endregion

        #region Events

        public event ButtonPressedHandler ButtonPressed;

        #endregion
    }

    #endregion
}
