// Stand-in for the maker's GALREVAN.QRService package (a QR code server), which no registry serves:
// renders a QR entity's Content as a PNG with QRCoder, gives it a data: ImageUrl, and keeps the QR codes
// and the objects related to them in memory.
using System.Collections.Concurrent;
using GALREVAN.QRService.Entities;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using QRCoder;

namespace GALREVAN.QRService.Entities
{
    public class QREntity
    {
        public Guid Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Content { get; set; }
        public string ImageUrl { get; set; }
        public List<RelatedObj> RelatedObjs { get; set; } = new();
    }

    public class RelatedObj
    {
        public string ObjectId { get; set; }
        public string ObjectCode { get; set; }
        public string ObjectName { get; set; }
        public string ObjectType { get; set; }
    }
}

namespace GALREVAN.QRService.Business
{
    public interface IQRCodeService
    {
        Task<QREntity> SaveAsync(Guid applicationId, QREntity entity, Guid actorId, bool isUpdate);
        Task RelateObjectToQrCode(Guid applicationId, List<QREntity> qrEntities, List<RelatedObj> relatedObjs, Guid actorId);
    }

    public class QRCodeService : IQRCodeService
    {
        private readonly ConcurrentDictionary<Guid, QREntity> _codes = new();

        public Task<QREntity> SaveAsync(Guid applicationId, QREntity entity, Guid actorId, bool isUpdate)
        {
            if (isUpdate && !_codes.ContainsKey(entity.Id))
                throw new ArgumentException("QRCodeNotFound");
            if (entity.Id == Guid.Empty)
                entity.Id = Guid.NewGuid();
            var png = PngByteQRCodeHelper.GetQRCode(entity.Content ?? string.Empty, QRCodeGenerator.ECCLevel.Q, 10);
            entity.ImageUrl = "data:image/png;base64," + Convert.ToBase64String(png);
            _codes[entity.Id] = entity;
            return Task.FromResult(entity);
        }

        public Task RelateObjectToQrCode(Guid applicationId, List<QREntity> qrEntities, List<RelatedObj> relatedObjs, Guid actorId)
        {
            foreach (var qrEntity in qrEntities)
            {
                if (!_codes.TryGetValue(qrEntity.Id, out var stored))
                    throw new ArgumentException("QRCodeNotFound");
                stored.RelatedObjs.AddRange(relatedObjs);
            }
            return Task.CompletedTask;
        }
    }

    public static class QRServiceCollectionExtensions
    {
        public static IServiceCollection RegisterQrCodesServiceComponents(this IServiceCollection services, IConfiguration configuration)
        {
            return services.AddSingleton<IQRCodeService, QRCodeService>();
        }
    }
}
