/*
 * Holds the string keys naming each field of a group record, plus one prefix for validation method
 * names. Every key's value is spelled exactly like its member, so code can reference the member
 * instead of repeating a literal, and a misspelled member fails to compile. The class has no
 * access modifier, so it is internal and readable only inside this assembly.
 */
namespace TalbeZo.Vsla.Validations.VslaValidations
{
    class FieldNames
    {
        /// <summary>
        /// Unlike the others this is a prefix rather than a field key; joined with a key it gives a
        /// name such as "Validate" + GroupName = "ValidateGroupName". Since these are static
        /// readonly rather than const, they cannot be used as switch case labels or attribute
        /// arguments.
        /// </summary>
        internal static readonly string FieldValidationMethodNamePrefix = "Validate";
        internal static readonly string GroupName = "GroupName";
        internal static readonly string SelectedTrainer = "SelectedTrainer";
        internal static readonly string DateFirstTrained = "DateFirstTrained";
        internal static readonly string MemberAtCreation = "MemberAtCreation";
        /// <summary>
        /// Latitude and longitude use parallel key sets: Full, the bare name, Fraction and
        /// Direction each exist for both.
        /// </summary>
        internal static readonly string GroupFullLatitude = "GroupFullLatitude";
        internal static readonly string GroupLatitude = "GroupLatitude";
        internal static readonly string GroupLatitudeFraction = "GroupLatitudeFraction";
        internal static readonly string GroupLatitudeDirection = "GroupLatitudeDirection";
        internal static readonly string GroupFullLongitude = "GroupFullLongitude";
        internal static readonly string GroupLongitude = "GroupLongitude";
        internal static readonly string GroupLongitudeFraction = "GroupLongitudeFraction";
        internal static readonly string GroupLongitudeDirection = "GroupLongitudeDirection";
        internal static readonly string CycleNumber = "CycleNumber";
        internal static readonly string DateStart = "DateStart";
        internal static readonly string GroupStatus = "GroupStatus";
        internal static readonly string MonitoredBy = "MonitoredBy";
        internal static readonly string MembersCount = "MembersCount";
        internal static readonly string SavingsReinvested = "SavingsReinvested";
        internal static readonly string Property = "Property";
        internal static readonly string DataCollectionDate = "DataCollectionDate";
        internal static readonly string RegisteredMembers = "RegisteredMembers";
        internal static readonly string RegisteredWomen = "RegisteredWomen";
        internal static readonly string MembersAttendance = "MembersAttendance";
        internal static readonly string Dropout = "Dropout";
        internal static readonly string Savings = "Savings";
        internal static readonly string LoansOutstanding = "LoansOutstanding";
        internal static readonly string NoOfLoansOutstanding = "NoOfLoansOutstanding";
        internal static readonly string WriteOff = "WriteOff";
        internal static readonly string LoanFundCashInBox = "LoanFundCashInBox";
        internal static readonly string BankBalance = "BankBalance";
        internal static readonly string SocialFundBalance = "SocialFundBalance";
        internal static readonly string PropertyNow = "PropertyNow";
        internal static readonly string ExternalDebts = "ExternalDebts";
        internal static readonly string DividendPaidThisCycle = "DividendPaidThisCycle";
        internal static readonly string IsEndCycleDividend = "IsEndCycleDividend";
        internal static readonly string Rota = "Rota";
        /// <summary>
        /// Max and Min, unlike the other keys, carry no group, member or date wording in their
        /// value.
        /// </summary>
        internal static readonly string Max = "Max";
        internal static readonly string Min = "Min";
    }
}
