/*
 * The menu input vocabulary: logical buttons, controller kinds, and the interface that menu
 * controllers implement to raise ButtonPressed events.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Meerkat.Util
{
    public enum Button
    {
        Accept,
        Back,
        Left,
        Right,
        Up,
        Down,
        Start,
        Buy
    }

    public enum ControllerType
    {
        Keyboard,
        Gamepad
    };

    public delegate void ButtonPressedHandler(
        object sender, ButtonPressedArgs args);

    public interface IMenuController
    {
        event ButtonPressedHandler ButtonPressed;

        void Update();
        void SaveState();

        IMenuController GetNew();
    }
}
