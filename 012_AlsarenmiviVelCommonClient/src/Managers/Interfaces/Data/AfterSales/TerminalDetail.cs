/*
 * Holds the details of one terminal an after-sales user serves. The constructor fills every
 * property except IsConnected, which stays false until a caller sets it. Every property stays
 * settable afterward. Version turns AppVersion into a number through VersionNumber.Parse, which
 * strips every non-digit and joins what remains. It does this again on each read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Alsaren.miviVel.Protocol.Messages.Client.AfterSales;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.AfterSales.Enum;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.AfterSales
{
    /// <summary>
    /// A terminal an after-sales user serves.
    /// </summary>
    public class TerminalDetail
    {
        /// <summary>Creates the terminal's details.</summary>
        public TerminalDetail(string id, string name, string description, TerminalState status, string organizationDescription, string appVersion, string model, string osVersion, bool isSonopost, TerminalRemark remarkInfo, string serialNumber, string sonopostVerson)
        {
            // Each argument is copied into its property unchanged; none is checked for null, empty
            // or duplicate values.
            Id = id;
            Name = name;
            Description = description;
            Status = status;
            OrganizationDescription = organizationDescription;
            // AppVersion is kept as raw text, and Version parses it on demand. For example,
            // "2.10.3" gives 2103, while null, a text with no digits, or digits beyond the range
            // of long give 0.
            AppVersion = appVersion;
            Model = model;
            OsVersion = osVersion;
            IsSonopost = isSonopost;
            RemarkInfo = remarkInfo;
            SerialNumber = serialNumber;
            // SonopostVerson is stored as given; Version reads only AppVersion, never this value.
            SonopostVerson = sonopostVerson;
        }

        /// <summary>Id.</summary>
        public string Id { get; set; }

        /// <summary>Name.</summary>
        public string Name { get; set; }

        /// <summary>Description.</summary>
        public string Description { get; set; }

        /// <summary>Status.</summary>
        public TerminalState Status { get; set; }

        /// <summary>Organization description.</summary>
        public string OrganizationDescription { get; set; }

        /// <summary>App version.</summary>
        public string AppVersion { get; set; }

        /// <summary>Model.</summary>
        public string Model { get; set; }

        /// <summary>Os version.</summary>
        public string OsVersion { get; set; }

        /// <summary>Is sonopost.</summary>
        public bool IsSonopost { get; set; }

        /// <summary>Remark info.</summary>
        public TerminalRemark RemarkInfo { get; set; }

        /// <summary>Serial number.</summary>
        public string SerialNumber { get; set; }

        /// <summary>Sonopost verson.</summary>
        public string SonopostVerson { get; set; }

        /// <summary>Whether this client holds a maintenance connection to it.</summary>
        public bool IsConnected { get; set; }

        /// <summary>The terminal's application version, as a number.</summary>
        public long Version => VersionNumber.Parse(AppVersion);
    }
}
