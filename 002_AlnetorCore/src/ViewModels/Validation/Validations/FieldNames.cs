namespace Alnetor.Core.ViewModels.Validation.Validations
{
    /// <summary>
    /// The field names the Vsla validations are looked up by (a public copy of that library's internal
    /// list, plus the two full coordinates); each value must match that spelling.
    /// </summary>
    public static class FieldNames
    {
        public static readonly string GroupName = "GroupName";
        public static readonly string SelectedTrainer = "SelectedTrainer";
        public static readonly string DateFirstTrained = "DateFirstTrained";
        public static readonly string MemberAtCreation = "MemberAtCreation";
        public static readonly string GroupFullLatitude = "GroupFullLatitude";
        public static readonly string GroupLatitude = "GroupLatitude";
        public static readonly string GroupLatitudeFraction = "GroupLatitudeFraction";
        public static readonly string GroupLatitudeDirection = "GroupLatitudeDirection";
        public static readonly string GroupFullLongitude = "GroupFullLongitude";
        public static readonly string GroupLongitude = "GroupLongitude";
        public static readonly string GroupLongitudeFraction = "GroupLongitudeFraction";
        public static readonly string GroupLongitudeDirection = "GroupLongitudeDirection";
        public static readonly string CycleNumber = "CycleNumber";
        public static readonly string DateStart = "DateStart";
        public static readonly string GroupStatus = "GroupStatus";
        public static readonly string MonitoredBy = "MonitoredBy";
        public static readonly string MembersCount = "MembersCount";
        public static readonly string SavingsReinvested = "SavingsReinvested";
        public static readonly string Property = "Property";
        public static readonly string DataCollectionDate = "DataCollectionDate";
        public static readonly string RegisteredMembers = "RegisteredMembers";
        public static readonly string RegisteredWomen = "RegisteredWomen";
        public static readonly string MembersAttendance = "MembersAttendance";
        public static readonly string Dropout = "Dropout";
        public static readonly string Savings = "Savings";
        public static readonly string LoansOutstanding = "LoansOutstanding";
        public static readonly string NoOfLoansOutstanding = "NoOfLoansOutstanding";
        public static readonly string WriteOff = "WriteOff";
        public static readonly string LoanFundCashInBox = "LoanFundCashInBox";
        public static readonly string BankBalance = "BankBalance";
        public static readonly string SocialFundBalance = "SocialFundBalance";
        public static readonly string PropertyNow = "PropertyNow";
        public static readonly string ExternalDebts = "ExternalDebts";
        public static readonly string DividendPaidThisCycle = "DividendPaidThisCycle";
        public static readonly string IsEndCycleDividend = "IsEndCycleDividend";
    }
}
