/*
 * A read-only ISetting source; IUserSettingHelper adds Write and Delete to it.
 */
namespace DicomDisplayPlugin.Common.Interfaces
{
    public interface ISettingHelper
    {
        ISetting Read();
    }
}
