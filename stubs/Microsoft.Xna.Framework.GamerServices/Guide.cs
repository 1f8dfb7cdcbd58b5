// Stand-in for Microsoft.Xna.Framework.GamerServices.Guide (XNA 3.1), the console's sign-in,
// billing and system dialog service, which MonoGame does not have. Here the licence is never
// paid: IsTrialMode answers true until a test switches it with the internal Purchased property.
// No profile signs in, the marketplace never sells, and every dialog completes at once:
// a message box reports what a dismissed box reports (no button), the storage device selector
// picks the one device there is, the folder given by MELMEVAN_STORAGE.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// Licence state and the system dialogs.
    /// </summary>
    public static class Guide
    {
        #region Fields

        private static bool simulateTrialMode;

        #endregion

        #region Properties

        /// <summary>
        /// True while the game runs without a paid licence, which is always, unless a test has
        /// set Purchased.
        /// </summary>
        public static bool IsTrialMode
        {
            get { return !Purchased; }
        }

        /// <summary>
        /// Asks for trial behaviour while debugging. The licence here is a trial already, so this
        /// never changes IsTrialMode: it can neither unlock nor re-lock the game.
        /// </summary>
        public static bool SimulateTrialMode
        {
            get { return simulateTrialMode; }
            set { simulateTrialMode = value; }
        }

        /// <summary>
        /// True while a system dialog is on screen. Every dialog here closes as it opens, so no
        /// dialog is ever left showing.
        /// </summary>
        public static bool IsVisible
        {
            get { return false; }
        }

        /// <summary>
        /// Whether the full game has been bought. Only tests set it (InternalsVisibleTo); the
        /// game has no way to buy.
        /// </summary>
        internal static bool Purchased { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Opens the sign-in pane. No profile can sign in on this machine, so it closes with
        /// SignedInGamers unchanged (empty).
        /// </summary>
        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
        }

        /// <summary>
        /// Opens the marketplace offer for the game. No purchase can be completed here, so the
        /// licence stays a trial.
        /// </summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
        }

        /// <summary>
        /// Shows a message box. Its title and text go to the standard output, and it is dismissed
        /// at once: the callback runs before this returns and EndShowMessageBox gives null.
        /// </summary>
        public static IAsyncResult BeginShowMessageBox(PlayerIndex player, string title, string text, IEnumerable<string> buttons, int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            System.Console.WriteLine("[Guide] " + title + ": " + text);
            return CompletedAsyncResult.Complete(null, null, callback, state);
        }

        /// <summary>
        /// The index of the button that closed the box, or null when it was dismissed.
        /// </summary>
        public static int? EndShowMessageBox(IAsyncResult result)
        {
            return (int?)CompletedAsyncResult.End(result);
        }

        /// <summary>
        /// Shows the storage device selector. There is one device, the storage folder, and the
        /// selector picks a lone device without asking, so it completes at once with it.
        /// </summary>
        public static IAsyncResult BeginShowStorageDeviceSelector(PlayerIndex player, AsyncCallback callback, object state)
        {
            return CompletedAsyncResult.Complete(new StorageDevice(), null, callback, state);
        }

        /// <summary>
        /// The device chosen in the selector.
        /// </summary>
        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
        {
            return (StorageDevice)CompletedAsyncResult.End(result);
        }

        #endregion
    }
}
