// Part of the server stand-in: the after-sales service, kept in memory. It starts with a few
// terminals (the scanners an after-sales user serves) and keeps the patches and printer drivers
// registered to it; requests that a real terminal would act on are only checked and acknowledged.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Network.Leaf;
using Alsaren.IUS.Common.Network.Transfer;
using Alsaren.miviVel.Protocol.Messages.Client.AfterSales;

namespace miviVelServer
{
    /// <summary>
    /// Answers the after-sales messages: terminals, patches, printer drivers and maintenance requests.
    /// </summary>
    public static class AfterSalesService
    {
        /// <summary>
        /// Adds the after-sales handlers with the terminals the stand-in starts with.
        /// </summary>
        public static void Register(ServerLeaf server)
        {
            var terminals = new ConcurrentDictionary<string, TerminalMessage>();
            foreach (var terminal in StartTerminals())
            {
                terminals[terminal.Id] = terminal;
            }
            var patches = new ConcurrentDictionary<string, PatchMessage>();
            var drives = new ConcurrentDictionary<string, PrinterDriveMessage>();
            ResultMessage IfTerminal(string id) => terminals.ContainsKey(id ?? string.Empty) ? CCR.OK : CCR.Failed;

            server.Handle<FindTerminalsBySalesUserRequest4>(r => new FindTerminalsBySalesUserResult4 { EntityMessages = terminals.Values.OrderBy(t => t.Id).ToList() });
            server.Handle<ConnectRequest>(r => !terminals.TryGetValue(r.TerminalId ?? string.Empty, out var t) ? CCR.Failed
                : t.TerminalState == TerminalState.Busy ? CCR.TerminalBusy : CCR.OK);
            server.Handle<DisconnectRequest>(r => IfTerminal(r.TerminalId));
            server.Handle<GetLogRequest>(r => IfTerminal(r.TerminalId));
            server.Handle<ExcuteApiRequest>(r => IfTerminal(r.TerminalId));
            server.Handle<RunScriptRequest>(r => IfTerminal(r.TerminalId));
            server.Handle<RestartTerminalRequest>(r => IfTerminal(r.TerminalId));
            server.Handle<RemoteControlCompleteRequest>(r => IfTerminal(r.TerminalId));
            server.Handle<ProcessReslut>(r => IfTerminal(r.TargetId));
            server.Handle<RemoteControlRequest>(r => r.TerminalIds == null || r.TerminalIds.Length == 0 ? CCR.NoTerminalsProvider
                : r.TerminalIds.All(terminals.ContainsKey) ? CCR.OK : CCR.HaveNotReadyTerminal);
            server.Handle<UpdateTerminalRemarkRequest>(r =>
            {
                if (!terminals.TryGetValue(r.TerminalId ?? string.Empty, out var t))
                {
                    return CCR.Failed;
                }
                t.RemarkInfo = r.RemarkInfo ?? new TerminalRemarkMessage();
                return CCR.OK;
            });

            server.Handle<CheckPatchNameRequest>(r => patches.Values.Any(p => p.PatchName == r.PatchName) ? new DuplicatedNameResult() : CCR.OK);
            server.Handle<NewPatchRequest3>(r =>
            {
                var patch = new PatchMessage
                {
                    Id = Guid.NewGuid().ToString("N"), PatchName = r.PatchName, MinVersion = r.MinVersion, MaxVersion = r.MaxVersion,
                    Description = r.Description, CreateTime = DateTime.UtcNow, Size = r.Size, FileToken = string.Join(";", r.FileTokens ?? new List<string>()),
                    IsSonopost = r.IsSonopost, SonopostVerson = r.SonopostVerson,
                };
                return patches.TryAdd(patch.Id, patch) ? CCR.OK : CCR.Failed;
            });
            server.Handle<FindPatchesByUserIdRequest3>(r => new FindPatchesByUserIdResult3
            {
                Patches = patches.Values.Where(p => string.IsNullOrEmpty(r.Keyword) || (p.PatchName ?? string.Empty).Contains(r.Keyword)).OrderBy(p => p.CreateTime).ToList(),
            });
            server.Handle<RemovePatchRequest>(r => (r.PatchIds ?? new string[0]).All(id => patches.TryRemove(id, out _)) ? CCR.OK : CCR.Failed);
            server.Handle<UpdatePatchInfoRequest>(r =>
            {
                if (!patches.TryGetValue(r.Id ?? string.Empty, out var p))
                {
                    return CCR.Failed;
                }
                p.PatchName = r.PatchName;
                p.MinVersion = r.MinVersion;
                p.MaxVersion = r.MaxVersion;
                p.Description = r.Description;
                p.IsSonopost = r.IsSonopost;
                return CCR.OK;
            });
            server.Handle<PushPatchByNameRequest>(r => r.TerminalIds != null && r.TerminalIds.Count > 0 && r.TerminalIds.All(terminals.ContainsKey)
                && !string.IsNullOrEmpty(r.PatchName) ? CCR.OK : CCR.Failed);
            server.Handle<FindPathUrlRequest>(r => !terminals.ContainsKey(r.TerminalId ?? string.Empty) ? CCR.Failed
                : patches.Values.Any(p => p.FileToken == r.FileToken) ? CCR.OK : CCR.StorageFileNotExists);

            server.Handle<FindPrinterDrivesRequest1>(r => new FindPrinterDrivesResult1
            {
                PrinterDrives = drives.Values.Where(d => string.IsNullOrEmpty(r.Keyword) || (d.Name ?? string.Empty).Contains(r.Keyword))
                    .OrderBy(d => d.CreateTime).Skip(Math.Max(0, r.PageIndex) * r.PageSize).Take(r.PageSize).ToList(),
            });
            server.Handle<CheckPrinterDriveRequest>(r => drives.Values.Any(d => d.Name == r.Name) ? new DuplicatedNameResult()
                : drives.Values.Any(d => d.SupportedPrinterModels != null && r.SupportedPrinterModels != null && d.SupportedPrinterModels.Intersect(r.SupportedPrinterModels).Any())
                    ? new DuplicatedPrinterModelsResult() : CCR.OK);
            server.Handle<CreatePrinterDriveRequest1>(r =>
            {
                var drive = new PrinterDriveMessage
                {
                    Id = Guid.NewGuid().ToString("N"), Name = r.Name, CreateTime = DateTime.UtcNow, Size = r.Size, FileToken = r.FileToken,
                    Manufacturer = r.Manufacturer, SupportedPrinterModels = r.SupportedPrinterModels, Version = r.Version, SupportedPlatform = r.SupportedPlatform,
                };
                return drives.TryAdd(drive.Id, drive) ? CCR.OK : CCR.Failed;
            });
            server.Handle<RemovePrinterDriveRequest>(r => drives.TryRemove(r.PrinterDriveId ?? string.Empty, out _) ? CCR.OK : CCR.Failed);
        }

