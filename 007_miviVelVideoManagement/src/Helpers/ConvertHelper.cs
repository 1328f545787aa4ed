/*
 * Extension methods that convert between objects, JSON text and primitive values, mapping failures
 * to fallback results instead of throwing. JSON work goes through Newtonsoft.Json; a failed
 * serialization gives an empty string, and a failed deserialization gives default(T) or a default
 * instance of the runtime type. The string parsers use TryParse or catch exceptions, and fall back
 * to the caller's defaultValue, zero or false. Callers therefore cannot tell a failed conversion
 * from one that really produced the fallback value.
 */
using Newtonsoft.Json;
using System;
using System.Globalization;

namespace miviVel.Video.Management.Helpers
{
    /// <summary>
    /// 数据转换辅助类
    /// </summary>
    public static class ConvertHelper
    {
        #region JSON
        /// <summary>
        /// 将一个对象序列化为JSON字符串
        /// </summary>
        /// <param name="obj">生成JSON字符串的对象</param>
        /// <param name="formatting">是否格式化</param>
        /// <param name="settings">Json格式化配置</param>
        /// <returns>JSON字符串</returns>
        public static string ToJson(this object obj, Formatting formatting = Formatting.None, JsonSerializerSettings settings = null)
        {
            // Null input and serializer errors (for example a reference loop under default
            // settings) both return an empty string, so an empty result does not prove the object
            // was null.
            if (obj == null)
            {
                return string.Empty;
            }

            try
            {
                return JsonConvert.SerializeObject(obj, formatting, settings);
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// 转换JSOM为对象至 defaultValue的类型
        /// </summary>
        /// <typeparam name="T">参数</typeparam>
        /// <param name="jsonStr">Json字符串</param>
        /// <param name="settings">Json格式化配置</param>
        /// <returns>结果类型</returns>
        public static T JsonToObj<T>(this string jsonStr, JsonSerializerSettings settings = null)
        {
            // Null, empty and whitespace-only text all skip the serializer and give default(T):
            // null for reference types, 0 or false for value types.
            if (string.IsNullOrWhiteSpace(jsonStr))
            {
                return default;
            }

            try
            {
                return JsonConvert.DeserializeObject<T>(jsonStr, settings);
            }
            catch
            {
                return default;
            }
        }

        /// <summary>
        /// 转换JSOM为对象至 defaultValue的类型
        /// </summary>
        /// <param name="jsonStr">Json字符串</param>
        /// <param name="type">类型</param>
        /// <param name="settings">Json格式化配置</param>
        /// <returns>结果类型</returns>
        public static object JsonToObj(this string jsonStr, Type type, JsonSerializerSettings settings = null)
        {
            if (string.IsNullOrWhiteSpace(jsonStr))
            {
                // This mirrors default(T) for a runtime Type: value types get a zero-filled
                // instance from Activator.CreateInstance, and reference types get null.
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }

            try
            {
                return JsonConvert.DeserializeObject(jsonStr, type, settings);
            }
            catch
            {
                // Malformed JSON, or JSON that does not fit the target type, is swallowed here and
                // gets the same fallback as blank input.
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
        }
        #endregion
        #region 字符串转换成Int
        /// <summary>
        /// 转换F为Interge类型
        /// </summary>
        /// <param name="str">参数</param>
        /// <param name="defaultValue">默认值</param>
        /// <returns>结果类型</returns>
        public static Int32 ToInt(this String str, Int32 defaultValue = 0)
        {
            // TryParse uses integer style, so "1.5", "1,000" and an overflowing "3000000000" all
            // give defaultValue, while " 42 " gives 42 because surrounding whitespace is allowed.
            if (string.IsNullOrWhiteSpace(str))
            {
                return defaultValue;
            }
            // Blank or unparseable text returns defaultValue.
            return Int32.TryParse(str, out Int32 result) ? result : defaultValue;
        }
        /// <summary>
        /// 转换为Float类型
        /// </summary>
        /// <param name="str">参数</param>
        /// <param name="defaultValue">默认值</param>
        /// <returns>结果类型</returns>
        public static float ToFloat(this String str, float defaultValue = 0.0f)
        {
            if (string.IsNullOrWhiteSpace(str))
            {
                return defaultValue;
            }
            // Unlike ToObject, this parse uses the current thread culture, so which decimal
            // separator is accepted depends on the machine's regional settings.
            return float.TryParse(str, out float result) ? result : defaultValue;
        }

        /// <summary>
        /// 转换为Long的类型
        /// </summary>
        /// <param name="str">参数</param>
        /// <param name="defaultValue">默认值</param>
        /// <returns>结果类型</returns>
        public static long ToLong(this string str, long defaultValue = 0)
        {
            if (string.IsNullOrWhiteSpace(str))
            {
                return defaultValue;
            }
            // Same rule as ToInt: unparseable text returns defaultValue.
            return long.TryParse(str, out long result) ? result : defaultValue;
        }

        /// <summary>
        /// 转换字符串至相应的类型
        /// </summary>
        /// <param name="str">参数</param>
        /// <param name="type">类型</param>
        /// <returns>结果类型</returns>
        public static object ToObject(this string str, Type type)
        {
            try
            {
                // There is no blank check here: an empty or non-numeric string converted to int
                // throws, so the catch returns 0. When the target type is string, the input comes
                // back unchanged.
                return Convert.ChangeType(str, type, CultureInfo.InvariantCulture);
            }
            catch
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
        }
        #endregion
        /// <summary>
        /// 转换字符串至相应的类型
        /// </summary>
        /// <param name="str">参数</param>
        /// <returns>结果类型</returns>
        public static bool ToBool(this string str)
        {
            if (string.IsNullOrWhiteSpace(str))
            {
                return false;
            }
            // TryParse accepts only "true" or "false" in any letter case, with surrounding
            // whitespace allowed; it sets the out value to false on failure, so "1" or "yes" give
            // false.
            bool.TryParse(str, out bool max);
            return max;
        }
    }
}
