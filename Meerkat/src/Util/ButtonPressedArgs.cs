/*
 * Event data carrying which Button was pressed and the PlayerIndex of the player who pressed it.
 */
using System;

using Microsoft.Xna.Framework;

namespace Meerkat.Util
{
    public class ButtonPressedArgs : EventArgs
    {
        public PlayerIndex Player;
        public Button Button;

        /// <summary>
        /// Stores both arguments in the public fields as given.
        /// </summary>
        public ButtonPressedArgs(PlayerIndex index, Button button)
        {
            Player = index;
            Button = button;
        }
    }
}
