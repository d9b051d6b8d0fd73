using System.Security.Principal;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp;
using Volo.Abp.Authorization;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.EventBus.Distributed;
using Volo.Abp.Modularity;
using Zalvotia.Ics.Weather.Areas;
using Zalvotia.Ics.Weather.EntityFrameworkCore;
using Zalvotia.Ics.Weather.Records.Dtos;
using Zalvotia.Ics.Weather.Records.Etos;

namespace Zalvotia.Ics.Weather.Records;

[DependsOn(typeof(WeatherApplicationModule), typeof(WeatherEntityFrameworkCoreModule))]
public class WeatherTestModule : AbpModule;

// Each test runs the modules as a host joins them, on a fresh SQLite file.
public class WeatherTests : IDisposable
{
    private static readonly DateTime Now = DateTime.Now;
    private readonly Guid _areaId = Guid.NewGuid();
    private readonly string _database = Path.GetTempFileName();
    private readonly IAbpApplicationWithInternalServiceProvider _application;

    public WeatherTests()
    {
        _application = AbpApplicationFactory.Create<WeatherTestModule>(options =>
            options.Configuration.CommandLineArgs = [$"--ConnectionStrings:Default=Data Source={_database}"]);
        _application.Initialize();
    }

    public void Dispose()
    {
        _application.Dispose();
        File.Delete(_database);
    }

    private T Get<T>() => _application.ServiceProvider.GetRequiredService<T>();

    private List<object> Published => ((InMemoryDistributedEventBus)Get<IDistributedEventBus>()).PublishedEvents;

    private static void SignIn(params string[] permissions) =>
        Thread.CurrentPrincipal = new GenericPrincipal(new GenericIdentity("tester"), permissions);

    private async Task Insert<TRecord>(params TRecord[] records)
    {
        foreach (var record in records)
        {
            await Get<IRepository<TRecord, Guid>>().InsertAsync(record);
        }
    }

    private WeatherTideRecord Tide(DateTime serverTime, string tideHourly) =>
        new() { AreaId = _areaId, ServerTime = serverTime, TideHourly = tideHourly, TideTable = """[["02:10","3.1"]]""" };

    private WeatherWarningRecord Warning(string type, DateTime pubTime, DateTime endTime = default, DateTime serverTime = default) =>
        new() { AreaId = _areaId, Type = type, PubTime = pubTime, EndTime = endTime, ServerTime = serverTime };

    [Fact]
    public async Task Areas_are_created_read_listed_updated_and_deleted()
    {
        SignIn("Weather.WeatherArea", "Weather.WeatherArea.Create", "Weather.WeatherArea.Update", "Weather.WeatherArea.Delete");
        var areas = Get<IWeatherAreaAppService>();
        var zhoushan = await areas.CreateAsync(new() { Name = "Zhoushan" });
        await areas.CreateAsync(new() { Name = "Ningbo" });
        Assert.Equal("Ningbo", Assert.Single((await areas.GetListAsync(new() { Sorting = "Name desc", SkipCount = 1 })).Items).Name);
        await areas.UpdateAsync(zhoushan.Id, new() { Name = "Daishan" });
        Assert.Equal("Daishan", (await areas.GetAsync(zhoushan.Id)).Name);
        await areas.DeleteAsync(zhoushan.Id);
        Assert.Equal(1, (await areas.GetListAsync(new())).TotalCount);
    }

    [Fact]
    public async Task All_areas_come_in_one_list()
    {
        await Insert(Enumerable.Range(0, 11).Select(i => new WeatherArea { Name = $"Area {i}" }).ToArray());
        Assert.Equal(11, (await Get<IWeatherAreaAppService>().GetAllListAsync()).Items.Count);
    }

    [Fact]
    public async Task Guarded_calls_are_refused_without_their_permission()
    {
        SignIn("Weather.WeatherArea");
        await Assert.ThrowsAsync<AbpAuthorizationException>(() => Get<IWeatherAreaAppService>().CreateAsync(new()));
        await Assert.ThrowsAsync<AbpAuthorizationException>(() => Get<IWeatherWarningRecordAppService>().GetListAsync(new()));
    }

