/*
 * Builds the service container as RegisterPIMServiceComponents sets it up, but on SQLite in a
 * temporary file, and creates the schema once. Tests reach services through Run. Dispose releases
 * the provider and then deletes the file.
 */
using GALREVAN.PIM.Business;
using GALREVAN.PIM.DB;
using GALREVAN.Stubs;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace GALREVAN.PIM.Tests
{
    /// <summary>
    /// The container as the example builds it, on a SQLite file of its own; each call runs in a scope of its own, as a host's request does.
    /// </summary>
    public sealed class PimHost : IDisposable
    {
        /// <summary>
        /// Each host gets a new file, so hosts do not share data.
        /// </summary>
        private readonly string _databasePath = Path.Combine(Path.GetTempPath(), $"pim-test-{Guid.NewGuid()}.db");

        public ServiceProvider Provider { get; }
        public IServiceCollection Services { get; } = new ServiceCollection();
        public Guid ApplicationId { get; } = Guid.NewGuid();
        public Guid ActorId { get; } = Guid.NewGuid();

        public PimHost()
        {
            // Pooling=False keeps Microsoft.Data.Sqlite from holding the file open after use, so
            // the File.Delete in Dispose can succeed.
            var connectionString = $"Data Source={_databasePath};Pooling=False";
            var configuration = new ConfigurationBuilder()
                .AddInMemoryCollection(new Dictionary<string, string> { ["PIMDBSettings:ConnectionString"] = connectionString })
                .Build();
            Services.RegisterPIMServiceComponents(configuration);
            // Must follow RegisterPIMServiceComponents, because it removes the context options
            // that call registered.
            Services.UseSqliteInsteadOfSqlServer<PIMServiceDbContext>(connectionString);
            Provider = Services.BuildServiceProvider();
            Run<PIMServiceDbContext, bool>(db => Task.FromResult(db.Database.EnsureCreated())).Wait();
        }

        /// <summary>
        /// The scope, and the services it made such as the DbContext, are released once the awaited
        /// call ends, so nothing tracked carries over to the next call.
        /// </summary>
        public async Task<TResult> Run<TService, TResult>(Func<TService, Task<TResult>> call)
        {
            using var scope = Provider.CreateScope();
            return await call(scope.ServiceProvider.GetRequiredService<TService>());
        }

        public void Dispose()
        {
            Provider.Dispose();
            File.Delete(_databasePath);
        }
    }
}
