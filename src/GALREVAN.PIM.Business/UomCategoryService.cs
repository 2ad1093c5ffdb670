/*
 * Maps unit-of-measure categories and their units between the two repositories and response
 * models. Reads return categories, optionally with their units when the `getDetails` flag is set.
 * Writes validate unit names before touching storage, save the category, then create its units
 * under the saved category's Id. Updates replace a category's units: all current units are deleted
 * and the request's units are recreated. Deletes can remove each deleted category's units as well.
 * Every result goes through `CreateUomCategoryResponseModel`, and unit lists go through
 * `MappingUomUomToUomUomResponseModel`.
 */
using GALREVAN.Framework.Common;
using GALREVAN.Framework.Entities.Metadata;
using GALREVAN.PIM.Business.Models;
using GALREVAN.PIM.DB.Repositories;
using GALREVAN.PIM.Entities;
using GALREVAN.PIM.Models;

namespace GALREVAN.PIM.Business
{
    public class UomCategoryService : IUomCategoryService
    {
        private readonly IUomCategoryRepository _uomCategoryRepository;
        private readonly IUomUomRepository _uomUomRepository;

        public UomCategoryService(
            IUomCategoryRepository uomCategoryRepository,
            IUomUomRepository uomUomRepository
        )
        {
            _uomCategoryRepository = uomCategoryRepository;
            _uomUomRepository = uomUomRepository;
        }

        /// <summary>
        /// Defaults `getDetails` to false, so each returned category carries an empty unit list.
        /// </summary>
        public async Task<Pagination<UomCategoryResponseModel>> GetAllAsync(
            Guid applicationId,
            UomCategoryQueryModel uomCategoryQueryModel
        )
        {
            return await GetAllAsync(
                applicationId,
                uomCategoryQueryModel,
                false
            );
        }

        /// <summary>
        /// Loads one page of categories, then builds a response page with the same paging figures
        /// and one response model per category, in repository order.
        /// </summary>
        public async Task<Pagination<UomCategoryResponseModel>> GetAllAsync(
            Guid applicationId,
            UomCategoryQueryModel uomCategoryQueryModel,
            bool getDetails
        )
        {
            var uomCategories = await _uomCategoryRepository.GetAllAsync(applicationId, uomCategoryQueryModel);

            // Paging fields are copied from the repository page, so totals count categories only
            // and never include units.
            var res = new Pagination<UomCategoryResponseModel>
            {
                CurrentPage = uomCategories.CurrentPage,
                TotalPages = uomCategories.TotalPages,
                PageSize = uomCategories.PageSize,
                NumberOfRecords = uomCategories.NumberOfRecords,
                TotalRecords = uomCategories.TotalRecords
            };
            var uomCategoriesResponse = new List<UomCategoryResponseModel>();

            foreach (var uomCategory in uomCategories.Content)
            {
                // Without details this empty list, not null, becomes the category's `UomUoms`.
                List<UomUomResponseModel> uomUomsResponse = new List<UomUomResponseModel>();
                if (getDetails)
                {
                    // Units are read as a single page of up to 999, so a category with more units
                    // returns only the first 999. Each category costs one extra repository call: a
                    // page of 20 categories with details makes 21 calls in all.
                    var uomUomQueryModel = new UomUomQueryModel
                    {
                        CurrentPage = 1,
                        PageSize = 999,
                        CategoryId = uomCategory.Id
                    };

                    var uomUoms = await _uomUomRepository.GetAllAsync(applicationId, uomUomQueryModel);
                    uomUomsResponse = uomUoms.Content.ToList();
                }

                var uomCategoryResponse = CreateUomCategoryResponseModel(uomCategory, uomUomsResponse);
                uomCategoriesResponse.Add(uomCategoryResponse);
            }

            res.Content = uomCategoriesResponse;
            return res;
        }

        /// <summary>
        /// Defaults `getDetails` to false.
        /// </summary>
        public async Task<UomCategoryResponseModel> FindAsync(
            Guid applicationId,
            Guid uomCategoryId
        )
        {
            return await FindAsync(
                applicationId,
                uomCategoryId,
                false
            );
        }

        /// <summary>
        /// Looks up one category by Id and optionally attaches its units, using the same
        /// single-page unit query as the list method.
        /// </summary>
        public async Task<UomCategoryResponseModel> FindAsync(
            Guid applicationId,
            Guid uomCategoryId,
            bool getDetails
        )
        {
            var uomCategory = await _uomCategoryRepository.FindAsync(applicationId, uomCategoryId);

            // A missing category raises `ArgumentException` rather than returning null, so callers
            // must handle the exception for unknown Ids.
            if (uomCategory is null)
            {
                throw new ArgumentException($"UomCategory Not Found");
            }
            List<UomUomResponseModel> uomUomsResponse = new List<UomUomResponseModel>();
            if (getDetails)
            {
                var uomUomQueryModel = new UomUomQueryModel
                {
                    CurrentPage = 1,
                    PageSize = 999,
                    CategoryId = uomCategoryId
                };

                var uomUoms = await _uomUomRepository.GetAllAsync(applicationId, uomUomQueryModel);
                uomUomsResponse = uomUoms.Content.ToList();
            }
            return CreateUomCategoryResponseModel(uomCategory, uomUomsResponse);
        }

