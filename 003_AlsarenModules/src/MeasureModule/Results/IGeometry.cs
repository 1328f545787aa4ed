/*
 * Geometry whose reference points sit in a NotificationList of WPF Point; ResetReferencePoints
 * replaces them as a whole, and Equals takes another IGeometry.
 */
using System.Windows;
using Alsaren.Infrastructure.Collections;

namespace Alsaren.Modules.MeasureModule.Results
{
    public interface IGeometry
    {
        bool IsEmpty { get; }

        bool Equals(IGeometry geometry);

        NotificationList<Point> ReferencePoints { get; }

        void ResetReferencePoints(NotificationList<Point> pts);
    }
}