        private static IEnumerable<TerminalMessage> StartTerminals()
        {
            yield return new TerminalMessage
            {
                Id = "T-0001", Name = "US-0001", Description = "Scanner room 1", TerminalState = TerminalState.Online, OrganizationDescription = "Demo hospital",
                SoftwareVersion = "1.2.0;3.4.5", Model = "M5", SerialNumber = "SN0001",
                RemarkInfo = new TerminalRemarkMessage { Country = "China", Province = "Sichuan", AgentName = "Agent A", HospitalName = "Demo hospital", OtherRemark = "ward" },
            };
            yield return new TerminalMessage
            {
                Id = "T-0002", Name = "US-0002", Description = "Portable unit", TerminalState = TerminalState.Busy, OrganizationDescription = "Demo clinic",
                SoftwareVersion = "2.0.1", Model = "P3", IsSonopost = true, SerialNumber = "SN0002", SonopostVerson = "2.0.1",
                RemarkInfo = new TerminalRemarkMessage { Country = "Germany", HospitalName = "Demo clinic" },
            };
            yield return new TerminalMessage
            {
                Id = "T-0003", Name = "US-0003", Description = "Cardiology", TerminalState = TerminalState.Offline, OrganizationDescription = "Demo hospital",
                SoftwareVersion = string.Empty, Model = "M9", SerialNumber = "SN0003",
            };
        }
    }
}
