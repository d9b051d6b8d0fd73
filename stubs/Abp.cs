// Stand-in for the ABP packages not served here: see README.md.
using System.Linq.Dynamic.Core;
using System.Text.Json;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Authorization;
using Volo.Abp.AutoMapper;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Json;
using Volo.Abp.Modularity;
using Volo.Abp.MultiTenancy;
using Volo.Abp.ObjectMapping;

namespace Volo.Abp.Application.Dtos
{
    public class EntityDto<TKey>
    {
        public TKey Id { get; set; }
    }

    public class PagedAndSortedResultRequestDto
    {
        public int SkipCount { get; set; }
        public int MaxResultCount { get; set; } = 10;
        public string Sorting { get; set; }
    }

    public record ListResultDto<T>(IReadOnlyList<T> Items);

    public record PagedResultDto<T>(long TotalCount, IReadOnlyList<T> Items) : ListResultDto<T>(Items);
}

namespace Volo.Abp.Application.Services
{
    public interface IReadOnlyAppService<TEntityDto, TKey, TGetListInput>
    {
        Task<TEntityDto> GetAsync(TKey id);
        Task<PagedResultDto<TEntityDto>> GetListAsync(TGetListInput input);
    }

    public interface ICrudAppService<TEntityDto, TKey, TGetListInput, TCreateInput, TUpdateInput>
        : IReadOnlyAppService<TEntityDto, TKey, TGetListInput>
    {
        Task<TEntityDto> CreateAsync(TCreateInput input);
        Task<TEntityDto> UpdateAsync(TKey id, TUpdateInput input);
        Task DeleteAsync(TKey id);
    }

    public abstract class ApplicationService : ITransientDependency
    {
        internal static IServiceProvider ServiceProvider { get; set; }
        protected Type LocalizationResource { get; set; }
        protected Type ObjectMapperContext { get; set; }
        protected ObjectMapper ObjectMapper => ServiceProvider.GetRequiredService<ObjectMapper>();
        protected CurrentTenant CurrentTenant { get; } = new();
        protected DataFilter DataFilter { get; } = new();

        /// <summary>
        /// Unlike ABP, which asks its authorization service about a permission, this stub passes
        /// only when Thread.CurrentPrincipal is in a role with the policy's name. As in ABP, an
        /// empty name passes.
        /// </summary>
        protected Task CheckPolicyAsync(string policyName) =>
            string.IsNullOrEmpty(policyName) || Thread.CurrentPrincipal?.IsInRole(policyName) == true
                ? Task.CompletedTask
                : throw new AbpAuthorizationException(policyName);
    }

    public abstract class ReadOnlyAppService<TEntity, TEntityDto, TKey, TGetListInput>(IRepository<TEntity, TKey> repository)
        : ApplicationService
        where TGetListInput : PagedAndSortedResultRequestDto
    {
        protected IRepository<TEntity, TKey> Repository => repository;
        protected virtual string GetPolicyName { get; set; }
        protected virtual string GetListPolicyName { get; set; }

        public async Task<TEntityDto> GetAsync(TKey id)
        {
            await CheckPolicyAsync(GetPolicyName);
            return await MapToGetOutputDtoAsync(await repository.GetAsync(id));
        }

        public async Task<PagedResultDto<TEntityDto>> GetListAsync(TGetListInput input)
        {
            await CheckPolicyAsync(GetListPolicyName);
            var query = await CreateFilteredQueryAsync(input);
            var totalCount = await repository.AsyncExecuter.CountAsync(query);
            query = query.OrderBy(string.IsNullOrWhiteSpace(input.Sorting) ? "Id" : input.Sorting).Skip(input.SkipCount).Take(input.MaxResultCount);
            return new PagedResultDto<TEntityDto>(totalCount, await MapToGetListOutputDtosAsync(await repository.AsyncExecuter.ToListAsync(query)));
        }

        protected virtual Task<IQueryable<TEntity>> CreateFilteredQueryAsync(TGetListInput input) => repository.GetQueryableAsync();

        protected Task<TEntityDto> MapToGetOutputDtoAsync(TEntity entity) => Task.FromResult(ObjectMapper.Map<TEntity, TEntityDto>(entity));

        protected Task<List<TEntityDto>> MapToGetListOutputDtosAsync(List<TEntity> entities) =>
            Task.FromResult(ObjectMapper.Map<List<TEntity>, List<TEntityDto>>(entities));
    }

    public abstract class CrudAppService<TEntity, TEntityDto, TKey, TGetListInput, TCreateInput, TUpdateInput>(IRepository<TEntity, TKey> repository)
        : ReadOnlyAppService<TEntity, TEntityDto, TKey, TGetListInput>(repository)
        where TGetListInput : PagedAndSortedResultRequestDto
    {
        protected virtual string CreatePolicyName { get; set; }
        protected virtual string UpdatePolicyName { get; set; }
        protected virtual string DeletePolicyName { get; set; }

        public async Task<TEntityDto> CreateAsync(TCreateInput input)
        {
            await CheckPolicyAsync(CreatePolicyName);
            return await MapToGetOutputDtoAsync(await Repository.InsertAsync(ObjectMapper.Map<TCreateInput, TEntity>(input)));
        }

        public async Task<TEntityDto> UpdateAsync(TKey id, TUpdateInput input)
        {
            await CheckPolicyAsync(UpdatePolicyName);
            return await MapToGetOutputDtoAsync(await Repository.UpdateAsync(ObjectMapper.Map(input, await Repository.GetAsync(id))));
        }

        public async Task DeleteAsync(TKey id)
        {
            await CheckPolicyAsync(DeletePolicyName);
            await Repository.DeleteAsync(id);
        }
    }
}

