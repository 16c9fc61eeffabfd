/*
 * Stored name and value pair for one setting.
 */
using Newtonsoft.Json;

namespace Alnetor.Core.Database.Models.Settings
{
    public class Setting : DbModelsBase
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }
}
