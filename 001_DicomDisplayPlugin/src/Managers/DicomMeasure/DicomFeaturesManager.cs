/*
 * Works on a feature list it is given rather than one it creates: it removes standard-line
 * features or single features from that list, and it computes the bounding rectangle of a set of
 * points. DicomMeasureManager passes in the same list instance that it built with its own change
 * callback, so removals made here edit that shared collection.
 */
using System.Collections.Generic;
using System.Linq;
using DicomDisplayPlugin.Common.Utilities.UnitConvert;
using Alsaren.IUS.Common;

namespace DicomDisplayPlugin.Managers.DicomMeasure
{
    public class DicomFeaturesManager
    {
        #region Fields

        /// <summary>
        /// May be null; the removal methods guard it with ?. and then do nothing.
        /// </summary>
        private readonly NotificationList<IDicomItemFeature> _dicomMeasureFeatures;

        #endregion

        #region Properties

        public int MathRoundDecimals => 2;

        public double Width { get; set; }

        public double Height { get; set; }

        /// <summary>
        /// Each read returns a new snapshot list, so later additions or removals do not show up in
        /// a result taken earlier.
        /// </summary>
        public IReadOnlyList<IDicomItemFeature> DicomMeasureItems => _dicomMeasureFeatures.ToList();

        #endregion

        #region Constructors

        public DicomFeaturesManager(NotificationList<IDicomItemFeature> dicomMeasureFeatures)
        {
            _dicomMeasureFeatures = dicomMeasureFeatures;
        }

        #endregion

        #region Public methods

        public void ClearStandardLine()
        {
            // The matches are collected into a separate list first, so the source list is not
            // modified while it is being enumerated.
            var dels = _dicomMeasureFeatures?.Where(v => v is DicomDisplayPlugin.Managers.DicomMeasure.Features.DicomStandardLineFeature).ToList();

            if (dels != null)
            {
                foreach (var item in dels)
                {
                    _dicomMeasureFeatures?.Remove(item);
                }
            }
        }

        public void RemoveDicomItemFeature(IDicomItemFeature dicomItemFeature)
        {
            _dicomMeasureFeatures?.Remove(dicomItemFeature);
        }

        #endregion

        #region Public methods


        public MeasureDicomRect GetDicomRectFromPoints(IReadOnlyList<MeasureDicomPoint> points)
        {
            var xs = new List<double>();
            var ys = new List<double>();

            foreach (var p in points)
            {
                xs.Add(p.X);
                ys.Add(p.Y);
            }

            // An empty points list makes Min throw InvalidOperationException. Example: (1,5),
            // (4,2) and (3,7) give left 1, right 4, top 2 and bottom 7, so the rectangle has X 1,
            // Y 2, width 3 and height 5.
            var left = xs.Min();
            var right = xs.Max();
            var top = ys.Min();
            var bottom = ys.Max();

            return new MeasureDicomRect(new MeasureDicomPoint(left, top), new MeasureDicomPoint(right, bottom));
        }

        #endregion
    }
}
