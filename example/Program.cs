/*
 * Starts the weather application on SQLite, signs the current thread in with the area read and
 * create roles, creates one area for each command-line argument, then prints the id and name of
 * each area GetAllListAsync returns. InitializeAsync has to run first, since the EF Core module
 * creates the database during initialization.
 */
using System.Security.Principal;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp;
using Volo.Abp.Modularity;
using Zalvotia.Ics.Weather;
using Zalvotia.Ics.Weather.Areas;
using Zalvotia.Ics.Weather.EntityFrameworkCore;

using var application = await AbpApplicationFactory.CreateAsync<WeatherExampleModule>();
await application.InitializeAsync();
Thread.CurrentPrincipal = new GenericPrincipal(new GenericIdentity("example"), ["Weather.WeatherArea", "Weather.WeatherArea.Create"]);
var areas = application.ServiceProvider.GetRequiredService<IWeatherAreaAppService>();
foreach (var name in args) await areas.CreateAsync(new() { Name = name });
foreach (var area in (await areas.GetAllListAsync()).Items) Console.WriteLine($"{area.Id} {area.Name}");

[DependsOn(typeof(WeatherApplicationModule), typeof(WeatherEntityFrameworkCoreModule))]
public class WeatherExampleModule : AbpModule;
