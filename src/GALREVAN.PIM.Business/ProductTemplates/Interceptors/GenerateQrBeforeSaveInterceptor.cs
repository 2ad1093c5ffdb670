/*
 * Before a product template is saved, this interceptor gives templates that are being created a QR
 * code. It checks for the absence of a previous version, which marks a new template. It then asks
 * the QR service to build the QR code and write its metadata onto the incoming entity, passing
 * false so that the service itself does not save the template.
 */
using GALREVAN.Framework.Business;
using GALREVAN.Framework.Business.Interceptors;
using GALREVAN.Framework.Entities;
using GALREVAN.PIM.Business.ProductTemplates;
using GALREVAN.PIM.Business.ProductTemplates.v2;
using GALREVAN.PIM.Business.ProductTemplates.v2.ProductTemplateInterceptors;
using GALREVAN.PIM.Entities;
using GALREVAN.QRService.Business;
using System;
using System.Threading.Tasks;

namespace GALREVAN.PIM.Business.ProductTemplates.Interceptors
{
    public class GenerateQrBeforeSaveInterceptor : IProductTemplateBeforeSavedInterceptor
    {
        /// <summary>
        /// Position of this interceptor relative to others of the same kind; defaults to 10.
        /// </summary>
        public int Order { get; set; } = 10;
        private readonly IProductTemplateV2GenerateQrService _productTemplateV2GenerateQrService;
        public GenerateQrBeforeSaveInterceptor(
            IProductTemplateV2GenerateQrService productTemplateV2GenerateQrService
            )
        {
            _productTemplateV2GenerateQrService = productTemplateV2GenerateQrService;
        }

        public virtual async Task Intercept(Guid applicationId, ProductTemplate oldNodeEntity, ProductTemplate updatedNodeEntity, RequestUser actor)
        {
            // A non-null old entity means an existing template is being updated, so no QR code is
            // generated and the template keeps whatever QR metadata it already has.
            if(oldNodeEntity == null)
            {
                if (updatedNodeEntity == null) 
                {
                    return;
                }

                await _productTemplateV2GenerateQrService.GenerateAndSaveQrInfo(applicationId, updatedNodeEntity, actor, false);
            }
            
            
        }
    }
}
