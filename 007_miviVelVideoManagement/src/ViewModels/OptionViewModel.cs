/*
 * Pairs a description, set on the base view model, with a settable value of type T.
 */
using Alsaren.miviVel.Common.Client.Shared.Common.ViewModels;

namespace miviVel.Video.Management.ViewModels
{
    public class OptionViewModel<T> : ViewModel
    {
        public T Value { get; set; }

        public OptionViewModel(string description, T value)
        {
            Description = description;
            Value = value;
        }
    }
}