namespace Volo.Abp.Application
{
    public class AbpDddApplicationModule : AbpModule
    {
        public override void OnApplicationInitialization(ApplicationInitializationContext context) =>
            ApplicationService.ServiceProvider = context.ServiceProvider.GetRequiredService<IRootServiceProvider>();
    }
}

namespace Volo.Abp.Authorization
{
    public class AbpAuthorizationException(string message) : AbpException(message);
}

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
    public abstract class EfCoreRepository<TDbContext, TEntity, TKey>(TDbContext dbContext) : IRepository<TEntity, TKey>, ITransientDependency
        where TDbContext : DbContext
        where TEntity : class
    {
        public AsyncQueryableExecuter AsyncExecuter { get; } = new();

        public Task<IQueryable<TEntity>> GetQueryableAsync() => Task.FromResult<IQueryable<TEntity>>(dbContext.Set<TEntity>());

        public Task<List<TEntity>> GetListAsync() => dbContext.Set<TEntity>().ToListAsync();

        /// <summary>
        /// A missing id throws KeyNotFoundException here, where ABP throws EntityNotFoundException.
        /// </summary>
        public async Task<TEntity> GetAsync(TKey id) =>
            await dbContext.Set<TEntity>().FindAsync(id) ?? throw new KeyNotFoundException(id.ToString());

        /// <summary>
        /// Insert, update and delete each save at once here, whereas ABP by default leaves saving
        /// to the unit of work.
        /// </summary>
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

    public class CurrentTenant
    {
        /// <summary>
        /// Changing the tenant does nothing in this stub, unlike ABP, which switches the current
        /// tenant until the returned object is disposed.
        /// </summary>
        public IDisposable Change(Guid? id) => NullDisposable.Instance;
    }

    public class DataFilter
    {
        /// <summary>
        /// Disabling a filter does nothing here, whereas ABP turns the filter off until the
        /// returned object is disposed.
        /// </summary>
        public IDisposable Disable<TFilter>() => NullDisposable.Instance;
    }
}

namespace Volo.Abp.ObjectMapping
{
    public class ObjectMapper(IOptions<AbpAutoMapperOptions> options, IServiceProvider provider)
    {
        private readonly IMapper _mapper = new MapperConfiguration(configuration =>
            options.Value.Configurators.ForEach(configurator => configurator(new(configuration, provider)))).CreateMapper();

        public TDestination Map<TSource, TDestination>(TSource source) => _mapper.Map<TSource, TDestination>(source);
        public TDestination Map<TSource, TDestination>(TSource source, TDestination destination) => _mapper.Map(source, destination);
    }
}

namespace Volo.Abp.AutoMapper
{
    public class AbpAutoMapperModule : AbpModule;

    public class AbpAutoMapperOptions
    {
        public List<Action<AbpAutoMapperConfigurationContext>> Configurators { get; } = [];
    }

    public record AbpAutoMapperConfigurationContext(IMapperConfigurationExpression MapperConfiguration, IServiceProvider ServiceProvider);

    public static class AbpAutoMapperServiceCollectionExtensions
    {
        /// <summary>
        /// The context type is ignored and one shared mapper is registered, unlike ABP, which
        /// registers a mapper bound to that context.
        /// </summary>
        public static IServiceCollection AddAutoMapperObjectMapper<TContext>(this IServiceCollection services) =>
            services.AddSingleton<ObjectMapper>();
    }
}

namespace Volo.Abp.Json
{
    public interface IJsonSerializer
    {
        T Deserialize<T>(string jsonString);
    }

    public class SystemTextJsonSerializer : IJsonSerializer, ITransientDependency
    {
        public T Deserialize<T>(string jsonString) => JsonSerializer.Deserialize<T>(jsonString, JsonSerializerOptions.Web);
    }
}

namespace Volo.Abp.Caching
{
    public class AbpCachingModule : AbpModule
    {
        public override void ConfigureServices(ServiceConfigurationContext context) =>
            context.Services.AddDistributedMemoryCache().AddSingleton(typeof(IDistributedCache<,>), typeof(DistributedCache<,>));
    }

    public interface IDistributedCache<TCacheItem, TCacheKey>
    {
        Task<TCacheItem> GetAsync(TCacheKey key);
    }

    class DistributedCache<TCacheItem, TCacheKey>(IDistributedCache cache, IJsonSerializer jsonSerializer) : IDistributedCache<TCacheItem, TCacheKey>
    {
        public async Task<TCacheItem> GetAsync(TCacheKey key) =>
            await cache.GetStringAsync($"{typeof(TCacheItem).FullName}:{key}") is { } json ? jsonSerializer.Deserialize<TCacheItem>(json) : default;
    }
}

namespace Volo.Abp.EventBus.Distributed
{
    public interface IDistributedEventBus
    {
        Task PublishAsync<TEvent>(TEvent eventData, bool onUnitOfWorkComplete = true, bool useOutbox = true);
    }

    public class InMemoryDistributedEventBus : IDistributedEventBus, ISingletonDependency
    {
        public List<object> PublishedEvents { get; } = [];

        /// <summary>
        /// Publishing only appends the event to PublishedEvents and ignores both flags, whereas
        /// ABP's buses hand events to subscribed handlers.
        /// </summary>
        public Task PublishAsync<TEvent>(TEvent eventData, bool onUnitOfWorkComplete = true, bool useOutbox = true)
        {
            PublishedEvents.Add(eventData);
            return Task.CompletedTask;
        }
    }
}
