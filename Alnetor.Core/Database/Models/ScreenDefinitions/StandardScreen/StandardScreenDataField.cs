/*
 * Standard screen field tied to its category through CategoryId, which takes the category's
 * IdOnServer; PnId is overridden only to keep it out of storage.
 */
using Alnetor.Core.Database.Attributes.ForeignKeys;
using Alnetor.Core.Database.Models.ScreenDefinitions;
using SQLite.Net.Attributes;

namespace Alnetor.Core.Database.Models.ScreenDefinitions.StandardScreen
{
    [ForeignKey(typeof(StandardScreenCategory), "CategoryId", true)]
    public class StandardScreenDataField : ScreenFieldBase
    {
        [Ignore]
        public override int PnId { get; set; }
    }
}
