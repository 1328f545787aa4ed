/*
 * Defines named measurement states as shared BaseState instances. Each has a name and a distinct
 * integer from 0 to 80 in steps of ten. It also defines event arguments that carry the old and new
 * state of one transition.
 */
using System;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Models.Base;

namespace Alsaren.Modules.MeasureModule
{
    public class MeasurementStatus
    {
        /// <summary>
        /// These are static readonly instances, so code compares states against these shared
        /// objects. The integers rise in the order the states are declared.
        /// </summary>
        public static readonly BaseState Idle = new BaseState("Idle", 0);
        public static readonly BaseState ViewResult = new BaseState("ViewResult", 10);
        public static readonly BaseState PauseWithUI = new BaseState("PauseWithUI", 20);
        public static readonly BaseState Retain = new BaseState("Retain", 30);
        public static readonly BaseState Pause = new BaseState("Pause", 40);
        public static readonly BaseState PauseWithClipImage = new BaseState("PauseWithClipImage", 50);
        public static readonly BaseState Running = new BaseState("Running", 60);
        public static readonly BaseState ChangingFrame = new BaseState("ChangingFrame", 70);
        /// <summary>
        /// This state is internal, so only code in this assembly can refer to it, unlike the public
        /// states above.
        /// </summary>
        internal static readonly BaseState RetainByEfwDependsOnly = new BaseState("RetainByEfwDependsOnly", 80);
    }

    public class StateArgs : EventArgs
    {
        /// <summary>
        /// Both states are stored as given, with no check for null or for old and new being equal.
        /// </summary>
        public StateArgs(BaseState oldState, BaseState newState)
        {
            OldState = oldState;
            NewState = newState;
        }

        public BaseState OldState { get; private set; }

        public BaseState NewState { get; private set; }
    }
}
