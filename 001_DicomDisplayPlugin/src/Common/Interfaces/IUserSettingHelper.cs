/*
 * Adds Write and Delete to ISettingHelper's Read, giving a writable setting store.
 */
namespace DicomDisplayPlugin.Common.Interfaces
{
    public interface IUserSettingHelper:ISettingHelper
    {
        void Write(ISetting param);

        void Delete();
    }
}
