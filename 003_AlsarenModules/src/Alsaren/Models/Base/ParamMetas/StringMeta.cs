using Alsaren.Models.Base.Parameters;

namespace Alsaren.Models.Base.ParamMetas
{
    /// <summary>
    /// The meta of a text parameter.
    /// </summary>
    public class StringMeta : ParameterMeta
    {
        /// <summary>Makes the meta.</summary>
        public StringMeta(string name, string section = null)
            : base(name, null, section)
        {
        }

        /// <summary>A new <see cref="StringParameter"/>.</summary>
        public override ParameterBase CreateParameter()
        {
            return new StringParameter(this);
        }
    }
}
