/*
 * Abstract base for a measuring area that holds size and active state and has no-op mouse hooks,
 * which subclasses override to measure. Width and Height notify on every assignment, while
 * IsActive acts only on real changes.
 */
using DicomDisplayPlugin.Managers.DicomMeasure;
using Alsaren.IUS.Common.Client.ViewModels;

namespace DicomDisplayPlugin.ViewModels.DicomMeasure.Areas
{
    public abstract class MearsureAreaViewModelBase : ViewModel, IMearsureAreaViewModel
    {
        private double _width;
        private double _height;
        private bool _isActive;

        public double Width
        {
            get { return _width; }
            set
            {
                _width = value;
                OnPropertyChanged(() => Width);
            }
        }

        public double Height
        {
            get { return _height; }
            set
            {
                _height = value;
                OnPropertyChanged(() => Height);
            }
        }

        public bool IsActive
        {
            get
            {
                return _isActive;
            }
            set
            {
                if (_isActive != value)
                {
                    _isActive = value;
                    // Called after the field is updated and before the notification, so an
                    // override sees the new value and handlers of the notification see any state
                    // the override set.
                    OnActiveChanged(_isActive);
                    OnPropertyChanged(() => IsActive);
                }

            }
        }

        /// <summary>
        /// Empty by default, so a subclass that overrides nothing ignores mouse input.
        /// </summary>
        public virtual void MouseDownMearsure(MouseActionArgs args)
        {
        }

        public virtual void MouseMoveMearsure(MouseActionArgs args)
        {
        }

        public virtual void MouseUpMearsure(MouseActionArgs args)
        {
        }

        protected virtual void OnActiveChanged(bool value)
        {

        }
    }
}
