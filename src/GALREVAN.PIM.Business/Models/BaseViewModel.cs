/*
 * Holds the audit fields and owning application id shared by view models that derive from it.
 */
using System;

namespace GALREVAN.PIM.Business.Models
{
    public class BaseViewModel
    {
        public Guid? CreatedByUserId { get; set; }
        public Guid? LastModifiedByUserId { get; set; }
        public DateTime? LastModifiedOnDate { get; set; }
        public DateTime? CreatedOnDate { get; set; }
        /// <summary>
        /// This field is not nullable, unlike the audit fields, so an unset value reads as
        /// Guid.Empty.
        /// </summary>
        public Guid ApplicationId { get; set; }
    }
}
