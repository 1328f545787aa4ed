using Alsaren.Models.Base.Parameters;

namespace Alsaren.Models.Base.ParamMetas
{
    /// <summary>
    /// The meta of a yes/no parameter.
    /// </summary>
    public class BoolMeta : ParameterMeta
    {
        /// <summary>Makes the meta.</summary>
        public BoolMeta(string name)
            : base(name)
        {
        }

        /// <summary>A new <see cref="BoolParameter"/>.</summary>
        public override ParameterBase CreateParameter()
        {
            return new BoolParameter(this);
        }
    }
}
