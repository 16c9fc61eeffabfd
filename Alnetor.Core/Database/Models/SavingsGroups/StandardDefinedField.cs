/*
 * A standard field value tied to one screen, with equality based on its group data and field ids.
 */
using System;
using Newtonsoft.Json;
using Alnetor.Core.Database.Attributes.ForeignKeys;
using Alnetor.Core.Enums.Screens;
using SQLite.Net.Attributes;

namespace Alnetor.Core.Database.Models.SavingsGroups
{
    [ForeignKey(typeof(CycleGroupData), "GroupDataId", true)]
    public class StandardDefinedField : DataFieldBase, IStandardDefinedField, IEquatable<StandardDefinedField>
    {
        public int GroupDataDataFieldId { get; set; }

        [Ignore]
        public ScreenType ScreenTypeEnum { get; set; }

        /// <summary>
        /// Only the int is a column, since ScreenTypeEnum has Ignore. The enum is rebuilt through
        /// this cast, so a stored 2 reads back as (ScreenType)2.
        /// </summary>
        public int ScreenType
        {
            get { return (int)ScreenTypeEnum; }
            set { ScreenTypeEnum = (ScreenType)value; }
        }

        /// <summary>
        /// Overridden only to keep Id out of JSON.
        /// </summary>
        [JsonIgnore]
        public override Guid Id { get; set; }

        string IDbModelsBase.TableName
        {
            get
            {
                return base.TableName;
            }
        }

        /// <summary>
        /// Equal when GroupDataId and FieldId match, ignoring Value and Id, so an entry with a
        /// changed value still equals the old one.
        /// </summary>
        public bool Equals(StandardDefinedField other)
        {
            if (ReferenceEquals(other, null))
                return false;

            return GroupDataId == other.GroupDataId && FieldId == other.FieldId;
        }

        /// <summary>
        /// Hashes the same two ids as Equals, so equal fields share a hash. For example,
        /// GroupDataId 5 and FieldId 9 hash as the tuple (5, 9).
        /// </summary>
        public override int GetHashCode()
        {
            return Tuple.Create(GroupDataId, FieldId).GetHashCode();
        }
    }
}
