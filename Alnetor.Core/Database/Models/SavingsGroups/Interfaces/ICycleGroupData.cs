/*
 * Declares the per-period cycle figures that CycleGroupData implements: the cycle and period
 * links, collection date, member and loan counts, and decimal money amounts. Only SavingsLinkage
 * and CreditLinkage are nullable. Every other figure is a non-null value type, so a missing value
 * has to become a number before it is set.
 */
using System;

namespace Alnetor.Core.Database.Models.SavingsGroups.Interfaces
{
    public interface ICycleGroupData : IDbModelsBase
    {
        int CycleId { get; set; }
        int PeriodId { get; set; }
        DateTime CollectionDate { get; set; }
        decimal? SavingsLinkage { get; set; }
        decimal? CreditLinkage { get; set; }
        int RegisteredMembers { get; set; }
        int RegisteredWomen { get; set; }
        int AttendingMembers { get; set; }
        int CycleDropouts { get; set; }
        bool IsShareOut { get; set; }
        decimal SavingsAmount { get; set; }
        decimal LoansAmount { get; set; }
        int LoansCount { get; set; }
        decimal WriteOffs { get; set; }
        decimal Cash { get; set; }
        decimal BankBalance { get; set; }
        decimal Dividend { get; set; }
        decimal SocialFundBalance { get; set; }
        decimal PropertyNow { get; set; }
        decimal ExternalDebts { get; set; }
    }
}
