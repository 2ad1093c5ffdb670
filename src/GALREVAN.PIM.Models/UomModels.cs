/*
 * Request and response shapes for unit-of-measure categories and their units, plus a filter for
 * exporting. A category request nests its units, and the fields mirror the UomCategory and UomUom
 * entities. The responses add category names, type keys and metadata lists.
 */
using GALREVAN.Framework.Entities.Metadata;
using GALREVAN.PIM.Business.Models;
using System;
using System.Collections.Generic;

namespace GALREVAN.PIM.Models
{
    public class UomCategoryRequestModel
    {
        public string Name { get; set; }
        public string Code { get; set; }
        public string MeasureType { get; set; }
        /// <summary>
        /// Metadata is a plain string given next to the MetadataContentObjs list; the two are
        /// separate fields.
        /// </summary>
        public string Metadata { get; set; }
        public List<MetadataValue> MetadataContentObjs { get; set; }
        /// <summary>
        /// The list has no initializer, so it is null unless the caller sets it.
        /// </summary>
        public List<UomUomRequestModel> UomUoms { get; set; }
    }

    public class UomUomRequestModel
    {
        /// <summary>
        /// Id is a non-nullable Guid, so a unit sent without one arrives as Guid.Empty, as the
        /// example's new units do.
        /// </summary>
        public Guid Id { get; set; }
        /// <summary>
        /// CategoryId can be left null when the unit is nested inside its category request.
        /// </summary>
        public Guid? CategoryId { get; set; }
        public string Type { get; set; }
        public string Name { get; set; }
        public string UomType { get; set; }
        public decimal? Factor { get; set; }
        public decimal? Rounding { get; set; }
        public bool Active { get; set; }
    }

    public class UomCategoryResponseModel : BaseViewModel
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
        public string MeasureType { get; set; }
        public string MetadataContent { get; set; }
        public List<MetadataValue> MetadataContentObjs { get; set; }
        public string MetaContentType { get; set; }
        public List<UomUomResponseModel> UomUoms { get; set; }
    }

    public class UomUomResponseModel
    {
        public Guid Id { get; set; }
        public Guid? CategoryId { get; set; }
        public string CategoryName { get; set; }
        public string Type { get; set; }
        public string Name { get; set; }
        public string UomType { get; set; }
        /// <summary>
        /// UomTypeKey is a separate field from UomType; nothing in this file relates the two.
        /// </summary>
        public string UomTypeKey { get; set; }
        public string MeasureType { get; set; }
        public decimal? Factor { get; set; }
        public decimal? Rounding { get; set; }
        public bool Active { get; set; }
        public int? Order { get; set; }
        public bool? IsAutoGenerateLine { get; set; }
        public List<MetadataValue> MetadataContentObjs { get; set; }
    }

    public class UomExportFileRequestModel
    {
        public Guid? CategoryId { get; set; }
        /// <summary>
        /// ListTextSearch holds several search strings rather than one.
        /// </summary>
        public List<string> ListTextSearch { get; set; }
    }
}
