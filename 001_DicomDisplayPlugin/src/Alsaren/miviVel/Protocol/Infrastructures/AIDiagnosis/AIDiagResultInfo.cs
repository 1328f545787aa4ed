namespace Alsaren.miviVel.Protocol.Infrastructures.AIDiagnosis
{
    /// <summary>
    /// The AI result of one frame of an exam.
    /// </summary>
    public class AIDiagResultInfo
    {
        /// <summary>The frame's index.</summary>
        public int Index { get; set; }

        /// <summary>The number of frames of the exam.</summary>
        public int FrameCount { get; set; }

        /// <summary>The frame's result.</summary>
        public AIDiagResultPerImageInfo AIDiagResult { get; set; }
    }
}
