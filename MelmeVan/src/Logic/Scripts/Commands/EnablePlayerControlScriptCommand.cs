/*
 * Sets whether the first local controller is player-driven: OnInitialize caches that controller as
 * a PlayerController, and OnTrigger copies the XML-loaded Enable flag into its ControlledByPlayer,
 * so initialization must run before triggering.
 */
using Tomahawk.Runtime.Logic;
using System.Xml.Serialization;
using MelmeVan.Logic.Pawns;

namespace MelmeVan.Logic.Scripts.Commands
{
    public class EnablePlayerControlScriptCommand : ScriptCommand
    {
        #region VARIABLES
        /// <summary>
        /// Loaded from the script's Enable XML element.
        /// </summary>
        [XmlElement("Enable")]
        public bool Enable;

        private PlayerController pController;
        #endregion
        #region METODOS

        #region METODOS XOBJECT
        protected override void OnInitialize()
        {
            base.OnInitialize();
            // Only the first local controller is affected.
            pController = XWorld.Instance.GetLocalControllers()[0] as PlayerController;
        }
        #endregion
        #region METODOS SCRIPTCOMMAND
        public override void OnTrigger()
        {
            base.OnTrigger();
            this.pController.ControlledByPlayer = this.Enable;
        }

        public override bool OnUpdate(float elapsedTime)
        {
            // Returns true on every call and ignores elapsedTime.
            return true;
        }
        #endregion
        #endregion
    }
}
