/*
 * Declares test queries for trainers: whether any exist, and all trainers by project and user,
 * optionally active only.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Alnetor.Core.Database;

namespace Alnetor.Core.Services.TestHelpers.Trainers
{
    public interface ITrainersServiceHelper
    {
        bool TrainersExist { get; }

        Task<List<IDbModelsBase>> GetAllTrainersByProjectAndUserId(bool showOnlyActive);
    }
}
