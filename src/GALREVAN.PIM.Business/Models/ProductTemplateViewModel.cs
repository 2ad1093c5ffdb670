/*
 * List row of a template, with display names, price, creation date, image path and a count of its
 * products.
 */
using GALREVAN.PIM.Entities;
using System;

namespace GALREVAN.PIM.Business.Models
{
    public class ProductTemplateViewModel
    {
        public string DefaultCode { get; set; }
        public Guid Id { get; set; }
        public string Name { get; set; }
        public double? Cost { get; set; }
        public Guid? UomId { get; set; }
        public string UomName { get; set; }
        public string CategoryName { get; set; }
        public string TypeName { get; set; }
        public decimal? ListPrice { get; set; }
        public DateTime? CreatedOnDate { get; set; }
        public string ImgPath { get; set; }
        /// <summary>
        /// HaveProduct and ProductCount are set independently. This class does not derive one from
        /// the other.
        /// </summary>
        public bool HaveProduct { get; set; }
        public int ProductCount { get; set; }
    }
}
