/*
 * Groups three custom comment view models as the first, second and third comment rows, holding the
 * references it is given and adding no behavior of its own.
 */
using Alsaren.IUS.Common.Client.ViewModels;

namespace Alsaren.miviVel.Common.Client.Plugins.Lorvizo.ViewModels.Measure
{
    public class CommentGroupViewModel:ViewModel
    {
        /// <summary>
        /// 第一行备注
        /// </summary>
        public CustomCommentViewModel FirstComment { get; }
        /// <summary>
        /// 第二行备注
        /// </summary>
        public CustomCommentViewModel SecondComment { get; }
        /// <summary>
        /// 第三行备注
        /// </summary>
        public CustomCommentViewModel ThirdComment { get; }
        /// <summary>
        /// 构造器
        /// </summary>
        /// <param name="firstComment">第一行备注</param>
        /// <param name="secondComment">第二行备注</param>
        /// <param name="thirdComment">第三行备注</param>
        public CommentGroupViewModel(CustomCommentViewModel firstComment,
            CustomCommentViewModel secondComment,
            CustomCommentViewModel thirdComment)
        {
            // Arguments are stored as given with no null check, and the get-only properties keep
            // the rows fixed after construction.
            FirstComment = firstComment;
            SecondComment = secondComment;
            ThirdComment = thirdComment;
        }
    }
}
