namespace Alsaren.IUS.Common.Setting.ConfigModel.Parameters
{
    /// <summary>
    /// A parameter holding a long.
    /// </summary>
    public class LongParameter : Parameter<long>
    {
    }
}
