/*
 * Exposes the value repository's delete, find-by-id, paged query and save operations, passing each
 * call and its arguments straight through with no added checks. Results and exceptions are the
 * repository's own. The repository's list-all and code-based find are not surfaced here.
 */
#region Usings

using GALREVAN.Framework.Common;
using GALREVAN.PIM.Models;
using GALREVAN.PIM.Entities;

#endregion
namespace GALREVAN.PIM.Business
{
    public class ProductAttributeValueServiceV2 : IProductAttributeValueV2Service
    {
        private readonly IProductAttributeValueV2Repository _productAttributeValueRepository;

        public ProductAttributeValueServiceV2(IProductAttributeValueV2Repository productAttributeValueRepository)
        {
            _productAttributeValueRepository = productAttributeValueRepository;
        }

        public async Task<List<ProductAttributeValue>> DeleteAsync(Guid[] deleteIds)
        {
            return await _productAttributeValueRepository.DeleteAsync(deleteIds);
        }

        public async Task<ProductAttributeValue> FindAsync(Guid applicationId, Guid id)
        {
            return await _productAttributeValueRepository.FindAsync(applicationId, id);
        }

        public async Task<Pagination<ProductAttributeValue>> GetAllAsync(Guid applicationId, ProductAttributeValueQueryModel queryModel)
        {
            return await _productAttributeValueRepository.GetAllAsync(applicationId, queryModel);
        }

        /// <summary>
        /// With ProductAttributeValueRepositoryV2, the save inserts or updates depending on whether
        /// a row with this application and id already exists.
        /// </summary>
        public async Task<ProductAttributeValue> SaveAsync(Guid applicationId, ProductAttributeValue model, Guid actorId)
        {
            return await _productAttributeValueRepository.SaveAsync(applicationId, model, actorId);
        }
    }
}
