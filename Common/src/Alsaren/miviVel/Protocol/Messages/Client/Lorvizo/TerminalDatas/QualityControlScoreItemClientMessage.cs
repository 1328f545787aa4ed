namespace Alsaren.miviVel.Protocol.Messages.Client.Lorvizo.TerminalDatas
{
    /// <summary>
    /// One scoring item of a quality-control score.
    /// </summary>
    public class QualityControlScoreItemClientMessage
    {
        /// <summary>The item's place (0 sharpness, 1 marker, 2 body mark, 3 centre, 4 lesion measurement).</summary>
        public int Sort { get; set; }

        /// <summary>The item's score (0 to 10).</summary>
        public double Score { get; set; }
    }
}
