// Stand-in for the maker's GALREVAN.Framework.DB package, which no registry serves:
// paging of an EF Core query, sorted by "+Field" / "-Field" as Helper.FormatSortInput writes it.
using System.Linq.Expressions;
using GALREVAN.Framework.Common;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;

namespace GALREVAN.Framework.DB.Extensions
{
    public static class QueryableExtensions
    {
        public static Task<Pagination<T>> GetPagedAsync<T>(this IQueryable<T> query, int currentPage, int pageSize, string sort)
            => query.GetPagedOrderAsync(currentPage, pageSize, sort);

        public static async Task<Pagination<T>> GetPagedOrderAsync<T>(this IQueryable<T> query, int currentPage, int pageSize, string sort)
        {
            if (!string.IsNullOrWhiteSpace(sort))
            {
                var descending = sort[0] == '-';
                var field = sort.TrimStart('+', '-', ' ');
                var parameter = Expression.Parameter(typeof(T), "x");
                var property = Expression.Property(parameter, field);
                var keySelector = Expression.Lambda(property, parameter);
                var method = descending ? nameof(Queryable.OrderByDescending) : nameof(Queryable.OrderBy);
                query = (IQueryable<T>)query.Provider.CreateQuery(Expression.Call(typeof(Queryable), method,
                    new[] { typeof(T), property.Type }, query.Expression, Expression.Quote(keySelector)));
            }

            // a query already brought to the client is paged there
            var isDatabaseQuery = query.Provider is IAsyncQueryProvider;
            var totalRecords = isDatabaseQuery ? await query.CountAsync() : query.Count();
            var page = query.Skip((currentPage - 1) * pageSize).Take(pageSize);
            var content = isDatabaseQuery ? await page.ToListAsync() : page.ToList();
            return new Pagination<T>
            {
                Content = content,
                CurrentPage = currentPage,
                PageSize = pageSize,
                TotalRecords = totalRecords,
                NumberOfRecords = content.Count,
                TotalPages = (int)Math.Ceiling(totalRecords / (double)pageSize)
            };
        }
    }
}
