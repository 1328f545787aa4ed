/*
 * Holds a video category's id and name with an IsSelected flag. The flag is set at construction
 * and can be changed later, but no change notifications are raised.
 */
namespace miviVel.Video.Management.Models
{
    /// <summary>
    /// 视频分类模型
    /// </summary>
    public class VideoCategoryModel
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public bool IsSelected { get; set; }

        public VideoCategoryModel(string id, string name,bool isSelected)
        {
            this.Id = id;
            this.Name = name;
            IsSelected = isSelected;
        }
    }
}
