/*
 * Gives read-only access to client weather warning records. The paged list is narrowed by typhoon
 * category and publish-time range on top of the base query. Current records for an area are
 * returned newest first. A separate lookup checks the read policy, searches across tenants for an
 * area's newest record by server time, and republishes it as a distributed event before returning
 * it.
 */
using Zalvotia.Ics.Weather.Records.Dtos;
using Microsoft.AspNetCore.Authorization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp.Application.Services;
using Zalvotia.Ics.Weather.Permissions;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Domain.Repositories;
using Volo.Abp;
using AutoMapper;
using Zalvotia.Ics.Weather.Records.Etos;
using Volo.Abp.EventBus.Distributed;
using Volo.Abp.MultiTenancy;
using Volo.Abp.Authorization;

namespace Zalvotia.Ics.Weather.Records
{
    /// <summary>
    /// 客户端预警记录
    /// </summary>
    public class WeatherWarningRecordAppService : 
        ReadOnlyAppService<WeatherWarningRecord,WeatherWarningRecordDto, Guid, 
            WeatherWarningRecordPagedAndSortedResultRequestDto>,
        IWeatherWarningRecordAppService
    {
        private readonly IWeatherWarningRecordRepository _repository;
        private readonly IDistributedEventBus _distributedEventBus;
        protected override string GetPolicyName { get; set; } = "Weather.WeatherWarningRecord";
        protected override string GetListPolicyName { get; set; } = "Weather.WeatherWarningRecord";

        public WeatherWarningRecordAppService(IWeatherWarningRecordRepository repository, IDistributedEventBus distributedEventBus)
            : base(repository)
        {
            _repository = repository;
            _distributedEventBus = distributedEventBus;
        }

        protected override async Task<IQueryable<WeatherWarningRecord>> CreateFilteredQueryAsync(WeatherWarningRecordPagedAndSortedResultRequestDto input)
        {
            var queryable = await base.CreateFilteredQueryAsync(input);

            // A TyphoonType of 1 keeps only records whose Type is "1001", and 2 keeps all other
            // records; any other value applies no type filter.
            if (input.TyphoonType == 1)
            {
                queryable = queryable.Where(x => x.Type == "1001");
            }
            else if (input.TyphoonType  == 2)
            {
                queryable = queryable.Where(x => x.Type != "1001");
            }

            // Both bounds are inclusive, and a missing bound leaves that side open.
            return queryable.WhereIf(input.StartTime.HasValue, x => x.PubTime >= input.StartTime)
                .WhereIf(input.EndTime.HasValue, x => x.PubTime <= input.EndTime);
        }

        /// <summary>
        /// 获取指定气象权限区域当前生效的气象预警记录
        /// </summary>
        /// <param name="areaId"></param>
        /// <returns></returns>
        public async Task<List<WeatherWarningRecordDto>> GetCurrentAsync(Guid areaId)
        {
            var queryable = await _repository.GetQueryableAsync();

            // A record counts as current until one hour after its EndTime, measured against local
            // server time, so a record ending at 10:00 is still returned at 10:59. The result is
            // an empty list when nothing matches.
            var result = await _repository.AsyncExecuter.ToListAsync(queryable.Where(x => x.AreaId == areaId && x.EndTime>=DateTime.Now.AddHours(-1)).OrderByDescending(x => x.PubTime));

            return await MapToGetListOutputDtosAsync(result);
        }

        /// <summary>
        /// 气象预警记录
        /// </summary>
        /// <param name="areaId">区县气象权限编码</param>
        /// <param name="type">预警分类，为空时，选择服务器时间最新的记录</param>
        /// <returns>最新的气象预警记录</returns>
        public async Task<WeatherWarningRecordDto> TryEventAsync(Guid areaId, string type)
        {
            // Custom methods get no automatic policy check from the base class, so the read policy
            // is checked here before any query runs.
            await CheckPolicyAsync(GetPolicyName);
            // With the tenant filter off, a record from any tenant matching areaId can be found;
            // the filter comes back when the block ends.
            using (DataFilter.Disable<IMultiTenant>())
            {
                // A null or empty type skips the type filter, so the newest record by ServerTime
                // of any type is chosen.
                var queryable = (await _repository.GetQueryableAsync()).Where(x=>x.AreaId == areaId).WhereIf(!string.IsNullOrEmpty(type), x => x.Type == type).OrderByDescending(x => x.ServerTime);

                var entity = await _repository.AsyncExecuter.FirstOrDefaultAsync(queryable);
                // When nothing matches, no event is published.
                if (entity == null) return null;

                var eto = ObjectMapper.Map<WeatherWarningRecord, WeatherWarningRecordEto>(entity);

                // The two flags ask the bus to publish when the unit of work completes and to go
                // through the outbox where one is configured.
                await _distributedEventBus.PublishAsync(eto, true, true);

                return await MapToGetOutputDtoAsync(entity);
            }
        }
    }
}
