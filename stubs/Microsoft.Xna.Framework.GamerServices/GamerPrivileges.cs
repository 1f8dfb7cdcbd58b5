// Stand-in for Microsoft.Xna.Framework.GamerServices.GamerPrivileges (XNA 3.1). MonoGame has no
// GamerServices; the engine's PlayerManager reads AllowOnlineSessions of a signed-in profile.
namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// What a signed-in profile is allowed to do.
    /// </summary>
    public class GamerPrivileges
    {
        #region Fields

        private readonly bool allowOnlineSessions;

        #endregion

        #region Properties

        /// <summary>
        /// True when the profile may play in online sessions.
        /// </summary>
        public bool AllowOnlineSessions
        {
            get { return this.allowOnlineSessions; }
        }

        #endregion

        #region Constructors

        internal GamerPrivileges(bool allowOnlineSessions)
        {
            this.allowOnlineSessions = allowOnlineSessions;
        }

        #endregion
    }
}
