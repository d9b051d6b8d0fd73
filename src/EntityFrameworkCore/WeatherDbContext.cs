using Microsoft.EntityFrameworkCore;
using Zalvotia.Ics.Weather.Areas;
using Zalvotia.Ics.Weather.Records;

namespace Zalvotia.Ics.Weather.EntityFrameworkCore;

public class WeatherDbContext : DbContext
{
    public DbSet<WeatherArea> WeatherAreas { get; set; }
    public DbSet<WeatherNowRecord> WeatherNowRecords { get; set; }
    public DbSet<WeatherTideRecord> WeatherTideRecords { get; set; }
    public DbSet<WeatherWarningRecord> WeatherWarningRecords { get; set; }

    public WeatherDbContext(DbContextOptions<WeatherDbContext> options)
        : base(options)
    {
    }
}
