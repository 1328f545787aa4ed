/*
 * Defines the three states, Idle, Running and Pause, that BodyPatternServiceImpl moves between.
 */
namespace Alsaren.Modules.BodyPatternModule
{
    using Alsaren.Models.Base;

    public static class BodyPatternStates
    {
        public static readonly BaseState Idle = new BaseState("Idle", 0);

        public static readonly BaseState Running = new BaseState("Running", 20);

        public static readonly BaseState Pause = new BaseState("Pause", 40);
    }
}
