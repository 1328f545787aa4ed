namespace Alsaren.IUS.Common.Network.Transfer
{
    /// <summary>
    /// A plain answer: a result code and its description. Two results are equal when their codes
    /// are, so an answer compares equal to the <see cref="CCR"/> value it carries.
    /// </summary>
    public class ResultMessage : Message
    {
        /// <summary>The result code; 0 is OK.</summary>
        public int ResultCode { get; set; }

        /// <summary>What the code means.</summary>
        public string Description { get; set; }

        /// <summary>
        /// The message as a result, or null when it is another message.
        /// </summary>
        public static ResultMessage Convert(Message message)
        {
            return message as ResultMessage;
        }

        /// <summary>True when both are null or both carry the same code.</summary>
        public static bool operator ==(ResultMessage left, ResultMessage right)
        {
            return ReferenceEquals(left, right) || (!ReferenceEquals(left, null) && !ReferenceEquals(right, null) && left.ResultCode == right.ResultCode);
        }

        /// <summary>The opposite of ==.</summary>
        public static bool operator !=(ResultMessage left, ResultMessage right)
        {
            return !(left == right);
        }

        /// <summary>Equal when the codes are.</summary>
        public override bool Equals(object obj)
        {
            return obj is ResultMessage other && other == this;
        }

        /// <summary>The code.</summary>
        public override int GetHashCode()
        {
            return ResultCode;
        }
    }
}
