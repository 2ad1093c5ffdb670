/*
 * Reads units of measure from the database through Entity Framework without change tracking.
 * ListAllAsync uses a query that is limited to one application and can also be filtered by active
 * status and by name search terms. The FindAsync overloads fetch units by id, one within an
 * application and one across all applications.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using GALREVAN.PIM.DB;
using LinqKit;
using GALREVAN.PIM.Entities;
using GALREVAN.PIM.Business.Models;

namespace GALREVAN.PIM.Business
{
    public class UomUomV2Repository : IUomUomV2Repository
    {
        private readonly PIMServiceDbContext _dataContext;

        public UomUomV2Repository(PIMServiceDbContext dataContext)
        {
            _dataContext = dataContext;
        }

        public async Task<IEnumerable<UomUom>> ListAllAsync(Guid applicationId, UomUomQueryModel queryModel)
        {
            return await BuildUomUomQuery(applicationId, queryModel).ToListAsync();
        }

        private IQueryable<UomUom> BuildUomUomQuery(Guid applicationId, UomUomQueryModel queryModel)
        {
            // AsNoTracking means the returned entities are not tracked by the context, so changes
            // made to them are not saved through it.
            var query = _dataContext.UomUoms.AsNoTracking().Where(u => u.ApplicationId == applicationId);

            // A null Active value applies no filter, so both active and inactive units are
            // returned.
            if (queryModel.Active != null)
            {
                query = query.Where(u => u.Active == queryModel.Active);
            }

            //filter ListTextSearch Name
            if (queryModel.ListTextSearch != null && queryModel.ListTextSearch.Any())
            {
                var listTextPredicate = PredicateBuilder.New<UomUom>();

                foreach (var ts in queryModel.ListTextSearch)
                {
                    // The terms are combined with OR and compared in lower case. For example, the
                    // terms ["kg", "box"] match both "Kilogram" and "Box 10".
                    listTextPredicate = listTextPredicate.Or(u => u.Name.ToLower().Contains(ts.ToLower()));
                }

                query = query.Where(listTextPredicate);
            }

            return query;
        }

        /// <summary>
        /// get entity
        /// </summary>
        /// <param name="applicationId"></param>
        /// <param name="uomUomIds"></param>
        /// <returns></returns>
        public async Task<List<UomUom>> FindAsync(Guid applicationId, List<Guid> uomUomIds)
        {
            // Ids that are missing or belong to another application are simply left out of the
            // result, and an empty id list gives an empty result.
            return await _dataContext.UomUoms.AsNoTracking().Where(u => u.ApplicationId == applicationId && uomUomIds.Contains(u.Id)).ToListAsync();
        }

        /// <summary>
        /// get entity not filter app
        /// </summary>
        /// <param name="uomUomIds"></param>
        /// <returns></returns>
        public async Task<List<UomUom>> FindAsync(List<Guid> uomUomIds)
        {
            // This overload has no application filter, so it can return units from any
            // application.
            return await _dataContext.UomUoms.AsNoTracking().Where(u => uomUomIds.Contains(u.Id)).ToListAsync();
        }
    }
}
