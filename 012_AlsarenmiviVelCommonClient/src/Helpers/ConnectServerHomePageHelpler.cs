/*
 * Measures how long a server takes to answer an HTTP GET of its Connect.json page, returning an
 * average in milliseconds or -1 on failure. One overload reuses a shared client with a
 * three-second timeout, sends one untimed warm-up request, then times three requests a second
 * apart and averages the successes itself. The other builds its own client per call, can switch to
 * HTTPS, runs a caller-chosen number of attempts and hands the collected times to AvageQuality.
 * Both block the calling thread on every request and every one-second pause.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using Alsaren.IUS.Common.Log;
using Alsaren.miviVel.Common.Client.Helpers.Extensions;
using System.Linq;

namespace Alsaren.miviVel.Common.Client.Helpers
{
    public static class ConnectServerHomePageHelpler
    {

        #region 获取连接服务器速度方法

        /// <summary>
        /// 网页测速 定功能方法
        /// </summary>
        private static HttpClient _httpClient;

        /// <summary>
        /// 静态构造方法
        /// </summary>
        static ConnectServerHomePageHelpler()
        {
            _httpClient = new HttpClient();
            // Set once when the class is first used, before any request, and shared by every call
            // of the first overload.
            _httpClient.Timeout = TimeSpan.FromSeconds(3);
        }


        /// <summary>
        /// 获取连接服务器速度
        /// </summary>
        /// <param name="serverUrl">服务器地址</param>
        /// <returns>连接耗用时间</returns>
        public static int GetConnectServerSpeed(string serverUrl)
        {
            try
            {
                var stopwatch = new Stopwatch();
                string url = "http://";
                Stopwatch stopwatchFirst = new Stopwatch();
                stopwatchFirst.Start();
                // This first request only warms up the connection: its time is logged but never
                // added to the average. A failure here throws to the outer catch, so the method
                // returns -1 without making any timed attempt.
                var respFirst = _httpClient.GetAsync(url + serverUrl + "/HomePage/API/Connect.json").Result;
                if (respFirst != null)
                {
                    var content = respFirst.Content.ReadAsStringAsync()?.Result;
                    stopwatchFirst.Stop();
                    if (respFirst.IsSuccessStatusCode && content.Length > 0)
                    {
                        Logger.WriteLineInfo(string.Format("preview initialize {0} Time:{1}ms", serverUrl, stopwatchFirst.ElapsedMilliseconds));
                    }
                }

                var successTimes = 0;
                var spendTimes = 0;

                // Three timed attempts. A failed or timed-out attempt is logged and skipped, so
                // the average covers only successes.
                for (var i = 0; i < 3; i++)
                {
                    if (i > 0)
                    {
                        Thread.Sleep(1000);
                    }
                    // Restart zeroes and starts the watch, and Stop comes after the body is read,
                    // so each time covers both the response and its content.
                    stopwatch.Restart();
                    try
                    {
                        var resp = _httpClient.GetAsync(url + serverUrl + "/HomePage/API/Connect.json").Result;
                        if (resp != null)
                        {
                            var content = resp.Content.ReadAsStringAsync()?.Result;

                            stopwatch.Stop();
                            if (resp.IsSuccessStatusCode && content.Length > 0)
                            {
                                Logger.WriteLineInfo(string.Format("Connect Time:{0}ms", stopwatch.ElapsedMilliseconds));
                                spendTimes += (int)stopwatch.ElapsedMilliseconds;
                                successTimes++;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteLineError($"connect serverUrl:{serverUrl} Exception:{ex}");
                    }
                }

                // With no successes the division below would divide by zero, so -1 reports the
                // server as unreachable instead.
                if (successTimes == 0)
                {
                    Logger.WriteLineInfo("connect serverUrl:" + serverUrl + " fail");
                    return -1;
                }

                // Integer division drops the remainder: successes of 120 ms and 85 ms give 205 / 2
                // = 102.
                var avgValue = spendTimes / successTimes;
                Logger.WriteLineInfo(string.Format("connect serverUrl:{0},successTimes:{1},spend time averageValue:{2}", serverUrl, successTimes, avgValue));

                return avgValue;
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Connect Server:{serverUrl}, SpeedTest exception:{ex}");
                return -1;
            }
        }

        /// <summary>
        /// 获取连接服务器速度
        /// </summary>
        /// <param name="serverUrl">服务器地址</param>
        /// <returns>连接耗用时间</returns>
        public static int GetConnectServerSpeed(string serverUrl, int testCount, bool isUseHttps = false)
        {
            try
            {
                // A client of its own for each call, disposed at the end, so its timeout and
                // scheme leave the shared client untouched.
                using (HttpClient httpClient = new HttpClient())
                {
                    var stopwatch = new Stopwatch();
                    httpClient.Timeout = TimeSpan.FromSeconds(3);
                    string url = "http://";
                    if (isUseHttps)
                    {
                        url = "https://";
                    } 

                    var resultList = new System.Collections.Generic.List<float>();
                   
                    // A testCount of zero or less skips the loop and leaves the list empty.
                    for (var i = 0; i < testCount; i++)
                    {
                        if (i > 0)
                        {
                            Thread.Sleep(1000);
                        }
                        stopwatch.Restart();
                        try
                        {
                            var resp = httpClient.GetAsync(url + serverUrl + "/HomePage/API/Connect.json").Result;
                            if (resp != null)
                            {
                                var content = resp.Content.ReadAsStringAsync()?.Result;

                                stopwatch.Stop();
                                if (resp.IsSuccessStatusCode && content.Length > 0)
                                {
                                    Logger.WriteLineInfo(string.Format("Connect Time:{0}ms", stopwatch.ElapsedMilliseconds));
                                    resultList.Add(stopwatch.ElapsedMilliseconds);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.WriteLineError($"connect serverUrl:{serverUrl} Exception:{ex}");
                        }
                    }
                    // Unlike the first overload, zero successes isn't checked here. The list goes
                    // to AvageQuality with 0 whatever its size, and the result is truncated to int
                    // on return.
                    var avgValue = resultList.AvageQuality(0);
                    Logger.WriteLineInfo(string.Format("connect serverUrl:{0},successTimes:{1},spend time averageValue:{2}", serverUrl, resultList.Count, avgValue));

                    return (int)avgValue;

                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Connect Server:{serverUrl}, SpeedTest exception:{ex}");
                return -1;
            }

        }

        #endregion
    }
}
