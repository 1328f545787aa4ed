/*
 * Describes a user who paid. The payment time is turned into text once, at construction, in
 * yyyy-MM-dd HH:mm form.
 */
using System;

namespace miviVel.Video.Management.Models
{
    public class PaidUserModel
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string NickName { get; set; }
        public string FullName { get; set; }
        public string Phone { get; set; }
        public string PaymentTimeStr { get; set; }

        /// <summary>
        /// Falls back from FullName to NickName to Name, skipping null, empty or blank values. With
        /// FullName "  " and NickName "a" it returns "a". Name is returned as is, even when blank.
        /// </summary>
        public virtual string DisplayName
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(FullName))
                    return FullName;
                if (!string.IsNullOrWhiteSpace(NickName))
                    return NickName;
                return Name;
            }
        }

        public PaidUserModel(string id, string name, string nickName, string fullName, string phone, DateTime paymentTime)
        {
            Id = id;
            Name = name;
            NickName = nickName;
            FullName = fullName;
            Phone = phone;
            PaymentTimeStr = paymentTime.ToString("yyyy-MM-dd HH:mm");
        }
    }
}
