/*
 * Integration tests that start the example module on a fresh SQLite file and sign in a principal
 * whose roles stand for permissions. Records are inserted directly through the generic
 * repositories and read back through the app services. The in-memory event bus and the distributed
 * cache come from the same provider, so the tests can check what was published and seed cached
 * values.
 */
using System.Security.Principal;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp;
using Volo.Abp.Authorization;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.EventBus.Distributed;
using Xunit;

namespace Zalvotia.Ics.Weather.Records;

public class WeatherTests
{
    /// <summary>
    /// Static, so records and filters share one instant and exact time comparisons match.
    /// </summary>
    private static readonly DateTime Now = DateTime.Now;
    private readonly Guid _areaId = Guid.NewGuid();
    /// <summary>
    /// xUnit creates a new instance for every test, so each test gets its own Guid-named database
    /// file, which EnsureCreated builds during Initialize.
    /// </summary>
    private readonly IAbpApplicationWithInternalServiceProvider _application = AbpApplicationFactory.Create<WeatherExampleModule>(options =>
        options.Configuration.CommandLineArgs = [$"--ConnectionStrings:Default=Data Source={Guid.NewGuid()}.db"]);

    public WeatherTests()
    {
        _application.Initialize();
        SignIn("Weather.WeatherArea", "Weather.WeatherArea.Create", "Weather.WeatherArea.Update", "Weather.WeatherArea.Delete",
            "Weather.WeatherTideRecord", "Weather.WeatherWarningRecord");
    }

    private T Get<T>() => _application.ServiceProvider.GetRequiredService<T>();

    private static void SignIn(params string[] permissions) =>
        Thread.CurrentPrincipal = new GenericPrincipal(new GenericIdentity("tester"), permissions);

    /// <summary>
    /// InsertAsync saves at once, so the rows exist before any service queries them.
    /// </summary>
    private async Task Insert<TRecord>(params TRecord[] records)
    {
        foreach (var record in records) await Get<IRepository<TRecord, Guid>>().InsertAsync(record);
    }

    [Fact]
    public async Task Areas_are_kept_under_their_policies()
    {
        var areas = Get<Areas.IWeatherAreaAppService>();
        var area = await areas.CreateAsync(new() { Name = "B" });
        await areas.CreateAsync(new() { Name = "A" });
        await areas.UpdateAsync(area.Id, new() { Name = "C" });
        Assert.Equal("C", (await areas.GetAsync(area.Id)).Name);
        // After the update the names are C and A. Sorted by Name desc that gives C, A, and
        // skipping one leaves A.
        Assert.Equal("A", Assert.Single((await areas.GetListAsync(new() { Sorting = "Name desc", SkipCount = 1 })).Items).Name);
        await areas.DeleteAsync(area.Id);
        Assert.Equal("A", Assert.Single((await areas.GetAllListAsync()).Items).Name);
        SignIn("Weather.WeatherArea");
        // With only the read role left, create is expected to be refused.
        await Assert.ThrowsAsync<AbpAuthorizationException>(() => areas.CreateAsync(new()));
    }

    [Fact]
    public async Task Now_records_are_listed_within_the_time_window()
    {
        await Insert(new WeatherNowRecord { ObsTime = Now }, new() { ObsTime = Now.AddDays(-1) }, new() { ObsTime = Now.AddDays(1) });
        // The three records lie a day apart. Only the one at exactly Now is expected, so a window
        // with equal bounds must still include it.
        Assert.Equal(Now, Assert.Single((await Get<IWeatherNowRecordAppService>().GetListAsync(new() { StartTime = Now, EndTime = Now })).Items).ObsTime);
    }

    [Fact]
    public async Task Tide_records_map_their_json_the_latest_is_published_and_the_current_is_cached()
    {
        // The first record keeps the default ServerTime, so it alone falls before Now minus one
        // day. Its hourly pairs are expected to map to their first numbers, 0.5 and 1.5.
        await Insert(new WeatherTideRecord { AreaId = _areaId, TideTable = "[]", TideHourly = "[[0.5,9],[1.5,9]]" },
            new() { AreaId = _areaId, ServerTime = Now, TideTable = """[["02:10","3.1"]]""", TideHourly = "[1.2]" });
        var service = Get<IWeatherTideRecordAppService>();
        var listed = await service.GetListAsync(new() { EndTime = Now.AddDays(-1) });
        Assert.Equal([0.5, 1.5], Assert.Single(listed.Items).TideHourly);
        Assert.Null(await service.TryEventAsync(Guid.NewGuid()));
        var latest = await service.TryEventAsync(_areaId);
        Assert.Equal(("3.1", 1.2), (latest.TideTable[0][1], latest.TideHourly[0]));
        Assert.Single(Get<InMemoryDistributedEventBus>().PublishedEvents);
        // Seeds the cache with camelCase JSON under the key form DistributedCache reads, so
        // GetCurrentAsync is expected to return 2.5 instead of the stored 1.2.
        await Get<IDistributedCache>().SetStringAsync($"{typeof(Dtos.WeatherTideRecordDto).FullName}:{_areaId}", """{"tideHourly":[2.5]}""");
        Assert.Equal(2.5, Assert.Single((await service.GetCurrentAsync(_areaId)).TideHourly));
        SignIn(); await Assert.ThrowsAsync<AbpAuthorizationException>(() => service.TryEventAsync(_areaId));
    }

    [Fact]
    public async Task Warnings_are_listed_by_type_and_time_current_and_the_latest_published()
    {
        WeatherWarningRecord Warning(string type, DateTime time) => new() { AreaId = _areaId, Type = type, PubTime = time, EndTime = time, ServerTime = time };
        // 1001 is at minus 50 minutes, 1002 at minus 70 minutes, 1003 a day ahead and 1004 at Now.
        await Insert(Warning("1001", Now.AddMinutes(-50)), Warning("1002", Now.AddMinutes(-70)), Warning("1003", Now.AddDays(1)), Warning("1004", Now));
        var service = Get<IWeatherWarningRecordAppService>();
        Assert.Equal("1001", Assert.Single((await service.GetListAsync(new() { TyphoonType = 1 })).Items).Type);
        // Both 1001 and 1004 fall within the last hour, so type 2 alone must exclude 1001.
        Assert.Equal("1004", Assert.Single((await service.GetListAsync(new() { TyphoonType = 2, StartTime = Now.AddHours(-1), EndTime = Now })).Items).Type);
        // Expected newest first, with 1002 left out.
        Assert.Equal(["1003", "1004", "1001"], (await service.GetCurrentAsync(_areaId)).Select(x => x.Type));
        Assert.Equal("1001", (await service.TryEventAsync(_areaId, "1001")).Type);
        Assert.Equal("1003", (await service.TryEventAsync(_areaId, null)).Type);
        Assert.Equal(2, Get<InMemoryDistributedEventBus>().PublishedEvents.Count);
        SignIn(); await Assert.ThrowsAsync<AbpAuthorizationException>(() => service.TryEventAsync(_areaId, null));
    }
}
