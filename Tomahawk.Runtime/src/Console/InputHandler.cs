using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Tomahawk.Runtime.Console
{
    /// <summary>
    /// Delegate for local input handling of console commands.
    /// </summary>
    /// <param name="str"></param>
    public delegate void InputHandler(string str);
}
