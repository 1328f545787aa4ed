/*
 * View model for the measuring area. It has a settable Width and Height, an IsActive flag, and
 * takes the three mouse phases as separate calls, each given MouseActionArgs.
 */
using DicomDisplayPlugin.Managers.DicomMeasure;

namespace DicomDisplayPlugin.ViewModels.DicomMeasure.Areas
{
    public interface IMearsureAreaViewModel
    {
        #region 属性
        double Width { get; set; }
        double Height { get; set; }
        #endregion 属性

        #region 方法
        /// <summary>
        /// 当鼠标按下时
        /// </summary>
        void MouseDownMearsure(MouseActionArgs args);
        /// <summary>
        /// 当鼠标移动时
        /// </summary>
        void MouseMoveMearsure(MouseActionArgs args);
        /// <summary>
        /// 当鼠标抬起，需要完成一次测量
        /// </summary>
        void MouseUpMearsure(MouseActionArgs args);

        /// <summary>
        /// IsActive is settable both ways, with no change event declared here.
        /// </summary>
        bool IsActive { get; set; }

        #endregion 方法
    }
}
