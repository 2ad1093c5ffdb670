/*
 * Builds and filters the query behind product variant listings.
 * BuildQueryGetProductProductInformation joins each variant to its template and, when there is
 * one, the template's unit. AppendWhere narrows that query by deletion flags, applications,
 * categories, creator and search terms, all still run by the database. DtoModel maps a row to
 * ProductProductViewModel. ApplyClientExpressions and PaginateAsync are generic and load the rows
 * into memory when they filter or sort.
 */
using GALREVAN.Framework.Common;
using GALREVAN.Framework.DB.Extensions;
using GALREVAN.PIM.DB;
using GALREVAN.PIM.Entities;
using GALREVAN.PIM.Models;
using LinqKit;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GALREVAN.PIM.Business
{
    /// <summary>
    /// A variant with its product template and the template's unit
    /// </summary>
    public class ProductProductInformation
    {
        public ProductProduct ProductVariant { get; set; }
        public ProductTemplate ProductTemplate { get; set; }
        public UomUom Uom { get; set; }
    }

    public static class QueryExtentions
    {
        public static IQueryable<ProductProductInformation> BuildQueryGetProductProductInformation(PIMServiceDbContext dataContext)
        {
            // The inner join drops any variant whose ProductTmplId matches no template. The join
            // into uoms with DefaultIfEmpty is a left join, so a template without a unit still
            // yields a row, with Uom null.
            return from variant in dataContext.ProductProducts
                   join template in dataContext.ProductTemplates on variant.ProductTmplId equals template.Id
                   join uom in dataContext.UomUoms on template.UomId equals uom.Id into uoms
                   from uom in uoms.DefaultIfEmpty()
                   select new ProductProductInformation { ProductVariant = variant, ProductTemplate = template, Uom = uom };
        }

        public static IQueryable<ProductProductInformation> AppendWhere(this IQueryable<ProductProductInformation> query, ProductProductQueryModel queryModel)
        {
            query = query.Where(x => !x.ProductVariant.IsDeleted && !x.ProductTemplate.IsDeleted);

            // A null list means no application filter; an empty list matches no row.
            if (queryModel.ApplicationIds != null)
                query = query.Where(x => queryModel.ApplicationIds.Contains(x.ProductVariant.ApplicationId));

            // When a category filter is given, templates with no category are dropped.
            if (queryModel.ProductCategoryIds != null)
                query = query.Where(x => x.ProductTemplate.CategoryId.HasValue && queryModel.ProductCategoryIds.Contains(x.ProductTemplate.CategoryId.Value));

            // UserId is a string; a null or unparsable value adds no filter.
            if (Guid.TryParse(queryModel.UserId, out var userId))
                query = query.Where(x => x.ProductVariant.CreatedByUserId == userId);

            if (queryModel.ListTextSearch != null && queryModel.ListTextSearch.Any())
            {
                // Terms are OR-ed. With ["bolt", "A-1"], a row is kept when its template name or
                // default code contains either term, case-insensitively through ToLower on both
                // sides. Each lambda keeps its own ts, since a C# foreach variable is new on each
                // pass.
                var predicate = PredicateBuilder.New<ProductProductInformation>();
                foreach (var ts in queryModel.ListTextSearch)
                {
                    predicate = predicate.Or(x => x.ProductTemplate.Name.ToLower().Contains(ts.ToLower())
                        || x.ProductVariant.DefaultCode.ToLower().Contains(ts.ToLower()));
                }
                query = query.Where(predicate);
            }

            return query;
        }

        /// <summary>
        /// Keeps the items whose property, named by each key, contains the key's text. The view models are made on the client, so this runs there.
        /// </summary>
        public static IQueryable<T> ApplyClientExpressions<T>(this IQueryable<T> query, Dictionary<string, string> clientInputs)
        {
            if (clientInputs == null || clientInputs.Count == 0)
                return query;

            // AsEnumerable loads every row of the query into memory. Each key adds one more Where,
            // so all keys must match.
            IEnumerable<T> items = query.AsEnumerable();
            foreach (var input in clientInputs)
            {
                // A missing property or a null value gives null, which fails the == true test, so
                // the item is dropped. For example, {"Name": "bolt"} keeps an item whose Name is
                // "Steel Bolt".
                items = items.Where(x => x.GetPropValue(input.Key)?.ToString()?.Contains(input.Value, StringComparison.OrdinalIgnoreCase) == true);
            }
            // AsQueryable wraps the in-memory sequence, so later paging runs on it and not as a
            // database query.
            return items.AsQueryable();
        }

        /// <summary>
        /// Pages the items; a sort asked for orders them where they are, on the client, as the view models are made there
        /// </summary>
        public static Task<Pagination<T>> PaginateAsync<T>(this IQueryable<T> query, PaginationRequest request)
        {
            if (!string.IsNullOrWhiteSpace(request.Sort))
                query = query.ToList().AsQueryable();
            // A missing CurrentPage or PageSize falls back to 1 and 20; with both null, the first
            // 20 items are returned.
            return query.GetPagedOrderAsync(request.CurrentPage ?? 1, request.PageSize ?? 20, request.Sort);
        }
    }

    public static class DtoModel
    {
        /// <summary>
        /// Name and ProductTmplName both take the template's name. UomName is null when no unit was
        /// joined. ListPrice comes from the template, while Cost comes from the variant.
        /// </summary>
        public static ProductProductViewModel MapProductProductViewModel(ProductProductInformation entity)
        {
            return new ProductProductViewModel
            {
                Id = entity.ProductVariant.Id,
                Name = entity.ProductTemplate.Name,
                DefaultCode = entity.ProductVariant.DefaultCode,
                VariantFullName = entity.ProductVariant.VariantFullName,
                ProductTmplId = entity.ProductVariant.ProductTmplId,
                ProductTmplName = entity.ProductTemplate.Name,
                CategoryId = entity.ProductTemplate.CategoryId,
                CategoryName = entity.ProductTemplate.CategoryName,
                UomId = entity.ProductTemplate.UomId,
                UomName = entity.Uom == null ? null : entity.Uom.Name,
                ListPrice = entity.ProductTemplate.ListPrice,
                Cost = entity.ProductVariant.Cost
            };
        }
    }
}
