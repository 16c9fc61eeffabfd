using System;
using SQLite;

namespace RENNOTIA.Mobile.DatabaseLib.Models
{
    /// <summary>
    /// The base of every stored row: a Guid key, audit dates and the flags DataAccess reads on save.
    /// The table is named after the model class.
    /// </summary>
    public abstract class ModelBase
    {
        [PrimaryKey]
        public virtual Guid Id { get; set; }

        public DateTime Created { get; set; }

        public virtual DateTime Modified { get; set; }

        [Ignore]
        public string TableName => GetType().Name;

        /// <summary>
        /// Set once the dates have been moved to UTC, so they are not moved twice.
        /// </summary>
        [Ignore]
        public bool UtcConvertionsDone { get; set; }

        /// <summary>
        /// Keeps the given Modified date on save instead of stamping the current time.
        /// </summary>
        [Ignore]
        public bool DontUpdateModifiedDate { get; set; }
    }
}
