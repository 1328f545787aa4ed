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
    }
}
