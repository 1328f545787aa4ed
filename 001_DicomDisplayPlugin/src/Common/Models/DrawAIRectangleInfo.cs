/*
 * Plain data holder that pairs an image's original width and height with an AI diagnosis result.
 * It has no logic of its own, and all three properties are freely settable.
 */
using Alsaren.miviVel.Protocol.Infrastructures.AIDiagnosis;

namespace DicomDisplayPlugin.Common.Models
{
    public class DrawAIRectangleInfo
    {
        /// <summary>
        /// 图像原始宽度
        /// </summary>
        public double ImageWidth { get; set; }

        /// <summary>
        /// 图像原始高度
        /// </summary>
        public double ImageHeight { get; set; }

        /// <summary>
        /// AI诊断结果详情
        /// </summary>
        public AIDiagResultInfo AIDiagResultInfo { get; set; }
    }
}
