// Stand-in for Microsoft.Xna.Framework.GamerServices.MessageBoxIcon (XNA 3.1). MonoGame has no
// GamerServices; the engine passes Alert to Guide.BeginShowMessageBox.
namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// The icon shown in a Guide message box.
    /// </summary>
    public enum MessageBoxIcon
    {
        /// <summary>
        /// An alert icon.
        /// </summary>
        Alert = 3,
    }
}
