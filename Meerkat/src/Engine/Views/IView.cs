/*
 * Contract for a match view: it is initialized with the settings, then updated and drawn each
 * frame, then disposed.
 */
using System;
using Microsoft.Xna.Framework;

namespace Meerkat.Engine.Views
{
    interface IView : IDisposable
    {
        bool Initialize(GameSettings settings);
        void Draw(GameTime game_time);
        void Update(GameTime game_time);
    }
}
