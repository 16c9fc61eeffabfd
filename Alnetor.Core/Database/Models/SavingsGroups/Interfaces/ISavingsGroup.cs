/*
 * Declares a savings group: its name and number, who formed it and the trainer type, the first
 * training date, an optional location, members at formation and a member-level flag.
 */
using System;

namespace Alnetor.Core.Database.Models.SavingsGroups.Interfaces
{
    public interface ISavingsGroup : IDbModelsBase
    {
        string GroupName { get; set; }
        int GroupNo { get; set; }
        string GroupFormedBy { get; set; }
        int GroupFormedById { get; set; }
        int TrainerType { get; set; }
        DateTime DateFirstTrained { get; set; }
        double? Latitude { get; set; }
        double? Longitude { get; set; }
        int MembersAtFormation { get; set; }
        bool HasMemberLevel { get; set; }
    }
}
