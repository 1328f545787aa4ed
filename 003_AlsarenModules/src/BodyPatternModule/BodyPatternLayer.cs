/*
 * A cursor layer for body patterns: each cursor move is handled first by the base layer and then
 * passed, as the same offset, to the body pattern service's mark.
 */
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.SpecificImpl.Functions;

namespace Alsaren.Modules.BodyPatternModule
{
    public class BodyPatternLayer : CursorLayer
    {
        public new const string Id = "BodyPatternLayer";

        public BodyPatternLayer()
            : base(Id)
        {
        }

        protected override bool OnMove(int dx, int dy)
        {
            base.OnMove(dx, dy);
            Alsaren.Infrastructure.ServiceManager.Instance.GetService<IBodyPatternService>().MoveMark(dx, dy);
            return false;
        }
    }
}
