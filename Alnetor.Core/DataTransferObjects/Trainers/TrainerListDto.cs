using System.Collections.Generic;

using Newtonsoft.Json;

using Alnetor.Core.Database.Models.Trainers;
using Alnetor.Core.DataTransferObjects.Onboarding;

namespace Alnetor.Core.DataTransferObjects.Trainers
{
    /// <summary>
    /// Trainer List DTO
    /// </summary>
    public class TrainerListDto : DtoBase
    {
        /// <summary>
        /// Gets or sets the trainer list.
        /// </summary>
        /// <value>
        /// The trainer list.
        /// </value>
        [JsonProperty("trainers")]
        public List<Trainer> TrainerList { get; set; }
    }
}
