/*
 * Enumerates the outcomes a modal page can report, with Idle as zero.
 */
namespace Alsaren.miviVel.Common.Client.Shared.Common.ViewModels
{
    /// <summary>
    /// 模态页面的结果
    /// </summary>
    public enum ModalPageResult
    {
        Idle = 0,

        Close = 1,

        Login = 2,

        Submit = 3,

        Cancel = 4,

        Skip = 5,
    }
}
