using System.Collections.Generic;

using Alnetor.Core.Database.Models.SavingsGroups;

namespace Alnetor.Core.DataTransferObjects.SavingsGroups.Upload
{
    /// <summary>
    /// Upload form of a savings group with its members.
    /// </summary>
    public class GroupsUploadDto
    {
        public int Id { get; set; }
        public bool IsDeleted { get; set; }
        public int ProjectId { get; set; }
        public string GroupName { get; set; }
        public int GroupNo { get; set; }
        public string GroupFormedBy { get; set; }
        /// <summary>
        /// This may be null, unlike GroupFormedBy, which is a free text name.
        /// </summary>
        public int? GroupFormedById { get; set; }
        public int TrainerType { get; set; } // i.e. ZTA or Field Trainer
        public string DateFirstTrained { get; set; }

        // No sense in compressing these during storage as the double form is what we get from the OS anyway
        public double Latitude { get; set; }
        public double Longitude { get; set; }

        /* This value is used to say if the group has ever been uploaded or not.
        * The value is eventually updated by the server to let us know this, and if the group
        * changes in any way, the value resets to something else to signify this need to upload the group */
        public int SystemStatus { get; set; }
        /// <summary>
        /// SystemStatus tells whether the group still has to be uploaded, so it must change
        /// whenever the group is edited.
        /// </summary>
        public int MembersAtFormation { get; set; }

        /// <summary>
        /// A Flag que nos fica a dizer se este grupo tem (true) ou não (false) o nivel de membros o que indica quais DF's preencher (cartões) e quais os agrupadores existentes
        /// </summary>
        public bool HasMemberLevel { get; set; }
        /// <summary>
        /// Member details are sent inline with the group rather than as separate records.
        /// </summary>
        public List<Member> Members { get; set; }

        /// <summary>
        /// Gets or sets the last master revision UTC datetime.
        /// </summary>
        /// <value>
        /// The last master revision UTC datetime.
        /// </value>
        public string LastMasterRevisionUtcDatetime { get; set; }
    }
}
