/*
 * Abstract base for manager classes that gives them a shared server notification call and two
 * static checks that turn an invalid service result into an AppException. NotificationAccomplish
 * goes through the app's communication manager and reports any thrown exception as false instead
 * of rethrowing. The two Verify methods return normally only for a non-null, valid result.
 */
using System;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SharpCompress.Crypto;

namespace miviVel.Video.Management.Managers
{
    /// <summary>
    /// 操作管理类的基类
    /// </summary>
    public abstract class BaseManager : IDisposable
    {
        /// <summary>
        /// 通知服务器指示操作是否已成功。
        /// </summary>
        protected async Task<bool> NotificationAccomplish(string msgId, string bizId = null)
        {
            try
            {
                // The lambda receives the client set from ExecuteServiceAsync and sends the
                // accomplish notification with the message id and the optional business id.
                return await AppManager.Instance.CommunicationManager.ExecuteServiceAsync(clientSet => clientSet.Notification.AccomplishAsync(msgId, bizId));
            }
            catch (Exception e)
            {
                return false;
            }
        }

        public abstract void Dispose();

        public static void VerifyResultStatues<T>(IResult<T> result)
        {
            const string unknow = "Unknow";

            if (result == null)
                throw new AppException(new ArgumentNullException("result").Message);

            if (!result.IsValid)
            {
                string errors = JsonConvert.SerializeObject(result.Errors) ?? unknow;

                throw new AppException(errors);
            }
        }

        public static void VerifyUploadFileResultStatues(IResult result)
        {
            const string unknow = "Unknow";

            if (result == null)
                throw new AppException(new ArgumentNullException("result").Message);

            if (!result.IsValid)
            {
                string errors = JsonConvert.SerializeObject(result.Errors) ?? unknow;
                // When exactly one error comes back, a fixed user-facing message about the file
                // content replaces the serialized error list.
                if (result.Errors.Count == 1)
                {
                    throw new AppException($"Sorry, the content of this file is irregular, please submit after optimize it.");
                }

                throw new AppException(errors);
            }

        }

    }
}
