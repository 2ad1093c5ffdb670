// Stand-in for the maker's GALREVAN.Framework.Entities package, which no registry serves:
// the tracked, metadata-carrying base of the entities, and the metadata value.
using GALREVAN.Framework.Entities.Metadata;
using GALREVAN.Framework.Entities.Metadata.Enums;

namespace GALREVAN.Framework.Entities
{
    public abstract class BaseEntity
    {
        public Guid ApplicationId { get; set; }
        public Guid? CreatedByUserId { get; set; }
        public DateTime? CreatedOnDate { get; set; }
        public Guid? LastModifiedByUserId { get; set; }
        public DateTime? LastModifiedOnDate { get; set; }
        public string MetadataContent { get; set; }
        public List<MetadataValue> MetadataContentObjs { get; set; }
        public string MetaContentType { get; set; }

        public void CreateTracking(Guid actorId)
        {
            CreatedByUserId = actorId;
            CreatedOnDate = DateTime.Now;
        }

        public void UpdateTracking(Guid actorId)
        {
            LastModifiedByUserId = actorId;
            LastModifiedOnDate = DateTime.Now;
        }
    }
}

namespace GALREVAN.Framework.Entities.Metadata
{
    public class MetadataValue
    {
        public Guid Id { get; set; }
        public string FieldName { get; set; }
        public string FieldValues { get; set; }
        public MetafieldTypeEnum FieldType { get; set; }
    }
}

namespace GALREVAN.Framework.Entities.Metadata.Enums
{
    public enum MetafieldTypeEnum
    {
        Text,
        LocalDateTime
    }
}
