/*
 * Thin service over the link-row repository that passes delete and save requests straight through,
 * adding no validation or mapping of its own.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GALREVAN.Framework.Entities;
using GALREVAN.PIM.Entities;
using GALREVAN.PIM.Models;

namespace GALREVAN.PIM.Business
{
    public class ProductAttributeValueProductProductRelService : IProductAttributeValueProductProductRelService
    {
        private readonly IProductAttributeValueProductProductRelRepository _repository;
        public ProductAttributeValueProductProductRelService(IProductAttributeValueProductProductRelRepository repository)
        {
            _repository = repository;
        }
        /// <summary>
        /// Returns only the ids the repository actually found and deleted.
        /// </summary>
        public async Task<List<Guid>> DeleteManyAsync(List<Guid> ids)
        {
            return await _repository.DeleteManyAsync(ids);
        }

        /// <summary>
        /// Each model gets a fresh Id in the repository, so this always inserts.
        /// </summary>
        public async Task<List<ProductAttributeValueProductProductRel>> SaveManyAsync(List<ProductAttributeValueProductProductRel> models)
        {
            return await _repository.SaveManyAsync(models);
        }
    }
}
