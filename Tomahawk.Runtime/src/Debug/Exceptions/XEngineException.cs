using System;
using Microsoft.Xna.Framework;

namespace Tomahawk.Runtime.Debug.Exceptions
{
    /// <summary>
    /// Represents the exception that is thrown when an unspecified error occurs the engine.
    /// </summary>
    public class XEngineException : Exception
    {
        /// <summary>
        /// [get, set] The actual severity of the exception instance
        /// </summary>
        private ExceptionSeverity severity;

        /// <summary>
        /// [get, set] The actual severity of the exception instance
        /// </summary>
        public ExceptionSeverity Severity
        {
            get
            {
                return severity;
            }
            set
            {
                severity = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the system exception class XEngineException.
        /// </summary>
        /// <param name="severity">Determines the severity of the excpetion instance</param>
        /// <param name="msg">The exception message of this current exception.</param>
        /// <param name="innerException">The inner exception.</param>
        public XEngineException(ExceptionSeverity severity, string msg, Exception innerException)
            : base(msg, innerException)
        {
            this.severity = severity;
            string prefix = "";
            // Red unless the severity is Warning; an unknown severity gets no prefix.
            Color color = Color.Red;
            switch (severity)
            {
                case ExceptionSeverity.Critical:
                    prefix = "CRITICAL ERROR: ";
                    break;
                case ExceptionSeverity.Error:
                    prefix = "ERROR: ";
                    break;
                case ExceptionSeverity.Warning:
                    prefix = "WARNING: ";
                    color = Color.Yellow;
                    break;
            }
            Engine.Instance.DebugConsole.Write(prefix + msg, color);
        }
    };
}
