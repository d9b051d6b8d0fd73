/*
 * Declares the three record entities, one repository contract for each, and read-only service
 * contracts whose list filters come from the request DTOs. The tide and warning services add
 * per-area calls for current data and a TryEventAsync call. The tide entity keeps its table and
 * hourly values as text, which the tests fill with JSON.
 */
using Volo.Abp.Application.Services;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Zalvotia.Ics.Weather.Records.Dtos;

namespace Zalvotia.Ics.Weather.Records;

public class WeatherNowRecord : Entity<Guid>
{
    public DateTime ObsTime { get; set; }
}

public class WeatherTideRecord : Entity<Guid>
{
    public Guid AreaId { get; set; }
    public DateTime ServerTime { get; set; }
    public string TideTable { get; set; }
    public string TideHourly { get; set; }
}

public class WeatherWarningRecord : Entity<Guid>
{
    public Guid AreaId { get; set; }
    public string Type { get; set; }
    public DateTime PubTime { get; set; }
    public DateTime EndTime { get; set; }
    public DateTime ServerTime { get; set; }
}

public interface IWeatherNowRecordRepository : IRepository<WeatherNowRecord, Guid>;

public interface IWeatherTideRecordRepository : IRepository<WeatherTideRecord, Guid>;

public interface IWeatherWarningRecordRepository : IRepository<WeatherWarningRecord, Guid>;

public interface IWeatherNowRecordAppService :
    IReadOnlyAppService<WeatherNowRecordDto, Guid, WeatherNowRecordPagedAndSortedResultRequestDto>;

public interface IWeatherTideRecordAppService :
    IReadOnlyAppService<WeatherTideRecordDto, Guid, WeatherTideRecordRequestDto>
{
    /// <summary>
    /// The tests expect this call to return a value seeded in the distributed cache for the area.
    /// </summary>
    Task<WeatherTideRecordDto> GetCurrentAsync(Guid areaId);
    /// <summary>
    /// The tests expect null for an area with no records, and otherwise the latest record,
    /// published as one event.
    /// </summary>
    Task<WeatherTideRecordDto> TryEventAsync(Guid areaId);
}

public interface IWeatherWarningRecordAppService :
    IReadOnlyAppService<WeatherWarningRecordDto, Guid, WeatherWarningRecordPagedAndSortedResultRequestDto>
{
    Task<List<WeatherWarningRecordDto>> GetCurrentAsync(Guid areaId);
    /// <summary>
    /// The tests expect a null type to pick the area's latest warning.
    /// </summary>
    Task<WeatherWarningRecordDto> TryEventAsync(Guid areaId, string type);
}
