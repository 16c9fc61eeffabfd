using Newtonsoft.Json;
using SQLite.Net.Attributes;
using System;

namespace Alnetor.Core.Database.Models.OnBoarding
{
    /// <summary>
    /// A login record. The offline hash allows login checks when the device has no connection.
    /// </summary>
    class User : DbModelsBase, IUser
    {
        private Guid _id;
        public string Username { get; set; }
        [JsonProperty("offlinePasswordHash")]
        public string OfflineHash { get; set; }
        public int MisId { get; set; }
        public string Language { get; set; }
        public bool ShowGoogleMap { get; set; }
        public bool ShowHoverText { get; set; }
        public int LevelId { get; set; }

        /// <summary>
        /// The server sends its creation date as "misUserCreatedAt". An override keeps the base
        /// property's JsonIgnore, so the date is read through this setter; it is nullable, as the
        /// date conversions before a save read every DateTime property.
        /// </summary>
        [JsonProperty("misUserCreatedAt")]
        [Ignore]
        private DateTime? MisUserCreatedAt { set { ServerCreatedDate = value ?? default(DateTime); } }

        public override DateTime ServerCreatedDate { get; set; }

        public override int IdOnServer { get; set; }
        public override Guid LocalUserId { get; set; }

        /// <summary>
        /// Setting Id also sets LocalUserId, so a user record owns itself. The Guid is kept out of
        /// JSON.
        /// </summary>
        [JsonIgnore]
        public override Guid Id
        {
            get { return _id; }
            set
            {
                _id = value;
                LocalUserId = value;
            }
        }

        public int TrainerId { get; set; }
        public bool IsTrainerFromRemote { get; set; }

        string IDbModelsBase.TableName
        {
            get
            {
                return base.TableName;
            }
        }

    }
}
