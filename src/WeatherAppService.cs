/*
 * Base for the module's application services, fixing their localization resource and object-mapper
 * context.
 */
using Zalvotia.Ics.Weather.Localization;
using Volo.Abp.Application.Services;

namespace Zalvotia.Ics.Weather;

public abstract class WeatherAppService : ApplicationService
{
    protected WeatherAppService()
    {
        LocalizationResource = typeof(WeatherResource);
        ObjectMapperContext = typeof(WeatherApplicationModule);
    }
}
