/*
 * Declares a memberless class, so its Type is all it provides.
 */
namespace Zalvotia.Ics.Weather.Localization;

public class WeatherResource;