        /// <summary>
        /// Defaults `getDetails` to false.
        /// </summary>
        public async Task<UomCategoryResponseModel> FindByCodeAsync(
            Guid applicationId,
            string code
        )
        {
            return await FindByCodeAsync(
                applicationId,
                code,
                false
            );
        }

        /// <summary>
        /// Same flow as the Id lookup, except that the unit query must use the found category's
        /// `Id`, since only the code is known here.
        /// </summary>
        public async Task<UomCategoryResponseModel> FindByCodeAsync(
            Guid applicationId,
            string code,
            bool getDetails
        )
        {
            var uomCategory = await _uomCategoryRepository.FindByCodeAsync(applicationId, code);

            if (uomCategory is null)
            {
                throw new ArgumentException($"UomCategory Not Found");
            }
            List<UomUomResponseModel> uomUomsResponse = new List<UomUomResponseModel>();
            if (getDetails)
            {
                var uomUomQueryModel = new UomUomQueryModel
                {
                    CurrentPage = 1,
                    PageSize = 999,
                    CategoryId = uomCategory.Id
                };

                var uomUoms = await _uomUomRepository.GetAllAsync(applicationId, uomUomQueryModel);
                uomUomsResponse = uomUoms.Content.ToList();
            }
            return CreateUomCategoryResponseModel(uomCategory, uomUomsResponse);
        }

        /// <summary>
        /// Passes straight through to the repository. `SaveAsync` does not call it, so callers that
        /// need unique codes check before saving.
        /// </summary>
        public async Task<bool> CheckCodeExistAsync(Guid applicationId, string code)
        {
            return await _uomCategoryRepository.CheckCodeExist(applicationId, code);
        }

        /// <summary>
        /// Creates a new category and its units. Both name checks run before any write, so a
        /// rejected request stores nothing.
        /// </summary>
        public async Task<UomCategoryResponseModel> SaveAsync(
            Guid applicationId,
            UomCategoryRequestModel model,
            Guid actorId
        )
        {
            // Name validation runs only when units are supplied. A null or empty list skips it and
            // creates a category with no units.
            if (model.UomUoms != null && model.UomUoms.Count > 0)
            {
                // Groups the request's units by exact `Name` with default string equality, so case
                // differs counts as different. Names ["kg","g","kg"] yield ["kg"], and the
                // exception lists every duplicated name once.
                List<string?> duplicateNames = model.UomUoms
                    .GroupBy(x => x.Name)
                    .Where(g => g.Count() > 1)
                    .Select(y => y.Key)
                    .ToList();

                if (duplicateNames.Count > 0)
                {
                    throw new ArgumentException($@"Tên đơn vị tính bị trùng: {string.Join(", ", duplicateNames)}");
                }

                List<string> namesExistList = new List<string>();

                // Each unit is checked against stored units through the repository, with its name,
                // `Type` and `Id`. All clashes are collected so the single exception names every
                // one, not just the first.
                foreach (var uomUom in model.UomUoms)
                {
                    var nameExist = await _uomUomRepository.CheckNameExistAsync(applicationId, uomUom.Name, uomUom.Type, uomUom.Id);

                    if (nameExist)
                    {
                        namesExistList.Add(uomUom.Name);
                    }
                }

                if (namesExistList.Count > 0)
                {
                    throw new ArgumentException($@"Tên đơn vị tính đã tồn tại: {string.Join(", ", namesExistList)}");
                }
            }

            // Only `Name`, `Code` and `MeasureType` come from the model here. Metadata is copied
            // separately below, and audit and Id fields are left for the repository to fill.
            var uomCategory = new UomCategory
            {
                Name = model.Name,
                Code = model.Code,
                MeasureType = model.MeasureType,
            };
            uomCategory.MetadataContent = model.Metadata;
            uomCategory.MetadataContentObjs = model.MetadataContentObjs;

            // The saved entity is kept because its `Id` is needed to link the units and to build
            // the response.
            var newUomCategory = await _uomCategoryRepository.SaveAsync(applicationId, uomCategory, actorId);

            List<UomUomResponseModel> uomUomsResponse = new List<UomUomResponseModel>();
            if (model.UomUoms != null && model.UomUoms.Count > 0)
            {
                List<UomUom> uomUoms = new List<UomUom>();

                foreach (var uomUom in model.UomUoms)
                {
                    // New units copy no `Id` from the request. `CreateManyAsync` receives the new
                    // category's Id separately.
                    uomUoms.Add(new UomUom
                    {
                        Name = uomUom.Name,
                        UomType = uomUom.UomType,
                        Factor = uomUom.Factor,
                        Rounding = uomUom.Rounding,
                        Active = uomUom.Active,
                        CategoryId = uomUom.CategoryId
                    });
                }

                var uomUomsResult = await _uomUomRepository.CreateManyAsync(applicationId, newUomCategory.Id, uomUoms, actorId);

                // The response lists the units as returned by `CreateManyAsync`, not the request's
                // units.
                uomUomsResponse = MappingUomUomToUomUomResponseModel(uomUomsResult);
            }

            return CreateUomCategoryResponseModel(newUomCategory, uomUomsResponse);
        }

