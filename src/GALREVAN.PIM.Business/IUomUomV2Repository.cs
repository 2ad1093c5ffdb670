/*
 * Declares batch lookup of units by a list of ids, with or without an application scope.
 */
using GALREVAN.PIM.Entities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GALREVAN.PIM.Business
{
    public interface IUomUomV2Repository
    {
        Task<List<UomUom>> FindAsync(Guid applicationId, List<Guid> uomUomIds);
        Task<List<UomUom>> FindAsync(List<Guid> uomUomIds);
    }
}
