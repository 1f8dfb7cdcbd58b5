using System.Xml.Serialization;

namespace Tomahawk.Runtime.Logic
{
    /// <summary>
    /// Drives a pawn by sending it commands. Controllers are updated every frame.
    /// </summary>
    public abstract class XController : XObject
    {
        #region Fields
        XPawn controlledPawn;
        #endregion

        #region Constructors
        protected XController()
        {
            UpdateRequired = true;
        }
        #endregion

        #region Getters/Setters
        [XmlIgnore]
        public XPawn ControlledPawn
        {
            get { return controlledPawn; }
            set { controlledPawn = value; }
        }
        #endregion

        #region Protected methods
        /// <summary>
        /// Hands the command to the controlled pawn.
        /// </summary>
        protected void SendCommand(XPawn.PawnCommand command)
        {
            controlledPawn.ReceiveCommand(command);
        }
        #endregion
    }
}
