/*
 * Event arguments that carry one PointInfo, which is set in the constructor and can only be read
 * from outside afterwards.
 */
using System;
using Alsaren.Modules.RenderModule;

namespace Alsaren.Modules.MeasureModule
{
    public class OperationArgs : EventArgs
    {
        public OperationArgs(PointInfo pointInfo)
        {
            PointInfo = pointInfo;
        }

        public PointInfo PointInfo { get; private set; }
    }
}
