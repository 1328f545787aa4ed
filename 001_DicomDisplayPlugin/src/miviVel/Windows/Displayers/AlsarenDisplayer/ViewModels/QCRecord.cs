namespace miviVel.Windows.Displayers.AlsarenDisplayer.ViewModels
{
    /// <summary>
    /// One account's quality-control score as the scoring page lists it.
    /// </summary>
    public class QCRecord
    {
        /// <summary>
        /// A score given by the account <paramref name="id"/>.
        /// </summary>
        public QCRecord(string id)
        {
            Id = id;
        }

        /// <summary>The scoring account's id.</summary>
        public string Id { get; }

        /// <summary>The exam data scored.</summary>
        public string SelectedImgId { get; set; }

        /// <summary>The opinion.</summary>
        public string QCOpinions { get; set; }

        /// <summary>The total score.</summary>
        public double QCScore { get; set; }

        /// <summary>The scoring account's name.</summary>
        public string QCPersonnel { get; set; }

        /// <summary>When it was scored, local time as text.</summary>
        public string QCTime { get; set; }

        /// <summary>The total score.</summary>
        public double ComprehensiveScore { get; set; }

        /// <summary>Image sharpness.</summary>
        public double ImageSharpnessScore { get; set; }

        /// <summary>Image marker.</summary>
        public double ImageMarkerScore { get; set; }

        /// <summary>Body mark.</summary>
        public double ImageBodyMarkScore { get; set; }

        /// <summary>Centred image.</summary>
        public double CenterImageScore { get; set; }

        /// <summary>Positive lesion measurement.</summary>
        public double PositiveLesionMeasurementScore { get; set; }
    }
}
