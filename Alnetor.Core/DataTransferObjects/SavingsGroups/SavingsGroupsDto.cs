/*
 * Response carrying the shared result fields plus a list of SavingsGroup records.
 */
using System.Collections.Generic;

using Alnetor.Core.Database.Models.SavingsGroups;
using Alnetor.Core.DataTransferObjects.Onboarding;

namespace Alnetor.Core.DataTransferObjects.SavingsGroups
{
    public class SavingsGroupsDto : DtoBase
    {
        public List<SavingsGroup> Groups { get; set; }
    }
}
