// Stand-in for ABP's Ddd.Application and Authorization packages, which no registry here serves: see README.md.
using System.Linq.Dynamic.Core;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Authorization;
using Volo.Abp.Data;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Repositories;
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

    public class ListResultDto<T>(IReadOnlyList<T> items)
    {
        public IReadOnlyList<T> Items { get; } = items;
    }

    public class PagedResultDto<T>(long totalCount, IReadOnlyList<T> items) : ListResultDto<T>(items)
    {
        public long TotalCount { get; } = totalCount;
    }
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
        public IServiceProvider ServiceProvider { get; set; }
        protected Type LocalizationResource { get; set; }
        protected Type ObjectMapperContext { get; set; }
        protected IObjectMapper ObjectMapper => ServiceProvider.GetRequiredService<IObjectMapper>();
        protected CurrentTenant CurrentTenant { get; } = new();
        protected DataFilter DataFilter { get; } = new();

        // Sign-in and permission management: the host signs a user in with the granted permissions as roles.
        protected Task CheckPolicyAsync(string policyName) =>
            string.IsNullOrEmpty(policyName) || Thread.CurrentPrincipal?.IsInRole(policyName) == true
                ? Task.CompletedTask
                : throw new AbpAuthorizationException(policyName + " is not granted");
    }

    public abstract class ReadOnlyAppService<TEntity, TEntityDto, TKey, TGetListInput>(IRepository<TEntity, TKey> repository)
        : ApplicationService, IReadOnlyAppService<TEntityDto, TKey, TGetListInput>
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
            query = query.OrderBy(string.IsNullOrWhiteSpace(input.Sorting) ? "Id" : input.Sorting);
            var entities = await repository.AsyncExecuter.ToListAsync(query.Skip(input.SkipCount).Take(input.MaxResultCount));
            return new PagedResultDto<TEntityDto>(totalCount, await MapToGetListOutputDtosAsync(entities));
        }

        protected virtual Task<IQueryable<TEntity>> CreateFilteredQueryAsync(TGetListInput input) => repository.GetQueryableAsync();

        protected Task<TEntityDto> MapToGetOutputDtoAsync(TEntity entity) =>
            Task.FromResult(ObjectMapper.Map<TEntity, TEntityDto>(entity));

        protected Task<List<TEntityDto>> MapToGetListOutputDtosAsync(List<TEntity> entities) =>
            Task.FromResult(ObjectMapper.Map<List<TEntity>, List<TEntityDto>>(entities));
    }

    public abstract class CrudAppService<TEntity, TEntityDto, TKey, TGetListInput, TCreateInput, TUpdateInput>(IRepository<TEntity, TKey> repository)
        : ReadOnlyAppService<TEntity, TEntityDto, TKey, TGetListInput>(repository),
        ICrudAppService<TEntityDto, TKey, TGetListInput, TCreateInput, TUpdateInput>
        where TGetListInput : PagedAndSortedResultRequestDto
    {
        protected virtual string CreatePolicyName { get; set; }
        protected virtual string UpdatePolicyName { get; set; }
        protected virtual string DeletePolicyName { get; set; }

        public async Task<TEntityDto> CreateAsync(TCreateInput input)
        {
            await CheckPolicyAsync(CreatePolicyName);
            return await MapToGetOutputDtoAsync(await repository.InsertAsync(ObjectMapper.Map<TCreateInput, TEntity>(input)));
        }

        public async Task<TEntityDto> UpdateAsync(TKey id, TUpdateInput input)
        {
            await CheckPolicyAsync(UpdatePolicyName);
            var entity = ObjectMapper.Map(input, await repository.GetAsync(id));
            return await MapToGetOutputDtoAsync(await repository.UpdateAsync(entity));
        }

        public async Task DeleteAsync(TKey id)
        {
            await CheckPolicyAsync(DeletePolicyName);
            await repository.DeleteAsync(id);
        }
    }
}

namespace Volo.Abp.Application
{
    // The real framework injects properties; Microsoft's container does not, so each application service gets its provider here.
    public class AbpDddApplicationModule : AbpModule
    {
        public override void PostConfigureServices(ServiceConfigurationContext context)
        {
            var services = context.Services;
            for (var i = 0; i < services.Count; i++)
            {
                var descriptor = services[i];
                if (!descriptor.IsKeyedService && descriptor.ImplementationType?.IsAssignableTo(typeof(ApplicationService)) == true)
                {
                    services[i] = ServiceDescriptor.Describe(descriptor.ServiceType, provider =>
                    {
                        var service = (ApplicationService)ActivatorUtilities.CreateInstance(provider, descriptor.ImplementationType);
                        service.ServiceProvider = provider;
                        return service;
                    }, descriptor.Lifetime);
                }
            }
        }
    }
}

namespace Volo.Abp.Authorization
{
    public class AbpAuthorizationException(string message) : AbpException(message);
}
