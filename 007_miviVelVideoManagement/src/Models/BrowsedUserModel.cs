/*
 * Carries one row of a user's viewing record: identity and contact fields, minutes online and an
 * Index position.
 */
using System;

namespace miviVel.Video.Management.Models
{
    /// <summary>
    /// 用户浏览视频记录模型
    /// </summary>
    public class BrowsedUserModel
    {
        public int Index { get; set; }
        public string Id { get; set; }
        public string Name { get; set; }
        public string NickName { get; set; }
        public string FullName { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
        public int OnlineMinutes { get; set; }
        /// <summary>
        /// Not set by the constructor; it stays null until assigned separately.
        /// </summary>
        public string UserGroupNames { get; set; }

        public BrowsedUserModel(int index, string id, string name, string nickName, string fullName, string phone, string email, int onlineMinutes)
        {
            Index = index;
            Id = id;
            Name = name;
            NickName = nickName;
            FullName = fullName;
            Phone = phone;
            Email = email;
            OnlineMinutes = onlineMinutes;
        }
    }
}
