using System;
using Tomahawk.Runtime.Resources;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Tomahawk.Runtime.Input
{
    /// <summary>
    /// Delegate used when a player is silently detected pressing a key on a gamepad or keyboard
    /// </summary>
    /// <param name="padIndex">The player's pad index</param>
    /// <param name="isKeyboardActivated">Whether or not the player was detected via the keyboard</param>
    public delegate void PlayerDetectionDelegate(PlayerIndex padIndex, bool isKeyboardActivated);
}
