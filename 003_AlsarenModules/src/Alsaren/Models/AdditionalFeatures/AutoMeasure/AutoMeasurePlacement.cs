/*
 * Describes what the user placed for an auto measurement. It holds the host area whose viewport
 * and original visual are used, the RecordParams passed to the native compute call, and the placed
 * points. AutoIMTPlacement adds the IMT wall type that AutoIMTFunction reads.
 */
using System.Windows;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base.VisualAreas;

namespace Alsaren.Models.AdditionalFeatures.AutoMeasure
{
    public interface IAutoMeasurePlacement
    {
        IVisualArea HostArea { get; }

        IReadableList<Point> Points { get; }

        RecordParams Calculator { get; }
    }

    public class AutoMeasurePlacement : IAutoMeasurePlacement
    {
        public IVisualArea HostArea
        {
            get;
            private set;
        }

        public IReadableList<Point> Points
        {
            get;
            private set;
        }

        public RecordParams Calculator
        {
            get;
            private set;
        }

        public AutoMeasurePlacement(IVisualArea hostArea, RecordParams calculator, params Point[] points)
        {
            HostArea = hostArea;
            Calculator = calculator;
            // A null params array becomes an empty list, so Points is never null and the Count
            // checks in the functions do not throw.
            Points = new NotificationList<Point>(points ?? new Point[0]);
        }
    }

    public class AutoIMTPlacement : AutoMeasurePlacement
    {
        public IMTType ImtType
        {
            get;
            private set;
        }
        public AutoIMTPlacement(IVisualArea hostArea, RecordParams calculator, IMTType imtType, params Point[] points)
            : base(hostArea, calculator, points)
        {
            ImtType = imtType;
        }
    }
}
