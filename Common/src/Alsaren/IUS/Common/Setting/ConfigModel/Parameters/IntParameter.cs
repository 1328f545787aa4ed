namespace Alsaren.IUS.Common.Setting.ConfigModel.Parameters
{
    /// <summary>
    /// A parameter holding a int.
    /// </summary>
    public class IntParameter : Parameter<int>
    {
    }
}
