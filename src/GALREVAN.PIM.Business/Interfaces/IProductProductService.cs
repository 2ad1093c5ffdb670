using GALREVAN.Framework.Common;
using GALREVAN.PIM.Business.Models;
using GALREVAN.PIM.Entities;

namespace GALREVAN.PIM.Business.Interfaces
{
    /// <summary>
    /// Contract for ProductProduct records. Every member takes applicationId first, so no operation
    /// here can be called without naming an application. Message_ProductProductNotFound is declared
    /// on the interface so that implementers and callers share one key, read as
    /// IProductProductService.Message_ProductProductNotFound, since constants in an interface are
    /// implicitly static. Changing its string changes the key seen by anything that compares
    /// against it. Only FindByHSCodeAsync declares a nullable ProductProduct, so with nullable
    /// reference types it is the one lookup whose callers are told to handle null. FindAsync,
    /// FindByCodeAsync and FindByAttributeAsync declare non-null results. GetAllAsync is
    /// overloaded, and only the second form takes a ProductProductQueryModel. The same query model
    /// also drives GetFilterAsync paging and SyncCostAndVariantProductAsync.
    /// </summary>
    public interface IProductProductService
    {
        #region class

        /// <summary>
        /// The message productproduct not found
        /// </summary>
        const string Message_ProductProductNotFound = "ProductProductNotFound";

        #endregion


        /// <summary>
        /// Gets all asynchronous.
        /// </summary>
        /// <param name="applicationId">The application identifier.</param>
        /// <returns></returns>
        Task<List<ProductProductViewModel>> GetAllAsync(Guid applicationId);

        /// <summary>
        /// Gets the filter.
        /// </summary>
        /// <param name="applicationId">The application identifier.</param>
        /// <param name="queryModel">The query model.</param>
        /// <returns></returns>
        Task<Pagination<ProductProductViewModel>> GetFilterAsync(Guid applicationId, ProductProductQueryModel queryModel);

        /// <summary>
        /// Finds the asynchronous.
        /// </summary>
        /// <param name="applicationId">The application identifier.</param>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        Task<ProductProduct> FindAsync(Guid applicationId, Guid id);

        /// <summary>
        /// Finds the by code asynchronous.
        /// </summary>
        /// <param name="applicationId">The application identifier.</param>
        /// <param name="code">The code.</param>
        /// <param name="type">The type.</param>
        /// <returns></returns>
        Task<ProductProduct> FindByCodeAsync(Guid applicationId, string code, string type);

        /// <summary>
        /// Finds the by hs code asynchronous.
        /// </summary>
        /// <param name="applicationId">The application identifier.</param>
        /// <param name="hsCode">The hs code.</param>
        /// <param name="type">The type.</param>
        /// <returns></returns>
        Task<ProductProduct?> FindByHSCodeAsync(Guid applicationId, string hsCode, string type);

        /// <summary>
        /// Copies the and change variant.
        /// </summary>
        /// <param name="applicationId">The application identifier.</param>
        /// <param name="productTmplId">The product template identifier.</param>
        /// <param name="productAttributeValueId">The product attribute value identifier.</param>
        /// <returns>ProductProduct</returns>
        Task<ProductProduct> CopyAndChangeVariant(Guid applicationId, Guid productTmplId, Guid productAttributeValueId);

        /// <summary>
        /// Saves the asynchronous.
        /// </summary>
        /// <param name="applicationId">The application identifier.</param>
        /// <param name="actorId">The actor identifier.</param>
        /// <param name="id">The identifier.</param>
        /// <param name="request">The request.</param>
        /// <returns></returns>
        Task<ProductProduct> SaveAsync(Guid applicationId, Guid actorId, Guid id, ProductProductUpdateModel request);

        /// <summary>
        /// Deletes the manyasynchronous.
        /// </summary>
        /// <param name="applicationId">The application identifier.</param>
        /// <param name="deleteIds">The delete ids.</param>
        /// <returns></returns>
        Task<List<ProductProduct>> DeleteManyAsync(Guid applicationId, Guid[] deleteIds);

        /// <summary>
        /// Syncs the cost and variant product asynchronous.
        /// </summary>
        /// <param name="applicationId">The application identifier.</param>
        /// <param name="queryModel">The query model.</param>
        /// <returns></returns>
        Task<bool> SyncCostAndVariantProductAsync(Guid applicationId, ProductProductQueryModel queryModel);

        /// <summary>
        /// Finds the by attribute asynchronous.
        /// </summary>
        /// <param name="applicationId">The application identifier.</param>
        /// <param name="productAttributeValue">The product attribute value.</param>
        /// <param name="productTmpId">The product temporary identifier.</param>
        /// <returns></returns>
        Task<ProductProduct> FindByAttributeAsync(Guid applicationId, Guid productAttributeValue, Guid productTmpId);

        /// <summary>
        /// Gets all asynchronous.
        /// </summary>
        /// <param name="applicationId">The application identifier.</param>
        /// <param name="queryModel">The query model.</param>
        /// <returns></returns>
        Task<List<ProductProductViewModel>>? GetAllAsync(Guid applicationId, ProductProductQueryModel queryModel);
        /// <summary>
        /// Gets the list product price history.
        /// </summary>
        /// <param name="applicationId">The application identifier.</param>
        /// <param name="productId">The product identifier.</param>
        /// <returns></returns>
        Task<IEnumerable<ProductPriceHistory>> GetListProductPriceHistory(Guid applicationId, Guid productId);
    }
}
