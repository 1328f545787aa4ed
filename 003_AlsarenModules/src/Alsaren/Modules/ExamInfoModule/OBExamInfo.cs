using System.ComponentModel;

namespace Alsaren.Modules.ExamInfoModule
{
    /// <summary>
    /// Obstetric information of an exam; changes raise <see cref="PropertyChanged"/>.
    /// </summary>
    public class OBExamInfo : INotifyPropertyChanged
    {
        private int? _gestationalAge;
        private int? _fetusNumber;
        /// <summary>Raised after a property changed.</summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The gestational age in days (from the LMP), when known.</summary>
        public int? GestationalAge
        {
            get { return _gestationalAge; }
            set
            {
                _gestationalAge = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("GestationalAge"));
            }
        }

        /// <summary>The number of fetuses, when known.</summary>
        public int? FetusNumber
        {
            get { return _fetusNumber; }
            set
            {
                _fetusNumber = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("FetusNumber"));
            }
        }
    }
}
