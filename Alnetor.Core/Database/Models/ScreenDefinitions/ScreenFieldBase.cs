/*
 * Common shape of a screen field definition: type, bounds, options and validation text. The stored
 * ScreenType integer and the ScreenFieldTypeEnum value share one backing field, so setting either
 * changes both, and only the integer is a SQLite column.
 */
using System;
using System.Collections.Generic;
using Alnetor.Core.Database.Attributes;
using Alnetor.Core.Enums.Screens;
using Newtonsoft.Json;
using SQLite.Net.Attributes;

namespace Alnetor.Core.Database.Models.ScreenDefinitions
{
    public class ScreenFieldBase : DbModelsBase, IScreenField
    {
        private ScreenType _screenFieldTypeEnum;

        public int CategoryId { get; set; }

        [Ignore]
        public ScreenType ScreenFieldTypeEnum
        {
            get
            {
                return _screenFieldTypeEnum;
            }
            set
            {
                _screenFieldTypeEnum = value;
            }
        }

        /// <summary>
        /// Casts both ways without checking, so an integer with no matching ScreenType member, such
        /// as 99, is stored and read back as 99.
        /// </summary>
        public int ScreenType
        {
            get
            { 
                return (int)ScreenFieldTypeEnum;
            }
            set
            {
                ScreenFieldTypeEnum = (ScreenType)value;
            }
        }

        public int? DecimalFractions
        { 
            get; set; 
        }

        public string Name { get; set; }

        public bool Mandatory { get; set; }

        public decimal? Max { get; set; }

        public DateTime? MinDate { get; set; }

        public DateTime? MaxDate { get; set; }

        public decimal? Min { get; set; }

        /// <summary>
        /// Read from JSON key "type" and stored as text.
        /// </summary>
        [JsonProperty("type")]
        public string FieldTypeId { get; set; }

        /// <summary>
        /// Not a column; ScreenFieldOptions rows link back to their field through ScreenFieldId.
        /// </summary>
        [Ignore]
        public List<ScreenFieldOptions> OptionList { get; set; }

        [FieldNullable]
        public string ValidationLevel { get; set; }

        [FieldNullable]
        public string ValidationMessage { get; set; }

        /// <summary>
        /// Not stored; subclasses override it, and PrivateNetworkScreenField fills it from
        /// PrivateNetworkId.
        /// </summary>
        [Ignore]
        public virtual int PnId { get; set; }

        /// <summary>
        /// Returns null when Name is unset.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }

        public string ValueLocation { get; set; }
    }
}
