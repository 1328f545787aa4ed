using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.Client.Training.Video
{
    /// <summary>
    /// Lists the second-level categories of one category.
    /// </summary>
    public class FindAllFullVideoSecoundCategoriesRequest : DictionaryMessage
    {
        /// <summary>The category.</summary>
        public string CategoryId { get; set; }
    }
}
