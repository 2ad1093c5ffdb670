// Stand-in for SQL Server, which can't be had here: replaces the options that RegisterPIMServiceComponents
// registered for a DbContext (UseSqlServer) with SQLite ones. Used by the example and the tests.
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace GALREVAN.Stubs
{
    public static class SqliteStandIn
    {
        public static IServiceCollection UseSqliteInsteadOfSqlServer<TContext>(this IServiceCollection services, string connectionString)
            where TContext : DbContext
        {
            services.RemoveAll<DbContextOptions<TContext>>();
            services.RemoveAll<IDbContextOptionsConfiguration<TContext>>();
            return services.AddDbContextPool<TContext>(x => x.UseSqlite(connectionString));
        }
    }
}
