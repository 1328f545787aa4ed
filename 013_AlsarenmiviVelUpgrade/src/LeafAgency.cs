/*
 * Sends one request message to a server address through a pooled ClientLeaf and turns any
 * exception into a logged error and a null reply. AgencySend reuses the leaf stored for a URL only
 * while it reports Online, otherwise it builds and stores a new one. It closes the leaf it used in
 * the finally block after every call. ClearLeafs closes each pooled leaf not yet closed, and the
 * finalizer runs it as well.
 */
using System;
using System.Linq;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Network.Leaf;
using Alsaren.IUS.Common.Network.Tcp;
using Alsaren.IUS.Common.Network.Transfer;
using System.Collections.Generic;

namespace Alsaren.miviVel.Upgrade
{
    public class LeafAgency
    {
        /// <summary>
        /// Keyed by server URL, with one entry per address; a missing, null or offline entry is
        /// replaced rather than added a second time.
        /// </summary>
        private readonly Dictionary<string, ClientLeaf> _leafPool = new Dictionary<string, ClientLeaf>();

        public Message AgencySend(string url, Message request)
        {
            ClientLeaf clientLeaf = null;
            try
            {
                if (!_leafPool.Keys.Contains(url) || _leafPool[url] == null)
                {
                    clientLeaf = new ClientLeaf(new LeafIdContext(), LeafMode.ClientC, new TcpCreator(url));
                    _leafPool.Add(url, clientLeaf);
                }
                else
                {
                    clientLeaf = _leafPool[url];
                    if (!clientLeaf.Online)
                    {
                        clientLeaf = new ClientLeaf(new LeafIdContext(), LeafMode.ClientC, new TcpCreator(url));
                        _leafPool[url] = clientLeaf;
                    }
                }

                // A freshly built leaf can still be offline; throwing here sends that case to the
                // catch below, so the caller gets null.
                if (!clientLeaf.Online)
                {
                    throw new NetWorkException("upgradeLeaf is offline");
                }

                var transferToken = clientLeaf.ApplyToken();
                return clientLeaf.Send(transferToken, request, 10000);
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"{e}");
            }
            finally
            {
                // Runs after success, after failure and after the throw above, so any leaf
                // obtained for this call is closed before the method returns.
                clientLeaf?.Close();
            }

            return null;
        }

        public void ClearLeafs()
        {
            foreach (var value in _leafPool.Values)
            {
                if (!value.IsClosed)
                    value.Close();
            }
        }

        ~LeafAgency()
        {
            ClearLeafs();
        }
    }
}
