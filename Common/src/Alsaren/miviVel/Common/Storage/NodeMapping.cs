using System.Collections.Generic;

namespace Alsaren.miviVel.Common.Storage
{
    /// <summary>
    /// The addresses of the storage's nodes.
    /// </summary>
    public class NodeMapping
    {
        /// <summary>The node addresses last given.</summary>
        public List<string> Nodes { get; private set; } = new List<string>();

        /// <summary>Replaces the node addresses.</summary>
        public void NodeMappingInilization(List<string> nodes)
        {
            Nodes = new List<string>(nodes ?? new List<string>());
        }
    }
}
