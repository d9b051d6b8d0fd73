/*
 * Connects the area and record entities to SQLite through EF Core. The module registers the
 * DbContext with a connection string from configuration and creates the schema when the
 * application initializes. Each repository class binds one entity to that context under its domain
 * interface. The module depends on the domain module.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp;
using Volo.Abp.EntityFrameworkCore;
using Volo.Abp.Modularity;
using Zalvotia.Ics.Weather.Areas;
using Zalvotia.Ics.Weather.Records;

namespace Zalvotia.Ics.Weather.EntityFrameworkCore;

[DependsOn(typeof(WeatherDomainModule))]
public class WeatherEntityFrameworkCoreModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        // Without a "Default" connection string this falls back to weather.db in the working
        // directory. The tests supply a per-test file name through a command-line setting.
        var connectionString = context.Services.GetConfiguration().GetConnectionString("Default") ?? "Data Source=weather.db";
        context.Services.AddDbContext<WeatherDbContext>(options => options.UseSqlite(connectionString));
    }

    /// <summary>
    /// EnsureCreated builds all tables from the model when the database is absent, but leaves an
    /// existing database unchanged, so a model change needs a new file.
    /// </summary>
    public override void OnApplicationInitialization(ApplicationInitializationContext context) =>
        context.ServiceProvider.GetRequiredService<WeatherDbContext>().Database.EnsureCreated();
}

public class WeatherDbContext(DbContextOptions<WeatherDbContext> options) : DbContext(options)
{
    public DbSet<WeatherArea> WeatherAreas { get; set; }
    public DbSet<WeatherNowRecord> WeatherNowRecords { get; set; }
    public DbSet<WeatherTideRecord> WeatherTideRecords { get; set; }
    public DbSet<WeatherWarningRecord> WeatherWarningRecords { get; set; }
}

public class WeatherAreaRepository(WeatherDbContext dbContext)
    : EfCoreRepository<WeatherDbContext, WeatherArea, Guid>(dbContext), IWeatherAreaRepository;

public class WeatherNowRecordRepository(WeatherDbContext dbContext)
    : EfCoreRepository<WeatherDbContext, WeatherNowRecord, Guid>(dbContext), IWeatherNowRecordRepository;

public class WeatherTideRecordRepository(WeatherDbContext dbContext)
    : EfCoreRepository<WeatherDbContext, WeatherTideRecord, Guid>(dbContext), IWeatherTideRecordRepository;

public class WeatherWarningRecordRepository(WeatherDbContext dbContext)
    : EfCoreRepository<WeatherDbContext, WeatherWarningRecord, Guid>(dbContext), IWeatherWarningRecordRepository;
