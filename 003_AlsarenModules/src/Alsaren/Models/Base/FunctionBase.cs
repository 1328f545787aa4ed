using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.Base
{
    /// <summary>
    /// A function of the scanner that the images may support.
    /// </summary>
    public abstract class FunctionBase : IFunction
    {
        /// <summary>Makes the function named <paramref name="name"/>.</summary>
        protected FunctionBase(string name)
        {
            Name = name;
        }

        /// <summary>The function's name.</summary>
        public string Name { get; private set; }
    }
}
