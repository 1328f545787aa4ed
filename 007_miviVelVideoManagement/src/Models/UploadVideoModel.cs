/*
 * Holds one uploaded video as the management view shows it: metadata, categories, pricing, poster
 * and linked items. It derives from ViewModel so that the IsCheck selection can notify bound
 * controls; the other properties are plain and raise no change notifications. VideoLinkItemInfo
 * and UserLinkVideo are small companion records kept beside it.
 */
using System;
using System.Collections.Generic;
using Alsaren.miviVel.Protocol.Infrastructures;
using Alsaren.miviVel.Protocol.Infrastructures.OrderForms;
using miviVel.Video.Management.ViewModels;

namespace miviVel.Video.Management.Models
{
    /// <summary>
    /// 视频上传模型
    /// </summary>
    public class UploadVideoModel : ViewModel
    {
        public string Id { get; set; }

        public DateTime CreateTime { get; set; }

        /// <summary>
        /// Recomputed from CreateTime on every read, so it follows later changes to that value.
        /// </summary>
        public string CreateStr => CreateTime.ToString("yyyy-MM-dd HH:mm");
        public DateTime UpdateTime { get; set; }
        public bool IsDeleted { get; set; }

        /// <summary>
        /// 视频标题
        /// </summary>
        public string Title { get; set; }
        public List<VideoCategoryModel> VideoCategorys { get; set; }
        public List<VideoCategoryModel> VideoSecoundCategorys { get; set; }

        /// <summary>
        /// 视频展示区封面
        /// </summary>
        public string Poster { get; set; }
        public byte[] PosterBytes { get; set; }
        /// <summary>
        /// 视频显示时长
        /// </summary>
        public double Duration { get; set; }

        
        public int Size { get; set; }
        public string Description { get; set; }

        public string Url { get; set; }

        public VideoImportance Importance { get; set; }
        public VideoPermissions Permissions { get; set; }
        public string CreatorId { get; set; }
        /// <summary>
        /// 货币类型
        /// </summary>
        public CurrencyType CurrencyType { get; set; }
        /// <summary>
        /// 货币符号
        /// </summary>
        public string CurrencySymbol => CurrencyType.GetCurrencySymbol()+" ";
        /// <summary>
        /// 视频价格，单位元
        /// </summary>
        public float Price { get;set; }
        /// <summary>
        /// 是否收费
        /// </summary>
        public bool IsFee { get; set; }

        public int BrowsedUserCount { get; set; }
        private bool _isCheck;
        /// <summary>
        /// Raises a property change only when the value actually changes, so setting the same value
        /// twice notifies once.
        /// </summary>
        public bool IsCheck
        {
            get { return _isCheck; }
            set
            {
                if (value != _isCheck)
                {
                    _isCheck = value;
                    OnPropertyChanged(() => IsCheck);
                }
            }
        }
        /// <summary>
        /// 视频明细关联信息
        /// </summary>
        public List<VideoLinkItemInfo> VideoLinkItems { get; set; } = new List<VideoLinkItemInfo>();
    }


    /// <summary>
    /// One item linked to a video, given by Id and Name and tagged with its VideoLinkItemType.
    /// </summary>
    public class VideoLinkItemInfo
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public VideoLinkItemType ItemType { get; set; }
    }

    /// <summary>
    /// Visible only inside the assembly. Pairs a user id with the ids of the videos linked to that
    /// user.
    /// </summary>
    internal class UserLinkVideo
    {
        public string UserId { get; set; }
        public List<string> VideoIds { get; set; }
    }
}
