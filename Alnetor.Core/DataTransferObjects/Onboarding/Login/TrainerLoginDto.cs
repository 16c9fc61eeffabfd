/*
 * Adds a list of Trainer records to the login response fields, which already carry User and Token.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

using Alnetor.Core.Database.Models.OnBoarding;
using Alnetor.Core.Database.Models.Trainers;

namespace Alnetor.Core.DataTransferObjects.Onboarding.Login
{
    internal class TrainerLoginDto : LoginDto
    {
        
        public List<Trainer> Trainers { get; set; }
    }
}
