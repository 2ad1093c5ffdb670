/*
 * Creates QR codes for product templates and stores their details on each template. Three entry
 * points exist: one for every template of an application, one for a single template found by id,
 * and one for an already-loaded entity. All of them end in GenerateAndSaveQrInfo. That method
 * builds a QR entity from the template's code, name and description, saves it through the QR
 * service, and copies the image URL, code and id into the template's metadata list. It can then
 * save the template, and it links the QR code back to the template as a related object. When no
 * application id is given, the caller's own application id is used.
 */
using GALREVAN.Framework.Business;
using GALREVAN.Framework.Common;
using GALREVAN.Framework.Common.Extensions;
using GALREVAN.Framework.Entities;
using GALREVAN.Framework.Entities.Metadata;
using GALREVAN.PIM.Entities;
using GALREVAN.PIM.Models;
using GALREVAN.QRService.Business;
using GALREVAN.QRService.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GALREVAN.PIM.Business.ProductTemplates.v2
{
    public class ProductTemplateV2GenerateQrService : IProductTemplateV2GenerateQrService
    {
        private IQRCodeService _qrCodeService;
        public const string Message_QRBaseUrlNotFound = "QRBaseUrlNotFound";

        private readonly IProductTemplateV2Repository _productTemplateV2Repository;
        public const string ProductTemplateType = "product";
        public ProductTemplateV2GenerateQrService(
            IQRCodeService qrCodeService,
            IProductTemplateV2Repository productTemplateV2Repository
            )
        {
            _qrCodeService = qrCodeService;
            _productTemplateV2Repository = productTemplateV2Repository;
        }

        public virtual async Task GenerateAndSaveAllQrInfoAsync(Guid? applicationId, RequestUser actor)
        {
            Guid appId = applicationId ?? GetAppIdDefault(actor);
            var appIds = await GetAppIds(appId);
            var query = new ProductTemplateV2QueryModel();
            query.CurrentPage = 1;
            // Only one page of up to 9999 templates is requested, and no further pages are
            // fetched.
            query.PageSize = 9999;
            var listProductTemplate = await _productTemplateV2Repository.GetAllAsync(appIds, ProductTemplateType, query);
            if (listProductTemplate == null || !listProductTemplate.Content.Any())
            {
                return;
            }
            
            foreach (var updatedNodeEntity in listProductTemplate.Content)
            {
                var oldQrImage = updatedNodeEntity.MetadataContentObjs
                          ?.Find(x => x.FieldName == "QrImageUrl");
                if (updatedNodeEntity != null )
                {
                    // Templates that already have a non-empty QrImageUrl value are skipped, so
                    // running this again only fills in the templates that are still missing a QR
                    // code.
                    if(oldQrImage == null || string.IsNullOrEmpty(oldQrImage.FieldValues))
                    {
                        await GenerateAndSaveQrInfo(appId, updatedNodeEntity, actor);
                    }
                }

            }
        }

        public virtual Guid GetAppIdDefault(RequestUser actor)
        {
            return actor.ApplicationId;
        }
        
        public virtual async Task<ProductTemplate> GenerateAndSaveByIdQrInfoAsync(Guid? applicationId, RequestUser actor, Guid entityId)
        {
            Guid appId = applicationId ?? GetAppIdDefault(actor);
            var updatedNodeEntity = await _productTemplateV2Repository.FindAsync(entityId);
            if(updatedNodeEntity == null) return null;
            return await GenerateAndSaveQrInfo(appId, updatedNodeEntity, actor);
        }

        /// <summary>
        /// Returns a one-item list holding just the given id; because the method is virtual, a
        /// subclass can widen the set of applications searched.
        /// </summary>
        public virtual async Task<List<Guid>> GetAppIds(Guid appId)
        {
            return new List<Guid>()
            {
                appId
            };
        }

        /// <summary>
        /// Generate qr
        /// </summary>
        public virtual async Task<ProductTemplate> GenerateAndSaveQrInfo(Guid applicationId, ProductTemplate updatedNodeEntity, RequestUser actor, bool isSave = true)
        {
            // If the QR service returns null, the template is left unchanged and the method
            // returns null.
            var qrEntityModel = await BuildQrEntity(updatedNodeEntity);

            var qrEntity = await _qrCodeService.SaveAsync(applicationId, qrEntityModel, actor.UserId, false);
                
            if (qrEntity != null)
            {
                // SaveMetadataValue indexes into and adds to this list, so the list must exist
                // before the three calls below.
                updatedNodeEntity.MetadataContentObjs ??= new List<MetadataValue>();
                // Each call copies one property of the saved QR entity into a metadata field of
                // the same purpose, either updating that field or adding it.
                SaveMetadataValue(updatedNodeEntity, "QrImageUrl", "ImageUrl", qrEntity);
                SaveMetadataValue(updatedNodeEntity, "QrCode", "Code", qrEntity);
                SaveMetadataValue(updatedNodeEntity, "QrId", "Id", qrEntity);
                // The before-save interceptor passes false here because the template is about to
                // be saved anyway.
                if (isSave)
                {
                    await _productTemplateV2Repository.SaveAsync(ProductTemplateType, updatedNodeEntity, actor.UserId);
                }
                var relatedObj = new RelatedObj()
                {
                    ObjectId = updatedNodeEntity.Id.ToString(),
                    ObjectCode = updatedNodeEntity.DefaultCode,
                    ObjectName = updatedNodeEntity.Name,
                    ObjectType = "ProductTemplate"
                };
                // The link between the QR code and the template is created whether or not the
                // template was saved above.
                await _qrCodeService.RelateObjectToQrCode(applicationId, new List<QREntity>() { qrEntity }, new List<RelatedObj>() { relatedObj }, actor.UserId);

                return updatedNodeEntity;
            }

            return null;
        }

        public virtual void SaveMetadataValue(ProductTemplate updatedNodeEntity, string fieldName, string fieldValueProp, QREntity qrEntity)
        {
            // The caller must ensure MetadataContentObjs is not null. For example, if the list
            // holds QrCode at index 2 and has no QrId, then fieldName "QrCode" overwrites the
            // value at index 2, while "QrId" appends a new entry with a fresh Guid.
            var oldItemIndex = updatedNodeEntity.MetadataContentObjs
                                          ?.FindIndex(x => x.FieldName == fieldName);
            // The value is read from the QR entity by property name, such as "ImageUrl", and
            // stored as a string.
            var newValues = qrEntity.GetPropValue(fieldValueProp).ToString();
            if (oldItemIndex != -1)
            {
                updatedNodeEntity.MetadataContentObjs[oldItemIndex.GetValueOrDefault(0)].FieldValues = newValues;
            }
            else
            {
                var mtDataObj = new MetadataValue()
                {
                    Id = Guid.NewGuid(),
                    FieldName = fieldName,
                    FieldValues = newValues
                };
                updatedNodeEntity.MetadataContentObjs.Add(mtDataObj);
            }
        }

        /// <summary>
        /// Each call creates a new Guid, so regenerating gives the template a new QR id.
        /// DefaultCode is used both as the code and as the encoded content.
        /// </summary>
        public virtual async Task<QREntity> BuildQrEntity(ProductTemplate updatedNodeEntity)
        {
            var qrEntity = new QREntity()
            {
                Id = Guid.NewGuid(),
                Code = updatedNodeEntity.DefaultCode,
                Name = updatedNodeEntity.Name,
                Description = updatedNodeEntity.Description,
                Content = updatedNodeEntity.DefaultCode,
            };

            return qrEntity;
        }
    }
}
