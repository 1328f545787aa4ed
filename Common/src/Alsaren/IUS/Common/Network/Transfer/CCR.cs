namespace Alsaren.IUS.Common.Network.Transfer
{
    /// <summary>
    /// The common result codes.
    /// </summary>
    public static class CCR
    {
        /// <summary>The request succeeded.</summary>
        public static ResultMessage OK => new ResultMessage { ResultCode = 0, Description = "OK" };

        /// <summary>The request failed.</summary>
        public static ResultMessage Failed => new ResultMessage { ResultCode = 1, Description = "Failed" };

        /// <summary>No terminal was named.</summary>
        public static ResultMessage NoTerminalsProvider => new ResultMessage { ResultCode = 2, Description = "NoTerminalsProvider" };

        /// <summary>The requesting user could not be found.</summary>
        public static ResultMessage GetUserByRequestFailed => new ResultMessage { ResultCode = 3, Description = "GetUserByRequestFailed" };

        /// <summary>A named terminal is not ready.</summary>
        public static ResultMessage HaveNotReadyTerminal => new ResultMessage { ResultCode = 4, Description = "HaveNotReadyTerminal" };

        /// <summary>The terminal is busy with another user.</summary>
        public static ResultMessage TerminalBusy => new ResultMessage { ResultCode = 5, Description = "TerminalBusy" };

        /// <summary>The stored file does not exist.</summary>
        public static ResultMessage StorageFileNotExists => new ResultMessage { ResultCode = 6, Description = "StorageFileNotExists" };
    }
}
