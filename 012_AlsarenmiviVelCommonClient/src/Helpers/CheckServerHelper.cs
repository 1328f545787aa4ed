/*
 * Checks whether a server given as "host:port" accepts a TCP connection within five seconds. Each
 * failure is logged and returned as false, whether it is a malformed address, a port that won't
 * parse or a connect exception.
 */
using System;
using System.Net.Sockets;
using Alsaren.IUS.Common.Log;

namespace Alsaren.miviVel.Common.Client.Helpers
{
    /// <summary>
    /// 检测服务器Helper
    /// </summary>
    public static class CheckServerHelper
    {
        /// <summary>
        /// 检查服务器是否正常，带超时的方法
        /// </summary>
        public static bool CheckServerExit(string serverAddress)
        {
            try
            {
                var addressInfo = serverAddress.Split(new char[] { ':' });
                if (addressInfo.Length != 2)
                {
                    Logger.WriteLineError("Check server error:" + serverAddress);
                    return false;
                }
                var ipAddress = addressInfo[0];
                var port = int.Parse(addressInfo[1]);

                using (var client = new TcpClient())
                {
                    // If the five seconds pass first, Wait just returns and the client stays
                    // unconnected, so the check below yields false; a connect error inside that
                    // time throws and lands in the catch.
                    client.ConnectAsync(ipAddress, port).Wait(TimeSpan.FromSeconds(5));//5s 超时

                    if (client.Connected)
                    {
                        return true;
                    }
                    else
                    {
                        Logger.WriteLineError("Can not connect server " + serverAddress);
                    }
                }

            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"CheckServerExit Error:{ex}");
            }
            return false;
        }
    }
}
