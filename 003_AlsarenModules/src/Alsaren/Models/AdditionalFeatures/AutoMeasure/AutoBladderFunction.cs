/*
 * Registers the bladder auto-measurement under its own Id and reuses the AutoOBFunction placement
 * encoding and double-array result parsing unchanged.
 */
using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Models.Base.ViewPorts;

namespace Alsaren.Models.AdditionalFeatures.AutoMeasure
{
    public class AutoBladderFunction : AutoOBFunction
    {
        public const string Id = "AutoBladderFunction";
        public AutoBladderFunction(IVisual visual)
            : base(visual, Id)
        { 
        }
    }
}
