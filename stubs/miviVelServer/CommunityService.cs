// Part of the server stand-in: groups and the signalling of live talks (chats, meetings and their
// interactive boards), kept in memory. The live media itself is not rebuilt: a talk here is only
// its room and its members; drawings are checked and acknowledged, not relayed.
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Network.Leaf;
using Alsaren.IUS.Common.Network.Transfer;
using Alsaren.miviVel.Protocol.Messages.Client.Community;
using Alsaren.miviVel.Protocol.Messages.Client.LiveTalking;

namespace miviVelServer
{
    /// <summary>
    /// Answers the group and live talk messages.
    /// </summary>
    public static class CommunityService
    {
        /// <summary>
        /// Adds the handlers; the stand-in starts with one group holding <paramref name="accountNames"/>
        /// (members are known by account name).
        /// </summary>
        public static void Register(ServerLeaf server, IEnumerable<string> accountNames)
        {
            var groups = new ConcurrentDictionary<string, GroupMessage>();
            var group = new GroupMessage { Id = "group-1", Name = "Consultation group" };
            group.Members.AddRange(accountNames.Select(n => new GroupMemberMessage { MemberId = n, MemberName = n }));
            groups[group.Id] = group;
            var rooms = new ConcurrentDictionary<string, ChatRequest>();

            server.Handle<FindGroupsRequest>(r =>
            {
                lock (groups)
                {
                    var result = new FindGroupsResult();
                    result.Groups.AddRange(groups.Values.Where(g => g.Members.Any(m => m.MemberId == r.AccountData?.AccountName)));
                    return result;
                }
            });
            server.Handle<DeleteGroupRequest>(r =>
            {
                lock (groups)
                {
                    return groups.TryGetValue(r.GroupId ?? string.Empty, out var g) && g.Members.RemoveAll(m => m.MemberId == r.AccountData?.AccountName) > 0
                        ? CCR.OK : CCR.Failed;
                }
            });
            server.Handle<ChatRequest>(r => new LiveStateResult { State = Talk(rooms, r) });
            server.Handle<InteractiveBoardRequest>(r => rooms.Values.Any(room => room.MemberIds.Contains(r.ChatSubscriberId) || room.AccountData?.AccountId == r.ChatSubscriberId)
                ? CCR.OK : CCR.Failed);
        }

        private static LiveStates Talk(ConcurrentDictionary<string, ChatRequest> rooms, ChatRequest request)
        {
            var id = request.TableId ?? string.Empty;
            switch (request.Operation)
            {
                case ClientMessageOperationType.Add:
                    if (request.MemberIds.Count == 0)
                    {
                        return LiveStates.OtherNoLive;
                    }
                    return rooms.TryAdd(id, request) ? LiveStates.Ok : LiveStates.InMeeting;
                case ClientMessageOperationType.Update:
                    return !rooms.TryGetValue(id, out var room) ? LiveStates.TargetDisconnected
                        : string.IsNullOrEmpty(request.TerminalId) || room.TerminalId != request.TerminalId ? LiveStates.TerminalNotConnect : LiveStates.Success;
                default:
                    if (!rooms.TryGetValue(id, out room))
                    {
                        return LiveStates.TargetDisconnected;
                    }
                    if (request.EndForAll || room.AccountData?.AccountId == request.AccountData?.AccountId)
                    {
                        rooms.TryRemove(id, out _);
                    }
                    return LiveStates.Success;
            }
        }
    }
}
