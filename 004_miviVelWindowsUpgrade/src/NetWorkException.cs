/*
 * Exception type the upgrade window catches separately to show its offline message.
 */
using System;

namespace miviVel.Windows.Upgrade
{
    public class NetWorkException : Exception
    {
        public NetWorkException()
        {
        }
        public NetWorkException(string msg) : base(msg)
        {
        }
    }
}
