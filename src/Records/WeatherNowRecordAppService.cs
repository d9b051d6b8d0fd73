/*
 * Serves read-only queries over current-weather records, reusing the framework's paging, sorting
 * and single-record lookup and adding only an observation-time window to list queries.
 */
using Zalvotia.Ics.Weather.Records;
using Zalvotia.Ics.Weather.Records.Dtos;
using System;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Domain.Repositories;

namespace Zalvotia.Ics.Weather.Records;

/// <summary>
/// 实时天气相关
/// </summary>
public class WeatherNowRecordAppService :
    ReadOnlyAppService<
        WeatherNowRecord, WeatherNowRecordDto, Guid, WeatherNowRecordPagedAndSortedResultRequestDto>,
        IWeatherNowRecordAppService
{
    private readonly IWeatherNowRecordRepository _repository;

    public WeatherNowRecordAppService(IWeatherNowRecordRepository repository)
        : base(repository)
    {
        _repository = repository;
    }


    protected override async Task<IQueryable<WeatherNowRecord>> CreateFilteredQueryAsync(WeatherNowRecordPagedAndSortedResultRequestDto input)
    {
        // Each bound applies only when supplied, and both are inclusive; with StartTime 08:00 and
        // no EndTime, every record observed at or after 08:00 passes.
        return (await base.CreateFilteredQueryAsync(input)).
            WhereIf(input.StartTime.HasValue,x => x.ObsTime >= input.StartTime.Value).
            WhereIf(input.EndTime.HasValue,x => x.ObsTime <= input.EndTime.Value);
    }
}
