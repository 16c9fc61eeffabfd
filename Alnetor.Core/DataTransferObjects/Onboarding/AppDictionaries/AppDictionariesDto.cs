using System.Collections.Generic;
using Newtonsoft.Json;

namespace Alnetor.Core.DataTransferObjects.Onboarding.AppDictionaries
{
    /// <seealso cref="Alnetor.Core.DataTransferObjects.Onboarding.DtoBase" />
    public class AppDictionariesDto : DtoBase
    {

        /// <summary>
        /// Gets or sets the genders.
        /// </summary>
        /// <value>
        /// The genders.
        /// </value>
        [JsonProperty("genders")]
        public List<Gender> Genders { get; set; }
        /// <summary>
        /// Gets or sets the roles.
        /// </summary>
        /// <value>
        /// The roles.
        /// </value>
        [JsonProperty("roles")]
        public List<Roles> Roles { get; set; }
        /// <summary>
        /// Gets or sets the repayment statuses.
        /// </summary>
        /// <value>
        /// The repayment statuses.
        /// </value>
        [JsonProperty("repaymentStatuses")]
        public List<RepaymentStatus> RepaymentStatuses { get; set; }

        /// <summary>
        /// Gets or sets the system languages.
        /// </summary>
        /// <value>
        /// The system languages.
        /// </value>
        [JsonProperty("languageSettings")]
        public List<LanguageSetting> LanguageSettings { get; set; }
        /// <summary>
        /// Gets or sets the group statuses.
        /// </summary>
        /// <value>
        /// The group statuses.
        /// </value>
        [JsonProperty("groupStatuses")]
        public List<GroupStatus> GroupStatuses { get; set; }

        /// <summary>
        /// Gets or sets the member official statuses.
        /// </summary>
        /// <value>
        /// The member official statuses.
        /// </value>
        [JsonProperty("memberOfficialStatuses")]
        public List<MemberOfficialStatus> MemberOfficialStatuses { get; set; }

        /// <summary>
        /// Gets or sets the trainer job titles.
        /// </summary>
        /// <value>
        /// The trainer job titles.
        /// </value>
        [JsonProperty("trainerJobTitles")]
        public List<TrainerJobTitle> TrainerJobTitles { get; set; }

        /// <summary>
        /// Gets or sets the system statues
        /// </summary>
        /// <value>
        /// The systems statuses.
        /// </value>
        [JsonProperty("systemStatuses")]
        public List<SystemStatus> SystemStatuses { get; set; }

        /// <summary>
        /// Gets or sets the trainers type
        /// </summary>
        /// <value>
        /// Trainer"s tpye (ZTA / FREELANCE)
        /// </value>
        [JsonProperty("trainerTypes")]
        public List<TrainerType> TrainerTypes { get; set; }

        [JsonProperty("translations")]
        public List<Translation> Translations { get; set; }
    }
}
