namespace Alsaren.IUS.Common.Setting.ConfigModel.Parameters
{
    /// <summary>
    /// A parameter holding a bool.
    /// </summary>
    public class BoolParameter : Parameter<bool>
    {
    }
}