        /// <summary>
        /// Updates an already loaded category entity in place and replaces its units. The caller
        /// must pass the stored entity, since it is mutated and saved as given.
        /// </summary>
        public async Task<UomCategoryResponseModel> UpdateAsync(
            Guid applicationId,
            UomCategory uomCategory,
            UomCategoryRequestModel model,
            Guid actorId
        )
        {
            // One query model serves both unit reads below: the name check and the collection of
            // Ids to delete.
            var uomUomQueryModel = new UomUomQueryModel
            {
                CurrentPage = 1,
                PageSize = 999,
                CategoryId = uomCategory.Id
            };

            if (model.UomUoms != null && model.UomUoms.Count > 0)
            {
                List<string?> duplicateNames = model.UomUoms
                    .GroupBy(x => x.Name)
                    .Where(g => g.Count() > 1)
                    .Select(y => y.Key)
                    .ToList();

                if (duplicateNames.Count > 0)
                {
                    throw new ArgumentException($@"Tên đơn vị tính bị trùng: {string.Join(", ", duplicateNames)}");
                }

                // Names the category already holds are read before any change, so the loop below
                // can allow names that this category already owns.
                var currentUomUomsName = (await _uomUomRepository.GetAllAsync(applicationId, uomUomQueryModel)).Content.Select(u => u.Name).ToList();
                List<string> namesExistList = new List<string>();

                foreach (var uomUom in model.UomUoms)
                {
                    var nameExist = await _uomUomRepository.CheckNameExistAsync(applicationId, uomUom.Name, uomUom.Type, uomUom.Id);
                    // A stored clash is rejected only when the name is not among this category's
                    // current units. Renaming unit "g" to "kg" is refused if "kg" lives in another
                    // category, but resubmitting "kg" that this category already has passes.
                    var namePreExist = currentUomUomsName.Where(n => n == uomUom.Name).Any();

                    if (nameExist && !namePreExist)
                    {
                        namesExistList.Add(uomUom.Name);
                    }
                }

                if (namesExistList.Count > 0)
                {
                    throw new ArgumentException($@"Tên đơn vị tính đã tồn tại: {string.Join(", ", namesExistList)}");
                }
            }

            // Category fields are overwritten only after validation passes. An exception above
            // leaves the entity unchanged.
            uomCategory.Name = model.Name;
            uomCategory.Code = model.Code;
            uomCategory.MeasureType = model.MeasureType;
            uomCategory.MetadataContent = model.Metadata;
            uomCategory.MetadataContentObjs = model.MetadataContentObjs;

            // The repository's return value is ignored, and the response is built from the mutated
            // `uomCategory`.
            await _uomCategoryRepository.SaveAsync(applicationId, uomCategory, actorId);

            List<UomUomResponseModel> uomUomsResponse = new List<UomUomResponseModel>();
            // With a null or empty unit list, the stored units are left untouched, yet the
            // response carries an empty `UomUoms` list.
            if (model.UomUoms != null && model.UomUoms.Count > 0)
            {
                // Current unit Ids are read again after the category save, then all of them are
                // deleted before recreation. Any stored unit missing from the request is therefore
                // removed.
                var currentUomUomsId = (await _uomUomRepository.GetAllAsync(applicationId, uomUomQueryModel)).Content.Select(u => u.Id).ToArray();

                await _uomUomRepository.DeleteManyAsync(applicationId, currentUomUomsId);

                List<UomUom> uomUoms = new List<UomUom>();

                foreach (var uomUom in model.UomUoms)
                {
                    // Unlike creation, the request's `Id` is copied, so resubmitted units are
                    // recreated under their earlier Ids after the delete above.
                    uomUoms.Add(new UomUom
                    {
                        Id = uomUom.Id,
                        Name = uomUom.Name,
                        UomType = uomUom.UomType,
                        Factor = uomUom.Factor,
                        Rounding = uomUom.Rounding,
                        Active = uomUom.Active,
                        CategoryId = uomUom.CategoryId,
                    });
                }

                var uomUomCreateResult = await _uomUomRepository.CreateManyAsync(applicationId, uomCategory.Id, uomUoms, actorId);

                uomUomsResponse = MappingUomUomToUomUomResponseModel(uomUomCreateResult);
            }

            return CreateUomCategoryResponseModel(uomCategory, uomUomsResponse);
        }

