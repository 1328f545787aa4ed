using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.Base
{
    /// <summary>
    /// A function of the scanner that the images may support, found by its name.
    /// </summary>
    public abstract class FunctionBase : IFunction
    {
        /// <summary>The function's name.</summary>
        public string Name { get; protected set; }
    }
}
