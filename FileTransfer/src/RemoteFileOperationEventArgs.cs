using System;
using System.IO;

namespace FileTransfer
{
    /// <summary>
    /// Encapsultes Remote File operation progress event args
    /// </summary>
    public class RemoteFileOperationProgressEventArgs : EventArgs
    {
        #region Internal constructors
        /// <summary>
        /// Percent is stored as given; no range is enforced here.
        /// </summary>
        internal RemoteFileOperationProgressEventArgs(int percent)
        {
            // Constructor is defined as internal to prevent unauthorized instantiations of this class
            Percent = percent;
        }
        #endregion

        #region Properties
        public int Percent
        {
            get;
            private set;
        }
        #endregion Properties
    }

    /// <summary>
    /// Encapsultes Remote File operation retry event args
    /// </summary>
    public class RemoteFileOperationRetryEventArgs : EventArgs
    {
        #region Internal constructors
        /// <summary>
        /// RetryCount is stored as given, with no check that it is positive.
        /// </summary>
        internal RemoteFileOperationRetryEventArgs(int count)
        {
            // Constructor is defined as internal to prevent unauthorized instantiations of this class
            RetryCount = count;
        }
        #endregion


        #region Properties
        /// <summary>
        /// Number of retries
        /// </summary>
        public int RetryCount
        {
            get;
            private set;
        }
        #endregion Properties
    }

    /// <summary>
    /// Encapsultes Remote File operation completed event args
    /// </summary>
    public class RemoteFileOperationCompletedEventArgs : EventArgs
    {
        #region Internal constructors
        /// <summary>
        /// Carries the final status of a remote file operation to completion handlers.
        /// </summary>
        internal RemoteFileOperationCompletedEventArgs(RemoteFileOperationStatusEnum status)
        {
            // Constructor is defined as internal to prevent unauthorized instantiations of this class
            Status = status;
        }
        #endregion

        #region Properties
        public RemoteFileOperationStatusEnum Status
        {
            get;
            private set;
        }
        #endregion Properties
    }
}
