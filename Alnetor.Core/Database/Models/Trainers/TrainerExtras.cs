/*
 * Extra trainer details kept apart from Trainer: supervisor name, role, role static name, status
 * and VA type, linked by TrainerId.
 */
namespace Alnetor.Core.Database.Models.Trainers
{
    public class TrainerExtras : DbModelsBase
    {
        public int TrainerId { get; set; }
        public string SupervisorName { get; set; }
        public string TrainerRole { get; set; }
        public string TrainerRoleStaticName { get; set; }
        public string TrainerStatus { get; set; }
        public string VaType { get; set; }
    }
}
