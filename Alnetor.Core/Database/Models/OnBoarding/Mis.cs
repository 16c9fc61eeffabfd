/*
 * Record marked AppWideRecord, holding an institution name with nullable Language, Currency and
 * Country ids. LocalUserId is overridden to add Ignore, so no user column is stored.
 */
using Alnetor.Core.Database.Attributes;
using SQLite.Net.Attributes;
using System;

namespace Alnetor.Core.Database.Models.OnBoarding
{
    [AppWideRecord]
    public class Mis : DbModelsBase
    {
        public string InstitutionName { get; set; }
        public int? Language { get; set; }
        public int? Currency { get; set; }
        public int? Country { get; set; }

        [Ignore]
        public override Guid LocalUserId { get; set; }
    }
}
