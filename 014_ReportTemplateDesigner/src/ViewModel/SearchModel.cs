
/*
 * Plain data holder for one search entry: identifier, category, item, description and tag type.
 */
namespace ReportTemplateDesigner.ViewModel
{
    public class SearchModel
    {
        public string Id { get; set; }
        public string Category { get; set; }
        public string Item { get; set; }
        public string Description { get; set; }
        public TagTypesEnum Type { get; set; }
    }
}
