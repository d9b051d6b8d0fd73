/*
 * Holds the group name that the tests' permission names all begin with.
 */
namespace Zalvotia.Ics.Weather.Permissions;

public static class WeatherPermissions
{
    public const string GroupName = "Weather";
}
