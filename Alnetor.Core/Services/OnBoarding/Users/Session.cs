/*
 * Mutable property bag for one user's session: token, local Guid and server id, username and
 * clear-text password, and the trainer, project and Mis ids.
 */
using System;

namespace Alnetor.Core.Services.OnBoarding.Users
{
    public class Session
    {
        public int ProjectId { get; set; }
        public string Token { get; set; }
        public Guid LocalUserId { get; set; }
        public int IdOnServer { get; set; }
        public int TrainerId { get; set; }
        public string ClearTextPassword { get; set; }
        public string Username { get; set; }
        public int MisId { get; set; }
        public bool IsTrainerFromRemote { get; set; }
    }
}
