// Stand-in for the maker's GALREVAN.BaseService sequence service, which no registry serves:
// the next number of a sequence code within an application, counted in this process.
using System.Collections.Concurrent;

namespace GALREVAN.BaseService.Business.Sequence
{
    public class SequenceModel
    {
        public string Code { get; set; }
        public string Value { get; set; }
    }

    public interface ISequenceService
    {
        Task<SequenceModel> GetNextSequenceByCode(Guid applicationId, string code, bool createIfNotExist);
    }

    public class SequenceService : ISequenceService
    {
        private static readonly ConcurrentDictionary<(Guid, string), int> Counters = new();

        public Task<SequenceModel> GetNextSequenceByCode(Guid applicationId, string code, bool createIfNotExist)
        {
            var key = (applicationId, code);
            if (!createIfNotExist && !Counters.ContainsKey(key))
                return Task.FromResult<SequenceModel>(null);
            var next = Counters.AddOrUpdate(key, 1, (_, current) => current + 1);
            return Task.FromResult(new SequenceModel { Code = code, Value = next.ToString("D6") });
        }
    }
}
