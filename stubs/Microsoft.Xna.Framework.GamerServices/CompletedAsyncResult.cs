// Helper of the GamerServices and Net stand-ins (not an XNA type): the IAsyncResult of a Guide or
// NetworkSession call that finishes at once. In this port message boxes, device selectors and
// in-process sessions complete during the Begin call, which also invokes the callback.
using System;
using System.Threading;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// The result of an operation that completed synchronously, holding its outcome for the
    /// matching End call.
    /// </summary>
    internal class CompletedAsyncResult : IAsyncResult
    {
        #region Fields

        private readonly object asyncState;
        private readonly object result;
        private readonly Exception error;
        private ManualResetEvent waitHandle;

        #endregion

        #region Properties

        public object AsyncState
        {
            get { return this.asyncState; }
        }

        public WaitHandle AsyncWaitHandle
        {
            get
            {
                if (this.waitHandle == null)
                {
                    this.waitHandle = new ManualResetEvent(true);
                }
                return this.waitHandle;
            }
        }

        public bool CompletedSynchronously
        {
            get { return true; }
        }

        public bool IsCompleted
        {
            get { return true; }
        }

        #endregion

        #region Constructors

        private CompletedAsyncResult(object result, Exception error, object asyncState)
        {
            this.result = result;
            this.error = error;
            this.asyncState = asyncState;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Makes the completed result and invokes the callback with it, as an asynchronous call
        /// that finishes at once does.
        /// </summary>
        internal static IAsyncResult Complete(object result, Exception error, AsyncCallback callback, object asyncState)
        {
            CompletedAsyncResult asyncResult = new CompletedAsyncResult(result, error, asyncState);
            if (callback != null)
            {
                callback(asyncResult);
            }
            return asyncResult;
        }

        /// <summary>
        /// The outcome of the operation for its End call: the error is thrown again there.
        /// </summary>
        internal static object End(IAsyncResult asyncResult)
        {
            CompletedAsyncResult completed = asyncResult as CompletedAsyncResult;
            if (completed == null)
            {
                throw new ArgumentException("The IAsyncResult did not come from the matching Begin call.", "asyncResult");
            }
            if (completed.error != null)
            {
                throw completed.error;
            }
            return completed.result;
        }

        #endregion
    }
}