    [Fact]
    public async Task Now_records_are_read_and_listed_within_the_time_window()
    {
        var record = new WeatherNowRecord { ObsTime = Now.AddHours(-2) };
        await Insert(new WeatherNowRecord { ObsTime = Now.AddHours(-3) }, record, new WeatherNowRecord { ObsTime = Now });
        var service = Get<IWeatherNowRecordAppService>();
        var listed = await service.GetListAsync(new() { StartTime = Now.AddHours(-2.5), EndTime = Now.AddHours(-1) });
        Assert.Equal(record.Id, Assert.Single(listed.Items).Id);
        Assert.Equal(record.ObsTime, (await service.GetAsync(record.Id)).ObsTime);
    }

    [Fact]
    public async Task Tide_records_map_their_json_and_are_listed_within_the_time_window()
    {
        SignIn("Weather.WeatherTideRecord");
        var record = Tide(Now, "[1.2,2.3]");
        await Insert(record, Tide(Now.AddDays(-1), "[[0.5,9],[1.5,9]]"));
        var service = Get<IWeatherTideRecordAppService>();
        var read = await service.GetAsync(record.Id);
        Assert.Equal([1.2, 2.3], read.TideHourly);
        Assert.Equal("3.1", read.TideTable[0][1]);
        var listed = await service.GetListAsync(new() { EndTime = Now.AddHours(-1) });
        Assert.Equal([0.5, 1.5], Assert.Single(listed.Items).TideHourly);
    }

    [Fact]
    public async Task The_current_tide_is_read_from_the_distributed_cache()
    {
        await Get<IDistributedCache>().SetStringAsync($"{typeof(WeatherTideRecordDto).FullName}:{_areaId}", """{"tideHourly":[1.5]}""");
        Assert.Equal(1.5, Assert.Single((await Get<IWeatherTideRecordAppService>().GetCurrentAsync(_areaId)).TideHourly));
    }

    [Fact]
    public async Task The_tide_event_publishes_the_latest_record_of_the_area()
    {
        var latest = Tide(Now, "[2]");
        await Insert(Tide(Now.AddHours(-1), "[1]"), latest);
        var service = Get<IWeatherTideRecordAppService>();
        Assert.Equal(latest.Id, (await service.TryEventAsync(_areaId)).Id);
        Assert.Null(await service.TryEventAsync(Guid.NewGuid()));
        Assert.Equal(latest.Id, Assert.IsType<WeatherTideRecordEto>(Assert.Single(Published)).Id);
    }

    [Fact]
    public async Task Warnings_are_listed_by_typhoon_type_and_time_window()
    {
        SignIn("Weather.WeatherWarningRecord");
        await Insert(Warning("1001", Now), Warning("1002", Now), Warning("1003", Now.AddDays(-2)));
        async Task<IEnumerable<string>> TypesAsync(WeatherWarningRecordPagedAndSortedResultRequestDto input) =>
            (await Get<IWeatherWarningRecordAppService>().GetListAsync(input)).Items.Select(x => x.Type).Order();
        Assert.Equal(["1001"], await TypesAsync(new() { TyphoonType = 1 }));
        Assert.Equal(["1002", "1003"], await TypesAsync(new() { TyphoonType = 2 }));
        Assert.Equal(["1001", "1002"], await TypesAsync(new() { StartTime = Now.AddDays(-1) }));
        Assert.Equal(["1003"], await TypesAsync(new() { EndTime = Now.AddDays(-1) }));
    }

    [Fact]
    public async Task Current_warnings_ended_at_most_an_hour_ago_come_newest_first()
    {
        await Insert(Warning("old", Now.AddHours(-3), Now.AddMinutes(-50)), Warning("ended", Now.AddHours(-2), Now.AddMinutes(-70)),
            Warning("new", Now.AddHours(-1), Now.AddDays(1)));
        Assert.Equal(["new", "old"], (await Get<IWeatherWarningRecordAppService>().GetCurrentAsync(_areaId)).Select(x => x.Type));
    }

    [Fact]
    public async Task The_warning_event_publishes_the_latest_record_of_the_type_or_of_any()
    {
        var (typhoon, latest) = (Warning("1001", Now, serverTime: Now.AddHours(-1)), Warning("1002", Now, serverTime: Now));
        await Insert(typhoon, latest);
        var service = Get<IWeatherWarningRecordAppService>();
        Assert.Equal(typhoon.Id, (await service.TryEventAsync(_areaId, "1001")).Id);
        Assert.Equal(latest.Id, (await service.TryEventAsync(_areaId, null)).Id);
        Assert.Null(await service.TryEventAsync(_areaId, "1003"));
        Assert.Equal([typhoon.Id, latest.Id], Published.Cast<WeatherWarningRecordEto>().Select(x => x.Id));
    }
}
