// Part of the server stand-in: the video management (007) messages. Sign-in is the sign-in
// service's (AccountService), which tells this service of each session it opens; videos, categories and wonderful cases are kept in memory
// for the server's lifetime; storage and upload settings point at the addresses it was given.
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Network.Leaf;
using Alsaren.IUS.Common.Network.Transfer;
using Alsaren.miviVel.Protocol.Messages.Client.Account;
using Alsaren.miviVel.Protocol.Messages.Client.Chat;
using Alsaren.miviVel.Protocol.Messages.Client.Login;
using Alsaren.miviVel.Protocol.Messages.Client.Storage;
using Alsaren.miviVel.Protocol.Messages.Client.Teaching;
using Alsaren.miviVel.Protocol.Messages.Client.Training.Video;
using Alsaren.miviVel.Protocol.Messages.Login;
using Alsaren.miviVel.Protocol.Messages.Storage;
using Newtonsoft.Json;

namespace miviVelServer
{
    /// <summary>
    /// Answers the video management messages.
    /// </summary>
    public class VideoService
    {
        private readonly object _lock = new object();
        private readonly string _accountName;
        private string _accountId;
        private readonly string _storageUrl;
        private readonly string _uploadProvider;
        private readonly HashSet<string> _sessions = new HashSet<string>();
        private readonly List<UploadVideoRequest4> _videos = new List<UploadVideoRequest4>();
        private readonly List<ShareBestCaseMessage1> _cases = new List<ShareBestCaseMessage1>();
        private readonly List<VideoCategoryMessage> _categories = new List<VideoCategoryMessage>
        {
            new VideoCategoryMessage { Id = "1", Name = "Abdomen" },
            new VideoCategoryMessage { Id = "2", Name = "Heart" }
        };

        /// <summary>
        /// The service for one account of the sign-in service, with the storage (and upload
        /// endpoint) address and the upload provider ("Custom", "Netease" or "Tencent") the settings name.
        /// </summary>
        public VideoService(string accountName, string storageUrl, string uploadProvider)
        {
            _accountName = accountName;
            _storageUrl = storageUrl;
            _uploadProvider = uploadProvider;
        }

        /// <summary>
        /// Adds the handlers to a started server.
        /// </summary>
        public void Register(ServerLeaf server)
        {
            server.Handle<EchoMessage>(m => new EchoMessage());
            server.Handle<HeartRateRequest>(m => CCR.OK);
            server.Handle<GetStorageInfomationRequest>(m => new GetStorageInfomationResult { StorageType = "Http", StorageUrl = _storageUrl });
            server.Handle<GetStorageServerRequest>(m => new GetStorageServerResult { ServerUrl = _storageUrl });
            server.Handle<GetAuthorizationRequest>(m => new GetAuthorizationResult { Authorization = "Bearer " + _accountId });
            server.Handle<GetUploadVideoSettingRequest>(m => new GetUploadVideoSettingResult
            {
                SettingInfo = JsonConvert.SerializeObject(new { StorageProvider = _uploadProvider, Url = _storageUrl, AppKey = _accountName, AppSecret = _accountId })
            });
            server.Handle<FindVideosRequest5>(FindVideos);
            server.Handle<FindVideoRequest5>(FindVideo);
            server.Handle<RemoveVideoRequest>(m => Locked(() => _videos.RemoveAll(v => v.Id == m.Id) > 0 ? CCR.OK : CCR.Failed));
            server.Handle<UploadVideoRequest4>(UploadVideo);
            server.Handle<ExistsVideoTitleRequest>(m => Locked(() => new ExistsVideoTitleResult { Exists = _videos.Any(v => v.Title == m.Title) }));
            server.Handle<FindAllVideoCategoriesRequest>(m => new FindVideoCategoriesResult { VideoCategories = _categories });
            server.Handle<FindAllFullVideoSecoundCategoriesRequest>(m => new FindFullVideoCategoriesResult
            {
                VideoCategories = _categories.Where(c => c.Id == m.CategoryId).Select(c => new VideoCategoryMessage { Id = c.Id + ".1", Name = c.Name + " 1" }).ToList()
            });
            server.Handle<FindVideoPaidUsersRequest>(m => new FindVideoPaidUsersResult());
            server.Handle<FindVideoBrowsedUsersRequest2>(m => new FindVideoBrowsedUsersResult2());
            server.Handle<FindVideoAllBrowsedUsersRequest2>(m => new FindVideoBrowsedUsersResult2());
            server.Handle<GetUsersInfoRequest2>(m => new GetUsersInfoResult2
            {
                Users = (_accountName.Contains(m.Keyword ?? string.Empty) ? new[] { new ApplicationInfoMessage { ApplicationId = _accountId, ApplicationName = _accountName } } : new ApplicationInfoMessage[0]).ToList()
            });
            server.Handle<GetUserGroupsInfoRequest>(m => new GetUserGroupsInfoResult());
            server.Handle<GetCourseInfoRequest2>(m => new GetCourseInfoResult2());
            server.Handle<GetClassesRequest>(m => new GetClassesResult());
            server.Handle<AddShareBestCaseRequest1>(AddCase);
            server.Handle<ModifyShareBestCaseRequest1>(ModifyCases);
        }

