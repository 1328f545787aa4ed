// Stand-in for the NT (Daniu) smart publisher/player SDK, a native library no registry serves.
using System.Collections.Generic;

namespace NT
{
    /// <summary>
    /// What the stand-in publisher keeps for one open handle: its URL, whether it is publishing or
    /// previewing, and its layers by index.
    /// </summary>
    public class NTPublisherState
    {
        /// <summary>
        /// The URL given by NT_PB_SetURL.
        /// </summary>
        public string Url { get; internal set; }

        /// <summary>
        /// True between NT_PB_StartPublisher and NT_PB_StopPublisher.
        /// </summary>
        public bool IsPublishing { get; internal set; }

        /// <summary>
        /// True between NT_PB_StartPreview and NT_PB_StopPreview.
        /// </summary>
        public bool IsPreviewing { get; internal set; }

        /// <summary>
        /// The layer configurations added, by layer index, with their current enable flag and
        /// region.
        /// </summary>
        public Dictionary<int, NT_PB_LayerBaseConfig> Layers { get; } = new Dictionary<int, NT_PB_LayerBaseConfig>();

        /// <summary>
        /// The layer index of each picture posted with NT_PB_PostLayerImage, in order.
        /// </summary>
        public List<int> PostedLayers { get; } = new List<int>();
    }
}
