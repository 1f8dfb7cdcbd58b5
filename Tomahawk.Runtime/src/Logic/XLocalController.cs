using System.Xml.Serialization;
using Tomahawk.Runtime.Player;

namespace Tomahawk.Runtime.Logic
{
    /// <summary>
    /// A controller driven by a local player's input.
    /// </summary>
    public abstract class XLocalController : XController
    {
        #region Fields
        PlayerManager.Player associatedPlayer;
        #endregion

        #region Getters/Setters
        /// <summary>
        /// The player whose input drives this controller.
        /// </summary>
        [XmlIgnore]
        public PlayerManager.Player AssociatedPlayer
        {
            get { return associatedPlayer; }
            set { associatedPlayer = value; }
        }
        #endregion
    }
}
