using System;
using Volo.Abp.EntityFrameworkCore;
using Zalvotia.Ics.Weather.Areas;
using Zalvotia.Ics.Weather.Records;

namespace Zalvotia.Ics.Weather.EntityFrameworkCore;

public class WeatherAreaRepository(WeatherDbContext dbContext)
    : EfCoreRepository<WeatherDbContext, WeatherArea, Guid>(dbContext), IWeatherAreaRepository;

public class WeatherNowRecordRepository(WeatherDbContext dbContext)
    : EfCoreRepository<WeatherDbContext, WeatherNowRecord, Guid>(dbContext), IWeatherNowRecordRepository;

public class WeatherTideRecordRepository(WeatherDbContext dbContext)
    : EfCoreRepository<WeatherDbContext, WeatherTideRecord, Guid>(dbContext), IWeatherTideRecordRepository;

public class WeatherWarningRecordRepository(WeatherDbContext dbContext)
    : EfCoreRepository<WeatherDbContext, WeatherWarningRecord, Guid>(dbContext), IWeatherWarningRecordRepository;
