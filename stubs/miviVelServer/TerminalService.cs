// Part of the server stand-in: the account terminal service. Every account has the same terminals
// here (two scanners and one virtual device); a real server keeps the scanners bound to each account.
using System;
using System.Linq;
using Alsaren.IUS.Common.Network.Leaf;
using Alsaren.miviVel.Protocol.Messages.Client.Account;

namespace miviVelServer
{
    /// <summary>
    /// Answers the request for a signed-in account's terminals, filtered by its keyword.
    /// </summary>
    public static class TerminalService
    {
        /// <summary>
        /// Adds the terminal handler.
        /// </summary>
        public static void Register(ServerLeaf server)
        {
            var terminals = new[]
            {
                new AccountTerminalMessage { Id = "US-0001", Name = "US-0001", Description = "Scanner room 1", Model = "M5", CreateTime = new DateTime(2023, 3, 1) },
                new AccountTerminalMessage { Id = "US-0002", Name = "US-0002", Description = "Portable unit", Model = "P3", CreateTime = new DateTime(2024, 5, 10) },
                new AccountTerminalMessage { Id = "VT-0001", Name = "VT-0001", Description = "Virtual terminal", Model = "Virtual", IsVirtualDevice = true, CreateTime = new DateTime(2024, 1, 1) },
            };
            bool Matches(AccountTerminalMessage t, string keyword) => string.IsNullOrEmpty(keyword)
                || new[] { t.Name, t.Description, t.Model }.Any(s => s.IndexOf(keyword, StringComparison.OrdinalIgnoreCase) >= 0);
            server.Handle<FindAccountTerminalsRequest>(r => new FindAccountTerminalsResult
            {
                Terminals = terminals.Where(t => r.AccountData != null && Matches(t, r.Keyword)).ToList(),
            });
        }
    }
}
