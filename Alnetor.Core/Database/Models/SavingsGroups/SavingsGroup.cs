/*
 * Stores one savings group: name and number, who formed it, the trainer type, the first training
 * date, location, members at formation and a member-level flag. The Members and Cycles lists are
 * not SQLite columns and carry UploadIgnore. Setting IsDeleted also writes SystemStatus, and the
 * class implements IUploadDto as well.
 */
using System;
using System.Collections.Generic;
using RENNOTIA.Mobile.DatabaseLib.Attributes;
using Alnetor.Core.Database.Attributes;
using Alnetor.Core.Database.Models.SavingsGroups.Interfaces;
using Alnetor.Core.DataTransferObjects;
using Newtonsoft.Json;
using Alnetor.Core.Services.Json;
using SQLite.Net.Attributes;

namespace Alnetor.Core.Database.Models.SavingsGroups
{
    public class SavingsGroup : DbModelsBase, ISavingsGroup, IUploadDto
    {
        private bool _isDeleted;

        public string GroupName { get; set; }

        [JsonConverter(typeof(NullToZeroConverter))]
        public int GroupNo { get; set; }
        public string GroupFormedBy { get; set; }

        [JsonConverter(typeof(NullToZeroConverter))]
        public int GroupFormedById { get; set; }
        public int TrainerType { get; set; }

        [IsUtcDateTime]
        public DateTime DateFirstTrained { get; set; }
        /// <summary>
        /// Nullable, but both start at 0, so a new group reads 0, 0 until it is set. Null appears
        /// only if it is assigned.
        /// </summary>
        public double? Latitude { get; set; } = 0;
        public double? Longitude { get; set; } = 0;

        [JsonConverter(typeof(NullToZeroConverter))]
        public int MembersAtFormation { get; set; }

        public bool HasMemberLevel { get; set; }

        [UploadIgnore]
        [Ignore]
        public List<Member> Members { get; set; }

        [UploadIgnore]
        [Ignore]
        public List<Cycle> Cycles { get; set; }

        public override bool IsDeleted
        {
            get { return _isDeleted; }
            set
            {
                _isDeleted = value; 
                // Deleted maps to 1 and not deleted to 4, unlike the 2 in CycleGroupData. The
                // getter ignores SystemStatus, so writing SystemStatus directly leaves IsDeleted
                // unchanged.
                SystemStatus = value ? 1 : 4;
            }
        }

        string IDbModelsBase.TableName
        {
            get
            {
                return base.TableName;
            }
        }
    }
}
