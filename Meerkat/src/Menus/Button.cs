/*
 * A menu item that keeps the base Up/Down focus handling. On Accept it also plays the "click" cue
 * and raises OnClick.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Meerkat.Util;

namespace Meerkat.Menus
{
    /// <summary>
    /// Represents a clickable button in a menu form
    /// </summary>
    public class Button : MenuItem
    {
        public event OnClickHandler OnClick;
        public delegate void OnClickHandler(object sender, EventArgs args);

        public Button(string caption, Menu menu) : base(caption, menu) { }

        public override void ButtonPressed(ButtonPressedArgs args)
        {
            base.ButtonPressed(args);

            switch (args.Button)
            {
                case Meerkat.Util.Button.Accept:
                    Application.Instance.ResourceManager.SoundBank.PlayCue("click");
                    // Raised without a null check, so a handler must be subscribed before this
                    // button can receive Accept.
                    OnClick(this, EventArgs.Empty);
                    break;

                default:
                    break;
            }
        }
    }
}
