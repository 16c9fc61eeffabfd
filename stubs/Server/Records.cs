// Stand-in for the backend: the records it reads from the seed file and from the app's uploads, in the
// shape the app sends them and reads them back (request keys match case-insensitively, answers are camelCase).
using System;
using System.Collections.Generic;

namespace Alnetor.Server
{
    public class LoginRequest
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public int MisId { get; set; }
        public int TrainerId { get; set; }
    }

    public class SeedUser
    {
        public int Id { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public int MisId { get; set; }
        public int ProjectId { get; set; }
        public string Language { get; set; }
        public int LevelId { get; set; }
        public bool ShowGoogleMap { get; set; }
        public bool ShowHoverText { get; set; }
        public List<int> TrainerIds { get; set; } = new List<int>();
        public DateTime MisUserCreatedAt { get; set; }
    }

    public class Group
    {
        public int Id { get; set; }
        public bool IsDeleted { get; set; }
        public int ProjectId { get; set; }
        public string GroupName { get; set; }
        public int GroupNo { get; set; }
        public string GroupFormedBy { get; set; }
        public int? GroupFormedById { get; set; }
        public int TrainerType { get; set; }
        public string DateFirstTrained { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public int SystemStatus { get; set; }
        public int MembersAtFormation { get; set; }
        public bool HasMemberLevel { get; set; }
        public List<Cycle> Cycles { get; set; } = new List<Cycle>();
    }

    public class Cycle
    {
        public int Id { get; set; }
        public int GroupId { get; set; }
        public int CycleNumber { get; set; }
        public string DateSavingsStarted { get; set; }
        public int GroupStatus { get; set; }
        public int MonitoredBy { get; set; }
        public int MembersAtStart { get; set; }
        public decimal PropertyAtStart { get; set; }
        public decimal SeedCapitalAtStart { get; set; }
        public bool IsDeleted { get; set; }
        public int SystemStatus { get; set; }
        public List<DataSet> GroupData { get; set; }
    }

    public class DataSet
    {
        public int Id { get; set; }
        public int CycleId { get; set; }
        public int PeriodId { get; set; }
        public string CollectionDate { get; set; }
        public decimal? SavingsLinkage { get; set; }
        public decimal? CreditLinkage { get; set; }
        public int RegisteredMembers { get; set; }
        public int RegisteredWomen { get; set; }
        public int AttendingMembers { get; set; }
        public int CycleDropouts { get; set; }
        public bool IsShareOut { get; set; }
        public decimal SavingsAmount { get; set; }
        public decimal LoansAmount { get; set; }
        public int LoansCount { get; set; }
        public decimal WriteOffs { get; set; }
        public decimal Cash { get; set; }
        public int SystemStatus { get; set; }
        public decimal BankBalance { get; set; }
        public bool IsDeleted { get; set; }
        public decimal SocialFundBalance { get; set; }
        public decimal ExternalDebts { get; set; }
        public decimal Dividend { get; set; }
        public decimal PropertyNow { get; set; }
        public List<Field> UdfData { get; set; }
        public List<Field> NdfData { get; set; }
        public List<Field> SdfData { get; set; }
    }

    /// <summary>A UDF, SDF or NDF value; Id is the field definition id.</summary>
    public class Field
    {
        public int Id { get; set; }
        public int GroupDataId { get; set; }
        public string Value { get; set; }
        public int GroupDataDataFieldId { get; set; }
        public int PrivateNetworkId { get; set; }
    }

    public class UploadResult
    {
        public int OldId { get; set; }
        public int NewId { get; set; }
        public string EntityType { get; set; }
    }
}
