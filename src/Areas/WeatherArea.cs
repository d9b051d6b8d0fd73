/*
 * Declares the area entity (a Guid key and a name), its repository contract, and the area service
 * contract. The service offers the standard create, read, update, delete and paged list over area
 * DTOs, plus GetAllListAsync, which takes no paging input.
 */
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Zalvotia.Ics.Weather.Areas.Dtos;

namespace Zalvotia.Ics.Weather.Areas;

public class WeatherArea : Entity<Guid>
{
    public string Name { get; set; }
}

public interface IWeatherAreaRepository : IRepository<WeatherArea, Guid>;

public interface IWeatherAreaAppService :
    ICrudAppService<WeatherAreaDto, Guid, PagedAndSortedResultRequestDto, CreateUpdateWeatherAreaDto, CreateUpdateWeatherAreaDto>
{
    Task<ListResultDto<WeatherAreaDto>> GetAllListAsync();
}
