/*
 * Bundles one frame's game time with gamepad and keyboard snapshots for input event handlers.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Core.Types;
namespace Core.Engine
{
    public class InputEventArgs : EventArgs
    {
        public GameTime GameTime;
        public GamePadState GamePadState;
        public KeyboardState KeyboardState;
    }
} 
