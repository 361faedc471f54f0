/*
 * Contract for an application state: initialize, update and draw each frame, then dispose.
 */
using System;
using Microsoft.Xna.Framework;

namespace Meerkat
{
    public interface IState : IDisposable
    {
        bool Initialize();
        void Update(GameTime game_time);
        void Draw(GameTime game_time);
    }
}
