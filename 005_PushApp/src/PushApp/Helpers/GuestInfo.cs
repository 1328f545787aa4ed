/*
 * Parses and formats a guest record of the form "url|width|height". ToString writes the same
 * layout the constructor reads, so a parsed record round-trips.
 */
using System;
using System.Linq;

namespace PushApp.Helpers
{
    public class GuestInfo
    {
        public int GuestWith;
        public int GuestHeight;
        public string GuestUrl;

        public GuestInfo(string info)
        {
            try
            {
                string[] split = info.Split('|');
                // A url containing '|' gives more than three parts and is rejected. On rejection,
                // or when a number fails to parse, the error is logged and fields not yet set keep
                // their defaults (null, 0, 0). For "a|x|360", GuestUrl is "a" and both sizes stay
                // 0.
                if (split != null && split.Count() == 3)
                {
                    GuestUrl = split[0];
                    GuestWith = Int32.Parse(split[1]);
                    GuestHeight = Int32.Parse(split[2]);
                }
                else
                {
                    PushLogger.WriteLineError("Receive Guest Info Error:" + info);
                }
            }
            catch (Exception ex)
            {
                PushLogger.WriteLineError($"Receive Guest Info Error:{info},{ex}");
            }

        }

        public override string ToString()
        {
            return $"{GuestUrl}|{GuestWith}|{GuestHeight}";
        }
    }
}
