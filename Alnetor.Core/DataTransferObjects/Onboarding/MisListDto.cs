/*
 * Response carrying the shared result fields plus a list of Mis records.
 */
using System.Collections.Generic;
using Alnetor.Core.Database.Models.OnBoarding;

namespace Alnetor.Core.DataTransferObjects.Onboarding
{
    public class MisListDto : DtoBase
    {
        public List<Mis> MisList { get; set; }
    }
}
