using System;
using Microsoft.Xna.Framework.Input;

namespace Tomahawk.Runtime.Console
{
    /// <summary>
    /// Defines the strings a key produces with and without the Shift and Alt modifiers.
    /// </summary>
    internal struct KeyBinding
    {
        public Keys Key;

        public string UnmodifiedString;

        public string ShiftString;

        public string AltString;

        public string ShiftAltString;

        public KeyBinding(Keys key, string unmodifiedString, string shiftString = "", string altString = "", string shiftAltString = "")
        {
            Key = key;
            UnmodifiedString = unmodifiedString;
            ShiftString = shiftString;
            AltString = altString;
            ShiftAltString = shiftAltString;
        }
    }
}
