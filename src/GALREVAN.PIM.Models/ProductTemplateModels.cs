/*
 * Request, query and response shapes for a product template with its variants. The request pairs
 * the template entity with variant request models and three flags. The response adds the
 * template's unit and the selected attribute value ids, and lists its variants as
 * ProductProductViewModel.
 */
using GALREVAN.Framework.Common;
using GALREVAN.Metadata.Models.Query;
using GALREVAN.PIM.Entities;
using System;
using System.Collections.Generic;

namespace GALREVAN.PIM.Models
{
    public class ProductTemplateV2QueryModel : PaginationRequest, IMetadataQueryModel
    {
        public string Type { get; set; }
        public bool? IsActive { get; set; }
        public List<Guid> ProductTemplateIds { get; set; }
        public List<MetadataQuery> MetaDataQueries { get; set; }
    }

    public class ProductTemplateRequestModel
    {
        public ProductTemplate ProductTemplate { get; set; }
        /// <summary>
        /// The list starts empty, so a template request with no variants still has a list rather
        /// than null.
        /// </summary>
        public List<ProductProductRequestModel> ProductProducts { get; set; } = new List<ProductProductRequestModel>();
        public bool IsAutoGenarateCode { get; set; }
        public bool IsDeleteProductProduct { get; set; }
        public bool IsDeleteProductAttributeValueProductProductRel { get; set; }
    }

    public class ProductTemplateV2ResponseModel
    {
        public ProductTemplate ProductTemplate { get; set; }
        public UomUom UomUom { get; set; }
        public List<ProductAttributeV2SelectedModel> ProductAttributes { get; set; }
        public List<ProductProductViewModel> ProductProducts { get; set; }
    }
}
