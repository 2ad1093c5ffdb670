/*
 * Second repository for attribute-value-to-product link rows: it returns whole deleted entities,
 * adds a filter by attribute value ids, and keeps Ids that callers already set. The applicationId
 * and actorId parameters take no part in the queries or in the saved data.
 */
using GALREVAN.Framework.Common;
using GALREVAN.Framework.Entities;
using GALREVAN.PIM.DB;
using GALREVAN.PIM.Entities;
using GALREVAN.PIM.Models;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GALREVAN.PIM.Business
{
    public class ProductAttributeValueProductProductRelV2Repository : IProductAttributeValueProductProductRelV2Repository
    {
        private readonly PIMServiceDbContext _dataContext;
        public ProductAttributeValueProductProductRelV2Repository(PIMServiceDbContext dataContext)
        {
            _dataContext = dataContext;
        }
        /// <summary>
        /// Rows are loaded first so the caller gets back the full entities that were removed; ids
        /// that match nothing are ignored.
        /// </summary>
        public async Task<List<ProductAttributeValueProductProductRel>> DeleteAsync(Guid[] deleteIds)
        {
            List<ProductAttributeValueProductProductRel> deletedRecords = await _dataContext.ProductAttributeValueProductProductRel.Where(x => deleteIds.Contains(x.Id)).ToListAsync();
            _dataContext.ProductAttributeValueProductProductRel.RemoveRange(deletedRecords);
            await _dataContext.SaveChangesAsync();
            return deletedRecords;
        }

        public async Task<List<ProductAttributeValueProductProductRel>> GetAllAsync(Guid applicationId, ProductAttributeValueProductProductRelQueryModel queryModel)
        {
            var query = _dataContext.ProductAttributeValueProductProductRel.Where(x => x.Id != Guid.Empty);
            if (queryModel.ProductProductIds != null && queryModel.ProductProductIds.Any())
            {
                query = query.Where(x => x.ProductProductId.HasValue && queryModel.ProductProductIds.Contains(x.ProductProductId.Value));
            }
            // Filters apply only to non-empty lists, and all that are given must match together.
            if (queryModel.ProductTemplateIds != null && queryModel.ProductTemplateIds.Any())
            {
                query = query.Where(x => queryModel.ProductTemplateIds.Contains(x.ProductTmpId));
            }
            if (queryModel.ProductAttributeValueIds != null && queryModel.ProductAttributeValueIds.Any())
            {
                // Rows are kept when their attribute value id is in the list.
                query = query.Where(x => queryModel.ProductAttributeValueIds.Contains(x.ProductAttributeValueId.Value));
            }
            return query.ToList();
        }

        public async Task<List<ProductAttributeValueProductProductRel>> SaveAsync(Guid applicationId, List<ProductAttributeValueProductProductRel> models, Guid actorId)
        {
            // Unlike the first repository, a caller-supplied Id is kept and only an empty Id gets
            // a new Guid, so callers can set Ids ahead of time.
            models.ForEach(x =>
            {
                if (x.Id == Guid.Empty)
                {
                    x.Id = Guid.NewGuid();
                }
            });
            // AddRange inserts every model; nothing here updates an existing row.
            _dataContext.ProductAttributeValueProductProductRel.AddRange(models);
            await _dataContext.SaveChangesAsync();
            return models;
        }
    }
}
