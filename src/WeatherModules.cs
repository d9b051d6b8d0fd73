/*
 * Two empty ABP modules. The EF Core module depends on the domain one.
 */
using Volo.Abp.Modularity;

namespace Zalvotia.Ics.Weather;

public class WeatherDomainModule : AbpModule;

public class WeatherApplicationContractsModule : AbpModule;
