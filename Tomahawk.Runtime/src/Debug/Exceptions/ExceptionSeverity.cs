using Microsoft.Xna.Framework;
using Tomahawk.Runtime.Console;

namespace Tomahawk.Runtime.Debug.Exceptions
{
    /// <summary>
    /// Describes the severity of an exception being thrown at runtime.
    /// </summary>
    public enum ExceptionSeverity
    {
        /// <summary>
        /// This exception can be ignored safely and the game will continue to run normally. 
        /// However, something unexpected might happen, specially due to having ignored previously
        /// thrown exceptions of severity type Error or above.
        /// </summary>
        Warning = 0,
        /// <summary>
        /// This exception is more serious and is likely to cause unexpected behaviros when running.
        /// This sort of exception should be avoided too, but is unlikely to cause unstability in
        /// the application.
        /// </summary>
        Error,
        /// <summary>
        /// This exception is more serious than the 2 exception types, and is likely to crash th game,
        /// or result in very unstable behaviros.
        /// This exception can be suppressed by a game invoking the SuppressDebugException function, but
        /// this is not recommended and should only be used in DEBUG mode.
        /// </summary>
        Critical,
    }
}
