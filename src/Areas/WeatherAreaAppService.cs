/*
 * Exposes create, read, update, delete and list operations for weather permission areas through
 * the framework's generic CRUD service, with each operation guarded by the permission policy named
 * in its property. One extra method returns every area at once without paging.
 */
using Zalvotia.Ics.Weather.Areas.Dtos;
using Zalvotia.Ics.Weather.Permissions;
using Microsoft.AspNetCore.Authorization;
using System;
using System.Threading.Tasks;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Caching;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.ObjectMapping;

namespace Zalvotia.Ics.Weather.Areas
{
    /// <summary>
    /// 气象权限区域
    /// </summary>
    public class WeatherAreaAppService : CrudAppService<WeatherArea, WeatherAreaDto, Guid, PagedAndSortedResultRequestDto, CreateUpdateWeatherAreaDto, CreateUpdateWeatherAreaDto>,
        IWeatherAreaAppService
    {
        private readonly IWeatherAreaRepository _repository;

        /// <summary>
        /// Reading one area and reading the list share one policy, while create, update and delete
        /// each require their own; the base class checks these before running each operation.
        /// </summary>
        protected override string GetPolicyName { get; set; } = "Weather.WeatherArea";
        protected override string GetListPolicyName { get; set; } = "Weather.WeatherArea";
        protected override string CreatePolicyName { get; set; } = "Weather.WeatherArea.Create";
        protected override string UpdatePolicyName { get; set; } = "Weather.WeatherArea.Update";
        protected override string DeletePolicyName { get; set; } = "Weather.WeatherArea.Delete";

        public WeatherAreaAppService(IWeatherAreaRepository repository)
          : base(repository)
        {
            _repository = repository;
        }

        /// <summary>
        /// Loads every area with no paging, sorting or filtering, then converts them with the same
        /// mapping the paged list uses.
        /// </summary>
        public async Task<ListResultDto<WeatherAreaDto>> GetAllListAsync()
        {
            var result = await _repository.GetListAsync();
            return new ListResultDto<WeatherAreaDto>(await MapToGetListOutputDtosAsync(result));
        }
    }
}
