/*
 * Carries one boolean, given in the constructor and also publicly settable.
 */
namespace DicomDisplayPlugin.Managers.DicomMeasure
{
    public class IsValueChangedArgs
    {
        public bool Value { get; set; }
        public IsValueChangedArgs(bool value)
        {
            Value=value;
        }

    }
}
