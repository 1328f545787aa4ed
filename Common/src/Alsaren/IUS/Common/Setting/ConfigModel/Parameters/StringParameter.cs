namespace Alsaren.IUS.Common.Setting.ConfigModel.Parameters
{
    /// <summary>
    /// A parameter holding a string.
    /// </summary>
    public class StringParameter : Parameter<string>
    {
    }
}
