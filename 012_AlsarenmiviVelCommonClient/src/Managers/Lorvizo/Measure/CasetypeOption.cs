using System;
using System.Collections.Generic;

namespace Alsaren.miviVel.Common.Client.Managers.Lorvizo.Measure
{
    /// <summary>
    /// A kind of case (its AI model) the user picks for a created case.
    /// </summary>
    public class CasetypeOption
    {
        /// <summary>The translated name.</summary>
        public string Name { get; set; }

        /// <summary>The AI model's name.</summary>
        public string AiType { get; set; }
    }
}
