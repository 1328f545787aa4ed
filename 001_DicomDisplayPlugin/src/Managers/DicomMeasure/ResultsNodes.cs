/*
 * Pairs a short display name with the measurement feature it belongs to; both are fixed at
 * construction, and DicomFeatureNode is the concrete node type, adding nothing else.
 */
using DicomDisplayPlugin.Managers.DicomMeasure.Measure.Features;

namespace DicomDisplayPlugin.Managers.DicomMeasure
{
    /// <summary>
    /// 结果节点抽象类
    /// </summary>
    public abstract class ResultsNode
    {
        /// <summary>
        /// 测量类型
        /// </summary>
        public DicomMeasureFeature DicomMeasureFeature { get; }

        /// <summary>
        /// Has a private setter but only the constructor assigns it, so it does not change after
        /// creation.
        /// </summary>
        public string BriefName { get; private set; }
                                
        protected ResultsNode(string briefName, DicomMeasureFeature dicomMeasureFeature)
        {
            this.BriefName = briefName;
            this.DicomMeasureFeature = dicomMeasureFeature;
        }
    }

    /// <summary>
    /// 项目节点
    /// </summary>
    public class DicomFeatureNode : ResultsNode
    {
        public DicomFeatureNode(string briefName, DicomMeasureFeature dicomMeasureFeature) : base(briefName, dicomMeasureFeature)
        {
        }
    }
}
