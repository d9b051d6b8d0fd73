/*
 * Registers the application layer's module dependencies and its AutoMapper setup. The mapping
 * profile needs a JSON serializer, so it is built inside a configurator with the serializer
 * resolved from the service provider.
 */
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Application;
using Volo.Abp.AutoMapper;
using Volo.Abp.Caching;
using Volo.Abp.Modularity;

namespace Zalvotia.Ics.Weather;

[DependsOn(
    typeof(WeatherDomainModule),
    typeof(WeatherApplicationContractsModule),
    typeof(AbpDddApplicationModule),
    typeof(AbpAutoMapperModule),
    typeof(AbpCachingModule)
    )]
public class WeatherApplicationModule : AbpModule
{
    /// <summary>
    /// 模块配置
    /// </summary>
    /// <param name="context"></param>
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        // Makes AutoMapper the object mapper for the WeatherApplicationModule context that the
        // services map through.
        context.Services.AddAutoMapperObjectMapper<WeatherApplicationModule>();

        Configure<AbpAutoMapperOptions>(options =>
        {
            options.Configurators.Add(ops =>
            {
                var jsonSerializer = ops.ServiceProvider.GetRequiredService<Volo.Abp.Json.IJsonSerializer>();
                ops.MapperConfiguration.AddProfile(new WeatherApplicationAutoMapperProfile(jsonSerializer));
            });
        });
    }
}
