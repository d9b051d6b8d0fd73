/*
 * Serves read-only, permission-checked queries over tide records and adds two per-area lookups.
 * GetCurrentAsync reads an area's tide from a distributed cache keyed by area id. TryEventAsync
 * instead finds the newest stored record for the area, publishes it as a distributed event and
 * returns it as a DTO. List queries are narrowed by an optional server-time window.
 */
using Zalvotia.Ics.Weather.Records.Dtos;
using Zalvotia.Ics.Weather.Records.Etos;
using System;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Caching;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.EventBus.Distributed;
using Volo.Abp.MultiTenancy;

namespace Zalvotia.Ics.Weather.Records;

/// <summary>
/// 实时潮汐相关
/// </summary>
public class WeatherTideRecordAppService :
    ReadOnlyAppService<
        WeatherTideRecord, WeatherTideRecordDto, Guid, WeatherTideRecordRequestDto>,
        IWeatherTideRecordAppService
{
    private readonly IWeatherTideRecordRepository _repository;
    private readonly IDistributedCache<WeatherTideRecordDto, Guid> _tideRecordCache;
    private readonly IDistributedEventBus _distributedEventBus;

    /// <summary>
    /// Single-record and list reads share this permission, and TryEventAsync checks it explicitly
    /// as well.
    /// </summary>
    protected override string? GetPolicyName { get; set; } = "Weather.WeatherTideRecord";
    protected override string? GetListPolicyName { get; set; } = "Weather.WeatherTideRecord";

    public WeatherTideRecordAppService(IWeatherTideRecordRepository repository,
        IDistributedCache<WeatherTideRecordDto, Guid> tideRecordCache,
        IDistributedEventBus distributedEventBus)
        : base(repository)
    {
        _repository = repository;
        _tideRecordCache = tideRecordCache;
        _distributedEventBus = distributedEventBus;
    }

    protected override async Task<IQueryable<WeatherTideRecord>> CreateFilteredQueryAsync(WeatherTideRecordRequestDto input)
    {
        // A bound equal to DateTime.MinValue counts as absent, so a default-valued time sent by a
        // client filters nothing; set bounds are inclusive.
        return (await base.CreateFilteredQueryAsync(input)).
             WhereIf(input.StartTime.HasValue && input.StartTime.Value > DateTime.MinValue, x => x.ServerTime >= input.StartTime!.Value).
            WhereIf(input.EndTime.HasValue && input.EndTime.Value > DateTime.MinValue, x => x.ServerTime <= input.EndTime!.Value);
    }

    public async Task<WeatherTideRecordDto> GetCurrentAsync(Guid areaId)
    {
        // With the tenant switched to none, the cache key carries no tenant, so every caller reads
        // the same entry for an area.
        using (CurrentTenant.Change(null))
        {
            // A cache miss yields null; nothing here loads or fills the entry.
            return await _tideRecordCache.GetAsync(areaId);
        }
    }

    public async Task<WeatherTideRecordDto> TryEventAsync(Guid areaId)
    {
        await CheckPolicyAsync(GetPolicyName);
        // With the tenant filter off, records from all tenants are searched for the area.
        using (DataFilter.Disable<IMultiTenant>())//过滤多租间
        {
            var query = await _repository.GetQueryableAsync();
            // Descending server time makes the first row the newest record for the area.
            var entity = await _repository.AsyncExecuter.FirstOrDefaultAsync(query.Where(x => x.AreaId == areaId).OrderByDescending(x => x.ServerTime));
            if (entity == null)
            {
                // No record for the area means no event is published and the caller gets null.
                return null;
            }

            // The event carries the tide table and hourly values already parsed from JSON by the
            // mapping profile.
            var eto = ObjectMapper.Map<WeatherTideRecord, WeatherTideRecordEto>(entity);
            await _distributedEventBus.PublishAsync(eto);

            return await MapToGetOutputDtoAsync(entity);
        }
    }
}
