/*
 * Area transfer shapes: an output with Id and name, and a name-only create and update input.
 */
using Volo.Abp.Application.Dtos;

namespace Zalvotia.Ics.Weather.Areas.Dtos;

public class WeatherAreaDto : EntityDto<Guid>
{
    public string Name { get; set; }
}

public class CreateUpdateWeatherAreaDto
{
    public string Name { get; set; }
}