        /// <summary>
        /// Defaults `deleteDetails` to false, so units of the deleted categories are left in
        /// storage.
        /// </summary>
        public async Task<List<UomCategoryResponseModel>> DeleteManyAsync(
            Guid applicationId,
            Guid[] deleteIds
        )
        {
            return await DeleteManyAsync(applicationId, deleteIds, false);
        }

        /// <summary>
        /// Deletes the given categories and returns a response for each one the repository reports
        /// as deleted. With `deleteDetails`, each category's units are deleted too and listed in
        /// its response.
        /// </summary>
        public async Task<List<UomCategoryResponseModel>> DeleteManyAsync(
            Guid applicationId,
            Guid[] deleteIds,
            bool deleteDetails
        )
        {
            var res = new List<UomCategoryResponseModel>();

            // The loop walks the categories returned by the repository, so Ids it did not delete
            // produce no response entry.
            var uomCategories = await _uomCategoryRepository.DeleteManyAsync(applicationId, deleteIds);


            foreach (var uomCategory in uomCategories)
            {
                List<UomUomResponseModel> uomUomsResponse = new List<UomUomResponseModel>();

                if (deleteDetails)
                {
                    var uomUomQueryModel = new UomUomQueryModel
                    {
                        CurrentPage = 1,
                        PageSize = 999,
                        CategoryId = uomCategory.Id
                    };

                    // Unit Ids are found with the same single-page query (up to 999), then deleted
                    // in one call per category.
                    var uomUomIds = (await _uomUomRepository.GetAllAsync(applicationId, uomUomQueryModel)).Content.ToList().Select(u => u.Id).ToArray();

                    var uomUoms = await _uomUomRepository.DeleteManyAsync(applicationId, uomUomIds);
                    // The response shows the units as returned by the delete call, not as read
                    // before deletion.
                    uomUomsResponse = MappingUomUomToUomUomResponseModel(uomUoms);
                }

                var uomCategoryResponse = CreateUomCategoryResponseModel(uomCategory, uomUomsResponse);

                res.Add(uomCategoryResponse);
            }

            return res;
        }

        /// <summary>
        /// Copies audit, metadata and identity fields from the entity and attaches the given unit
        /// list unchanged. Whether a category has units in the response depends on the caller's
        /// list, not on storage.
        /// </summary>
        public UomCategoryResponseModel CreateUomCategoryResponseModel(UomCategory uomCategory, List<UomUomResponseModel> uomUoms)
        {
            return new UomCategoryResponseModel
            {
                ApplicationId = uomCategory.ApplicationId,
                CreatedByUserId = uomCategory.CreatedByUserId,
                LastModifiedByUserId = uomCategory.LastModifiedByUserId,
                LastModifiedOnDate = uomCategory.LastModifiedOnDate,
                CreatedOnDate = uomCategory.CreatedOnDate,

                MetadataContentObjs = uomCategory.MetadataContentObjs,
                MetaContentType = uomCategory.MetaContentType,
                MetadataContent = uomCategory.MetadataContent,

                Id = uomCategory.Id,
                Name = uomCategory.Name,
                Code = uomCategory.Code,
                MeasureType = uomCategory.MeasureType,

                UomUoms = uomUoms,
            };
        }

        /// <summary>
        /// Converts stored units to response models in input order. An empty input yields an empty
        /// list, never null.
        /// </summary>
        public List<UomUomResponseModel> MappingUomUomToUomUomResponseModel(IEnumerable<UomUom> uomUoms)
        {
            List<UomUomResponseModel> uomUomsResponse = new List<UomUomResponseModel>();

            foreach (var uomUom in uomUoms)
            {
                var response = new UomUomResponseModel
                {
                    Id = uomUom.Id,
                    Type = uomUom.Type,
                    Name = uomUom.Name,
                    Factor = uomUom.Factor,
                    Rounding = uomUom.Rounding,
                    Active = uomUom.Active,
                    UomType = uomUom.UomType,
                    MeasureType = uomUom.MeasureType,
                    CategoryId = uomUom?.CategoryId,
                    Order = uomUom?.Order,
                    IsAutoGenerateLine = uomUom?.IsAutoGenerateLine,
                    MetadataContentObjs = uomUom?.MetadataContentObjs,
                    UomTypeKey = uomUom?.UomType,
                };

                uomUomsResponse.Add(response);
            }

            return uomUomsResponse;
        }
    }
}
