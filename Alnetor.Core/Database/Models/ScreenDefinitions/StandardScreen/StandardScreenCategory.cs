/*
 * Category of standard screen fields, with the same pair as ScreenFieldBase of a stored integer
 * ScreenType and an enum marked Ignore. Its fields arrive in three JSON lists, "udfList",
 * "mdfList" and "sdfList", all of StandardScreenDataField and none stored as columns; those fields
 * link back through CategoryId.
 */
using System.Collections.Generic;
using Alnetor.Core.Enums.Screens;
using Newtonsoft.Json;
using SQLite.Net.Attributes;

namespace Alnetor.Core.Database.Models.ScreenDefinitions.StandardScreen
{
    public class StandardScreenCategory : DbModelsBase, IScreenCategory
    {
        private ScreenType _screenFieldTypeEnum;

        public string Name { get; set; }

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

        [Ignore] 
        [JsonProperty("udfList")]
        public List<StandardScreenDataField> Udfs { get; set; }

        [Ignore] 
        [JsonProperty("mdfList")]
        public List<StandardScreenDataField> Mdfs { get; set; }

        [Ignore] 
        [JsonProperty("sdfList")]
        public List<StandardScreenDataField> Sdfs { get; set; }
    }
}
