/*
 * Defines the shared BaseState instances that measure items move between; each pairs a name with a
 * number, and items compare their current state against these instances.
 */
using Alsaren.Models.Base;

namespace Alsaren.Modules.MeasureModule.Items
{
    public static class ItemStates
    {
        public static readonly BaseState Idle = new BaseState("Idle", 0);
        public static readonly BaseState Initialized = new BaseState("Initialized", 1);
        public static readonly BaseState Waiting = new BaseState("Waiting", 2);
        public static readonly BaseState Running = new BaseState("Running", 4);
        public static readonly BaseState Finished = new BaseState("Finished", 16);
    }
}
