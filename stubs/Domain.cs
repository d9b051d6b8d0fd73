// Stand-in for ABP's Ddd.Domain, EntityFrameworkCore, MultiTenancy and Data packages, which no registry here serves: see README.md.
using Microsoft.EntityFrameworkCore;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Repositories;

namespace Volo.Abp.Domain.Entities
{
    public abstract class Entity<TKey>
    {
        public TKey Id { get; protected set; }
    }
}

namespace Volo.Abp.Domain.Repositories
{
    public interface IRepository<TEntity, TKey>
    {
        AsyncQueryableExecuter AsyncExecuter { get; }
        Task<IQueryable<TEntity>> GetQueryableAsync();
        Task<List<TEntity>> GetListAsync();
        Task<TEntity> GetAsync(TKey id);
        Task<TEntity> InsertAsync(TEntity entity);
        Task<TEntity> UpdateAsync(TEntity entity);
        Task DeleteAsync(TKey id);
    }

    public class AsyncQueryableExecuter
    {
        public Task<int> CountAsync<T>(IQueryable<T> queryable) => queryable.CountAsync();
        public Task<List<T>> ToListAsync<T>(IQueryable<T> queryable) => queryable.ToListAsync();
        public Task<T> FirstOrDefaultAsync<T>(IQueryable<T> queryable) => queryable.FirstOrDefaultAsync();
    }
}

namespace Volo.Abp.EntityFrameworkCore
{
    // Saves each change at once.
    public abstract class EfCoreRepository<TDbContext, TEntity, TKey>(TDbContext dbContext) : IRepository<TEntity, TKey>, ITransientDependency
        where TDbContext : DbContext
        where TEntity : class
    {
        public AsyncQueryableExecuter AsyncExecuter { get; } = new();

        public Task<IQueryable<TEntity>> GetQueryableAsync() => Task.FromResult<IQueryable<TEntity>>(dbContext.Set<TEntity>());

        public Task<List<TEntity>> GetListAsync() => dbContext.Set<TEntity>().ToListAsync();

        public async Task<TEntity> GetAsync(TKey id) =>
            await dbContext.Set<TEntity>().FindAsync(id) ?? throw new InvalidOperationException($"No {typeof(TEntity).Name} {id}");

        public Task<TEntity> InsertAsync(TEntity entity) => SaveAsync(dbContext.Add(entity).Entity);

        public Task<TEntity> UpdateAsync(TEntity entity) => SaveAsync(dbContext.Update(entity).Entity);

        public async Task DeleteAsync(TKey id) => await SaveAsync(dbContext.Remove(await GetAsync(id)).Entity);

        private async Task<TEntity> SaveAsync(TEntity entity)
        {
            await dbContext.SaveChangesAsync();
            return entity;
        }
    }
}

namespace Volo.Abp.MultiTenancy
{
    public interface IMultiTenant;

    // A single tenant: there is no other to change to.
    public class CurrentTenant
    {
        public IDisposable Change(Guid? id) => NullDisposable.Instance;
    }
}

namespace Volo.Abp.Data
{
    // No data filter is applied, so there is none to disable.
    public class DataFilter
    {
        public IDisposable Disable<TFilter>() => NullDisposable.Instance;
    }
}
