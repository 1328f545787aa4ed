namespace Alsaren.miviVel.Push.Configuration
{
    /// <summary>
    /// A stream state change with its optional number (such as a buffering percent) or text (such
    /// as the URL).
    /// </summary>
    public class LiveStatusData
    {
        /// <summary>
        /// The new state.
        /// </summary>
        public LiveStatus Status { get; }

        /// <summary>
        /// The number that came with the state, 0 when none.
        /// </summary>
        public int Value { get; }

        /// <summary>
        /// The text that came with the state, empty when none.
        /// </summary>
        public string Message { get; }

        /// <summary>
        /// A state with nothing attached.
        /// </summary>
        public LiveStatusData(LiveStatus status) : this(status, 0, string.Empty)
        {
        }

        /// <summary>
        /// A state with a number.
        /// </summary>
        public LiveStatusData(LiveStatus status, int value) : this(status, value, string.Empty)
        {
        }

        /// <summary>
        /// A state with a text.
        /// </summary>
        public LiveStatusData(LiveStatus status, string message) : this(status, 0, message)
        {
        }

        private LiveStatusData(LiveStatus status, int value, string message)
        {
            Status = status;
            Value = value;
            Message = message;
        }
    }
}
