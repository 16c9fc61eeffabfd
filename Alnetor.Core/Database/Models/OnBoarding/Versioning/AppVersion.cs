/*
 * Record adding a NewVersion string and an integer Flag to the base model.
 */
namespace Alnetor.Core.Database.Models.OnBoarding.Versioning
{
    public class AppVersion : DbModelsBase
    {
        public string NewVersion { get; set; }
        public int Flag { get; set; }
    }
}
