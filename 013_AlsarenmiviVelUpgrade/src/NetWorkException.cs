/*
 * Exception that carries only a message; LeafAgency throws it when its connection is offline.
 */
using System;

namespace Alsaren.miviVel.Upgrade
{
    public class NetWorkException : Exception
    {
        public NetWorkException(string msg) : base(msg)
        {
        }
    }
}
