using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Tomahawk.Runtime.Logic.UI
{
    /// <summary>
    /// Function delegate for Menu Item notification messages.
    /// </summary>
    public delegate void ControlNotification(string message);
}
