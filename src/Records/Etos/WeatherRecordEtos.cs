/*
 * Event shapes for the three records, each adding nothing to the DTO it inherits.
 */
using Zalvotia.Ics.Weather.Records.Dtos;

namespace Zalvotia.Ics.Weather.Records.Etos;

public class WeatherNowRecordEto : WeatherNowRecordDto;

public class WeatherTideRecordEto : WeatherTideRecordDto;

public class WeatherWarningRecordEto : WeatherWarningRecordDto;
