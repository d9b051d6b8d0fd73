// Stand-in for ABP's ObjectMapping, AutoMapper, Json, Caching and EventBus packages, which no registry here serves: see README.md.
using System.Text.Json;
using AutoMapper;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Json;
using Volo.Abp.Modularity;
using Volo.Abp.ObjectMapping;

namespace Volo.Abp.ObjectMapping
{
    public interface IObjectMapper
    {
        TDestination Map<TSource, TDestination>(TSource source);
        TDestination Map<TSource, TDestination>(TSource source, TDestination destination);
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
        public static IServiceCollection AddAutoMapperObjectMapper<TContext>(this IServiceCollection services) =>
            services.AddSingleton<IObjectMapper>(provider => new AutoMapperObjectMapper(new MapperConfiguration(configuration =>
            {
                foreach (var configurator in provider.GetRequiredService<IOptions<AbpAutoMapperOptions>>().Value.Configurators)
                {
                    configurator(new AbpAutoMapperConfigurationContext(configuration, provider));
                }
            }).CreateMapper()));
    }

    class AutoMapperObjectMapper(IMapper mapper) : IObjectMapper
    {
        public TDestination Map<TSource, TDestination>(TSource source) => mapper.Map<TSource, TDestination>(source);
        public TDestination Map<TSource, TDestination>(TSource source, TDestination destination) => mapper.Map(source, destination);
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
    // Microsoft's distributed memory cache: ABP's own default where no Redis is set.
    public class AbpCachingModule : AbpModule
    {
        public override void ConfigureServices(ServiceConfigurationContext context) =>
            context.Services.AddDistributedMemoryCache().AddSingleton(typeof(IDistributedCache<,>), typeof(DistributedCache<,>));
    }

    public interface IDistributedCache<TCacheItem, TCacheKey>
    {
        Task<TCacheItem> GetAsync(TCacheKey key);
    }

    // Reads the item as JSON from Microsoft's IDistributedCache under the key "{full name of TCacheItem}:{key}".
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

    // Stands in for the message broker: keeps what is published, in order.
    public class InMemoryDistributedEventBus : IDistributedEventBus, ISingletonDependency
    {
        public List<object> PublishedEvents { get; } = [];

        public Task PublishAsync<TEvent>(TEvent eventData, bool onUnitOfWorkComplete = true, bool useOutbox = true)
        {
            PublishedEvents.Add(eventData);
            return Task.CompletedTask;
        }
    }
}
