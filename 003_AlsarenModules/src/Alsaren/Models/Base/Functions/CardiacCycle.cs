using System.Windows;

namespace Alsaren.Models.Base.Functions
{
    /// <summary>
    /// One heart cycle found on a Doppler trace: its index and its landmark points (time, velocity).
    /// </summary>
    public class CardiacCycle
    {
        /// <summary>Makes the cycle.</summary>
        public CardiacCycle(Point systoleStart, Point diastoleEnd, Point peakSystolic, Point minimumAbsoluteVelocity, int index)
        {
            Index = index;
            SystoleStart = systoleStart;
            PeakSystolic = peakSystolic;
            MinimumAbsoluteVelocity = minimumAbsoluteVelocity;
            DiastoleEnd = diastoleEnd;
        }

        /// <summary>The cycle's number on the trace.</summary>
        public int Index { get; private set; }

        /// <summary>Start of systole.</summary>
        public Point SystoleStart { get; private set; }

        /// <summary>Peak systolic velocity.</summary>
        public Point PeakSystolic { get; private set; }

        /// <summary>The smallest absolute velocity of the cycle.</summary>
        public Point MinimumAbsoluteVelocity { get; private set; }

        /// <summary>End of diastole.</summary>
        public Point DiastoleEnd { get; private set; }
    }
}
