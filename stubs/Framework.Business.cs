// Stand-in for the maker's GALREVAN.Framework.Business and GALREVAN.Framework.Cache packages, which no registry serves:
// the request's user, and an in-memory cache service.
using System.Collections.Concurrent;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace GALREVAN.Framework.Business
{
    public class RequestUser
    {
        public Guid UserId { get; set; }
        public Guid ApplicationId { get; set; }
    }
}


namespace GALREVAN.Framework.Cache
{
    public interface ICacheService
    {
        Task<T> GetOrCreate<T>(string key, Func<Task<T>> factory);
        void Remove(string key);
    }

    public class MemoryCacheService : ICacheService
    {
        private readonly ConcurrentDictionary<string, object> _entries = new();

        public async Task<T> GetOrCreate<T>(string key, Func<Task<T>> factory)
        {
            if (_entries.TryGetValue(key, out var cached))
                return (T)cached;
            var value = await factory();
            if (value != null)
                _entries[key] = value;
            return value;
        }

        // A key ending in '*' removes every key that starts with what stands before it.
        public void Remove(string key)
        {
            if (!key.EndsWith('*'))
            {
                _entries.TryRemove(key, out _);
                return;
            }
            var prefix = key.TrimEnd('*');
            foreach (var entry in _entries.Keys.Where(k => k.StartsWith(prefix)))
                _entries.TryRemove(entry, out _);
        }
    }
}

namespace GALREVAN.Framework.Cache.Integrations
{
    using GALREVAN.Framework.Cache;

    public static class CacheServiceCollectionExtensions
    {
        public static IServiceCollection RegisterCacheComponents(this IServiceCollection services, IConfiguration configuration)
        {
            return services.AddSingleton<ICacheService, MemoryCacheService>();
        }
    }
}