        private Message Locked(Func<Message> answer)
        {
            lock (_lock)
            {
                return answer();
            }
        }

        /// <summary>
        /// Told by the sign-in service of each successful sign-in: the session may then use the
        /// video messages, and the service's account takes the id the sign-in gave it.
        /// </summary>
        public void SignedIn(string accountName, LoginResult2 result)
        {
            lock (_lock)
            {
                _sessions.Add(result.AccountSessionId);
                if (string.Equals(accountName, _accountName, StringComparison.OrdinalIgnoreCase))
                {
                    _accountId = result.AccountId;
                }
            }
        }

        private Message FindVideos(FindVideosRequest5 request)
        {
            var filter = request.VideoFilter ?? new FindVideoFilterMessage { PageSize = 20 };
            return Locked(() =>
            {
                if (!_sessions.Contains(request.AccountData?.SessionId ?? string.Empty))
                {
                    return CCR.Failed;
                }
                var found = _videos.Where(v => string.IsNullOrEmpty(filter.Keyword) || (v.Title ?? string.Empty).Contains(filter.Keyword)).ToList();
                return new FindVideosResult4
                {
                    TotalCount = found.Count,
                    VideoMessages = found.Skip(filter.PageIndex * filter.PageSize).Take(filter.PageSize).Select(v => new VideoMessage4
                    {
                        Id = v.Id,
                        Title = v.Title,
                        Permissions = v.Permissions,
                        CreateTime = v.CreateTime,
                        CurrencyType = v.CurrencyType,
                        Price = v.Price,
                        Url = v.Url,
                        CreatorId = v.CreatorId
                    }).ToList()
                };
            });
        }

        private Message FindVideo(FindVideoRequest5 request)
        {
            return Locked(() =>
            {
                var video = _videos.FirstOrDefault(v => v.Id == request.Id);
                return video == null ? null : new FindVideoResult4
                {
                    Title = video.Title,
                    Description = video.Description,
                    Permissions = video.Permissions,
                    PosterToken = video.PosterToken,
                    CurrencyType = video.CurrencyType,
                    Price = video.Price,
                    VideoLinkItems = (video.VideoLinkItemInfoMessages ?? new List<UploadVideoLinkItemInfoMessage>())
                        .Select(i => new VideoLinkItemMessage { Id = i.Id, Name = i.Name, ItemType = i.ItemType }).ToList(),
                    VideoCategories = _categories.Select(c => new VideoCategoryMessage
                    {
                        Id = c.Id, Name = c.Name, IsSelected = video.VideoCategoryIds?.Contains(c.Id) == true
                    }).ToList()
                };
            });
        }

        /// <summary>
        /// A new id adds the video; a known id updates it, keeping the file address when the
        /// update brings none. Only a signed-in session may.
        /// </summary>
        private Message UploadVideo(UploadVideoRequest4 request)
        {
            return Locked(() =>
            {
                if (!_sessions.Contains(request.AccountData?.SessionId ?? string.Empty))
                {
                    return CCR.Failed;
                }
                var old = _videos.FirstOrDefault(v => !string.IsNullOrEmpty(request.Id) && v.Id == request.Id);
                if (old != null)
                {
                    request.Url = request.Url ?? old.Url;
                    request.CreateTime = old.CreateTime;
                    _videos.Remove(old);
                }
                request.Id = string.IsNullOrEmpty(request.Id) ? Guid.NewGuid().ToString("N") : request.Id;
                _videos.Add(request);
                return new UploadVideoResult { Id = request.Id };
            });
        }

        private Message AddCase(AddShareBestCaseRequest1 request)
        {
            return Locked(() =>
            {
                _cases.Add(new ShareBestCaseMessage1 { Id = Guid.NewGuid().ToString("N"), Title = request.Title, CreatorId = request.CreatorId, VideoToken = request.VideoToken });
                return CCR.OK;
            });
        }

        private Message ModifyCases(ModifyShareBestCaseRequest1 request)
        {
            return Locked(() =>
            {
                var ids = (request.ShareBestCases ?? new List<ShareBestCaseMessage1>()).Select(c => c.Id).ToList();
                if (ids.Count == 0 || ids.Any(id => _cases.All(c => c.Id != id)))
                {
                    return CCR.Failed;
                }
                _cases.RemoveAll(c => ids.Contains(c.Id));
                _cases.AddRange(request.ShareBestCases);
                return CCR.OK;
            });
        }
    }
}
