// Stand-in for Microsoft.Xna.Framework.Net.NetworkSessionProperties (XNA 3.1), which MonoGame does not have: part of
// the in-process session service that the engine's NetworkService and FileTransferService use.
namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// Eight integer slots describing a session; a search matches the slots it sets.
    /// </summary>
    public class NetworkSessionProperties
    {
        #region Fields

        private readonly int?[] values = new int?[8];

        #endregion

        #region Properties

        /// <summary>
        /// The value in a slot, or null when it is not set.
        /// </summary>
        public int? this[int index]
        {
            get { return this.values[index]; }
            set { this.values[index] = value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// True when every slot set in the search holds the same value here.
        /// </summary>
        internal bool Matches(NetworkSessionProperties search)
        {
            if (search != null)
            {
                for (int i = 0; i < this.values.Length; i++)
                {
                    if (search.values[i].HasValue && search.values[i] != this.values[i])
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        #endregion
    }
}
