/*
 * Declares a cycle of a group: its number, savings start date, status, monitor, and the members,
 * property and seed capital at the start.
 */
using System;

namespace Alnetor.Core.Database.Models.SavingsGroups.Interfaces
{
    public interface ICycle : IDbModelsBase
    {
        int GroupId { get; set; }
        int CycleNumber { get; set; }
        DateTime DateSavingsStarted { get; set; }
        int GroupStatus { get; set; }
        int MonitoredBy { get; set; }
        int MembersAtStart { get; set; }
        decimal PropertyAtStart { get; set; }
        decimal SeedCapitalAtStart { get; set; }
    }
}
