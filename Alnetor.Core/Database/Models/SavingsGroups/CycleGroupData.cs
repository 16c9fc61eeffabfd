/*
 * Holds the figures for one period of a cycle: collection date, member counts, savings, loans,
 * cash and balances. It also holds lists of standard, network, member and extra fields that SQLite
 * does not keep on this row. Assigning PrivateNetworks keeps NdfData in step: it takes out the
 * fields of the previous networks, then appends each new network's fields, so NdfData holds both
 * network fields and fields added directly. Setting IsDeleted also writes SystemStatus. Most
 * numeric properties carry NullToZeroConverter for JSON.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using RENNOTIA.Mobile.DatabaseLib.Attributes;
using Alnetor.Core.Database.Attributes;
using Alnetor.Core.Database.Attributes.ForeignKeys;
using Alnetor.Core.Database.Models.SavingsGroups.Interfaces;
using Alnetor.Core.Services.Json;
using SQLite.Net.Attributes;

namespace Alnetor.Core.Database.Models.SavingsGroups
{
    [ForeignKey(typeof(Cycle), "CycleId", true)]
    public class CycleGroupData : DbModelsBase, ICycleGroupData
    {
        /// <summary>
        /// Backing field for IsDeleted, kept separately because the setter also writes
        /// SystemStatus.
        /// </summary>
        private bool _isDeleted;
        /// <summary>
        /// Backing field for PrivateNetworks. The setter reads its old value before replacing it,
        /// to find which NdfData entries to remove.
        /// </summary>
        private List<PrivateNetworkDefinedFields> _privateNetworks;
        public int CycleId { get; set; }
        public int PeriodId { get; set; }
        [IsUtcDateTime]
        [JsonConverter(typeof(NullDateTimeConverter))]
        public DateTime CollectionDate { get; set; }
        /// <summary>
        /// SavingsLinkage and CreditLinkage are nullable and FieldNullable, matching decimal? in
        /// ICycleGroupData. Obsolete makes any use show a build warning.
        /// </summary>
        [Obsolete("Not in use")]
        [FieldNullable]
        public decimal? SavingsLinkage { get; set; }
        [Obsolete("Not in use")]
        [FieldNullable]
        public decimal? CreditLinkage { get; set; }
        [JsonConverter(typeof(NullToZeroConverter))]
        public int RegisteredMembers { get; set; }
        [JsonConverter(typeof(NullToZeroConverter))]
        public int RegisteredWomen { get; set; }
        [JsonConverter(typeof(NullToZeroConverter))]
        public int AttendingMembers { get; set; }
        [JsonConverter(typeof(NullToZeroConverter))]
        public int CycleDropouts { get; set; }
        [JsonConverter(typeof(NullToZeroConverter))]
        public bool IsShareOut { get; set; }
        [JsonConverter(typeof(NullToZeroConverter))]
        public decimal SavingsAmount { get; set; }
        [JsonConverter(typeof(NullToZeroConverter))]
        public decimal LoansAmount { get; set; }
        [JsonConverter(typeof(NullToZeroConverter))]
        public int LoansCount { get; set; }
        [JsonConverter(typeof(NullToZeroConverter))]
        public decimal WriteOffs { get; set; }
        [JsonConverter(typeof(NullToZeroConverter))]
        public decimal Cash { get; set; }
        [JsonConverter(typeof(NullToZeroConverter))]
        public decimal Dividend { get; set; }
        [JsonConverter(typeof(NullToZeroConverter))]
        public decimal SocialFundBalance { get; set; }
        [JsonConverter(typeof(NullToZeroConverter))]
        public decimal PropertyNow { get; set; }
        [JsonConverter(typeof(NullToZeroConverter))]
        public decimal ExternalDebts { get; set; }
        [JsonConverter(typeof(NullToZeroConverter))]
        public decimal BankBalance { get; set; }
        /// <summary>
        /// UdfData, NdfData, SdfData and MembersData carry Ignore, so SQLite keeps none of these
        /// lists in this table.
        /// </summary>
        [Ignore]
        public List<StandardDefinedField> UdfData { get; set; }

        [Ignore]
        [UploadIgnore]
        public List<PrivateNetworkDefinedFields> PrivateNetworks
        {
            get { return _privateNetworks; }
            set
            {
                // The fields the previous networks added are taken out first, so a new assignment
                // replaces them rather than adding them a second time.
                if (NdfData != null && _privateNetworks != null)
                    NdfData.RemoveAll(field => _privateNetworks.Any(network => network.networkDefinedFields.Contains(field)));

                // Stored only after the removal above. Assigning it first would make the removal
                // search the new networks instead of the old ones.
                _privateNetworks = value;

                // Runs even when the value is null or empty, so NdfData is never null after any
                // assignment.
                if (NdfData == null)
                    NdfData = new List<NetworkDefinedFields>();

                // Each assignment adds every network's fields to NdfData and keeps the fields that
                // did not come from networks. An empty or null list adds nothing. A network whose
                // field list is null makes AddRange throw.
                if (_privateNetworks != null && _privateNetworks.Count > 0)
                {
                    // For example, if old network A gave a1 and a2 and NdfData is [a1, a2, x],
                    // assigning [B with b1] first leaves [x] and then gives [x, b1]. Assigning
                    // null leaves [x].
                    foreach (var network in _privateNetworks)
                    {
                        NdfData.AddRange(network.networkDefinedFields);
                    }
                }
            }
        }
        /// <summary>
        /// Setting NdfData directly does not touch PrivateNetworks. A later PrivateNetworks
        /// assignment removes only fields listed in the current networks.
        /// </summary>
        [Ignore]
        public List<NetworkDefinedFields> NdfData { get; set; }

        [Ignore]
        public List<StandardDefinedField> SdfData { get; set; }

        [Ignore]
        public List<MemberData> MembersData { get; set; }

        /// <summary>
        /// Only the setter writes SystemStatus. The getter reads _isDeleted, so changing
        /// SystemStatus directly leaves IsDeleted as it was.
        /// </summary>
        [UploadIgnore]
        public override bool IsDeleted
        {
            get { return _isDeleted; }
            set
            {
                _isDeleted = value;
                // Deleted maps to 1 and not deleted to 2. SavingsGroup uses 4 for not deleted, so
                // the code for not deleted differs between the two types.
                SystemStatus = value ? 1 : 2;
            }
        }

        /// <summary>
        /// Explicit IDbModelsBase.TableName forwards to the base, so callers through the interface
        /// get the base class value.
        /// </summary>
        string IDbModelsBase.TableName
        {
            get
            {
                return base.TableName;
            }
        }
    }
}
