// Stand-in for Microsoft XNA Framework 3.1: gamepads and keyboard whose states are set from outside.
using System;
using System.Collections.Generic;
using ButtonName = Microsoft.Xna.Framework.Input.Buttons;

namespace Microsoft.Xna.Framework.Input
{
    public enum ButtonState
    {
        Released,
        Pressed
    }

    /// <summary>
    /// Unlike XNA, where Buttons is a flags enum with one bit per button, these values run from 0
    /// to 7 and cannot be combined.
    /// </summary>
    public enum Buttons
    {
        A,
        B,
        X,
        Start,
        DPadUp,
        DPadDown,
        DPadLeft,
        DPadRight
    }

    public enum Keys
    {
        Back = 8,
        Enter = 13,
        Escape = 27,
        Space = 32,
        Left = 37,
        Up = 38,
        Right = 39,
        Down = 40,
        A = 65,
        D = 68,
        Q = 81,
        R = 82,
        S = 83,
        W = 87
    }

    public struct GamePadButtons
    {
        public ButtonState A;
        public ButtonState B;
        public ButtonState X;
        public ButtonState Start;
    }

    public struct GamePadThumbSticks
    {
        public Vector2 Left;
        public Vector2 Right;
    }

    public struct GamePadDPad
    {
        public ButtonState Up;
        public ButtonState Down;
        public ButtonState Left;
        public ButtonState Right;
    }

    /// <summary>
    /// A state built from sticks, triggers and pressed buttons is connected; the default one is
    /// not.
    /// </summary>
    public struct GamePadState
    {
        private bool m_connected;
        private GamePadButtons m_buttons;
        private GamePadThumbSticks m_thumb_sticks;
        private GamePadDPad m_dpad;

        /// <summary>
        /// Both trigger values are ignored and kept nowhere, unlike XNA, whose state reports them.
        /// </summary>
        public GamePadState(Vector2 left_thumb_stick, Vector2 right_thumb_stick, float left_trigger,
            float right_trigger, params ButtonName[] buttons)
        {
            m_connected = true;
            m_thumb_sticks = new GamePadThumbSticks { Left = left_thumb_stick, Right = right_thumb_stick };
            List<ButtonName> pressed = new List<ButtonName>(buttons);
            Func<ButtonName, ButtonState> state = button =>
                pressed.Contains(button) ? ButtonState.Pressed : ButtonState.Released;
            m_buttons = new GamePadButtons { A = state(ButtonName.A), B = state(ButtonName.B), X = state(ButtonName.X), Start = state(ButtonName.Start) };
            m_dpad = new GamePadDPad
            {
                Up = state(ButtonName.DPadUp),
                Down = state(ButtonName.DPadDown),
                Left = state(ButtonName.DPadLeft),
                Right = state(ButtonName.DPadRight)
            };
        }

        public bool IsConnected { get { return m_connected; } }
        public GamePadButtons Buttons { get { return m_buttons; } }
        public GamePadThumbSticks ThumbSticks { get { return m_thumb_sticks; } }
        public GamePadDPad DPad { get { return m_dpad; } }
    }

    public static class GamePad
    {
        private static GamePadState[] s_states = new GamePadState[4];

        /// <summary>
        /// This returns whatever SetState last stored, and a pad never set reads as not connected;
        /// XNA polls the real controller instead.
        /// </summary>
        public static GamePadState GetState(PlayerIndex index)
        {
            return s_states[(int)index];
        }

        internal static void SetState(PlayerIndex index, GamePadState state)
        {
            s_states[(int)index] = state;
        }
    }

    public struct KeyboardState
    {
        private Keys[] m_pressed;

        public KeyboardState(params Keys[] keys)
        {
            m_pressed = keys;
        }

        public bool IsKeyDown(Keys key)
        {
            return m_pressed != null && Array.IndexOf(m_pressed, key) >= 0;
        }

        public bool IsKeyUp(Keys key)
        {
            return !IsKeyDown(key);
        }
    }

    public static class Keyboard
    {
        private static KeyboardState s_state;

        public static KeyboardState GetState()
        {
            return s_state;
        }

        internal static void SetState(KeyboardState state)
        {
            s_state = state;
        }
    }
}
