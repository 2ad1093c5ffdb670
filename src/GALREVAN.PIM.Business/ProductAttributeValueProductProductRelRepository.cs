/*
 * Entity Framework repository for the link rows between product attribute values and products,
 * with bulk insert, bulk delete by id and a filtered listing. Each write method stages its changes
 * and then calls SaveChangesAsync once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GALREVAN.Framework.Entities;
using GALREVAN.PIM.DB;
using GALREVAN.PIM.Entities;
using GALREVAN.PIM.Models;
using Microsoft.EntityFrameworkCore;

namespace GALREVAN.PIM.Business
{
    public class ProductAttributeValueProductProductRelRepository : IProductAttributeValueProductProductRelRepository
    {
        private readonly PIMServiceDbContext _dataContext;
        public ProductAttributeValueProductProductRelRepository(PIMServiceDbContext dataContext)
        {
            _dataContext = dataContext;
        }
        /// <summary>
        /// Ids with no matching row are skipped, so the returned list holds only the ids actually
        /// deleted.
        /// </summary>
        public async Task<List<Guid>> DeleteManyAsync(List<Guid> ids)
        {
            List<ProductAttributeValueProductProductRel> deletedRecords = await _dataContext.ProductAttributeValueProductProductRel.Where(x => ids.Contains(x.Id)).ToListAsync();
            _dataContext.ProductAttributeValueProductProductRel.RemoveRange(deletedRecords);
            await _dataContext.SaveChangesAsync();
            return deletedRecords.Select(x => x.Id).ToList();
        }

        public async Task<List<ProductAttributeValueProductProductRel>> GetAll(ProductAttributeValueProductProductRelQueryModel queryModel)
        {
            // The always-true Id filter only starts an IQueryable so that the optional filters
            // below can be chained onto it.
            var query = _dataContext.ProductAttributeValueProductProductRel.Where(x => x.Id != Guid.Empty);
            // A null or empty id list applies no filter; when both lists are given, a row must
            // match both.
            if (queryModel.ProductProductIds != null && queryModel.ProductProductIds.Any())
            {
                query = query.Where(x => x.ProductProductId.HasValue && queryModel.ProductProductIds.Contains(x.ProductProductId.Value));
            }
            if (queryModel.ProductTemplateIds != null && queryModel.ProductTemplateIds.Any())
            {
                query = query.Where(x => queryModel.ProductTemplateIds.Contains(x.ProductTmpId));
            }
            // The query runs synchronously through ToList even though the method is async.
            return query.ToList();
        }

        public async Task<List<ProductAttributeValueProductProductRel>> SaveManyAsync(List<ProductAttributeValueProductProductRel> models)
        {
            // Every Id is replaced with a new Guid, so each model is always inserted as a new row,
            // whatever Id it came with.
            models.ForEach(x => x.Id = Guid.NewGuid());
            _dataContext.ProductAttributeValueProductProductRel.AddRange(models);
            await _dataContext.SaveChangesAsync();
            return models;
        }
    }
}
