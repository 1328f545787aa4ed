using System.Collections.Generic;
using System.IO;

namespace Alsaren.Models.Base.ParamMetas
{
    /// <summary>
    /// Reads a parameter file: <c>[section]</c> lines, then <c>name = value</c> lines;
    /// blank lines and lines starting with ';' or '#' are skipped.
    /// </summary>
    public class ParameterMetaLoader
    {
        /// <summary>The sections of <paramref name="stream"/>, in file order.</summary>
        public List<ParamMetaSection> LoadParamMetas(Stream stream)
        {
            var sections = new List<ParamMetaSection>();
            ParamMetaSection current = null;
            var reader = new StreamReader(stream);
            string raw;
            while ((raw = reader.ReadLine()) != null)
            {
                var line = raw.Trim();
                if (line.Length == 0 || line[0] == ';' || line[0] == '#')
                {
                    continue;
                }
                if (line[0] == '[' && line.EndsWith("]"))
                {
                    current = new ParamMetaSection(line.Substring(1, line.Length - 2).Trim());
                    sections.Add(current);
                    continue;
                }
                var equals = line.IndexOf('=');
                if (current != null && equals > 0)
                {
                    current.Params.Add(new ParameterMeta(line.Substring(0, equals).Trim(), line.Substring(equals + 1).Trim(), current.Name));
                }
            }
            return sections;
        }
    }
}
