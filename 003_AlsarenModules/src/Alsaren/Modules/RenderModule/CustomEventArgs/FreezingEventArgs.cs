using System;

namespace Alsaren.Modules.RenderModule.CustomEventArgs
{
    /// <summary>
    /// The live image is being frozen or unfrozen.
    /// </summary>
    public class FreezingEventArgs : EventArgs
    {
    }
}
