/*
 * Defines how weather area, current-weather, tide and warning entities map to DTOs and event
 * objects. Tide records hold the tide table and hourly series as JSON text, so those two members
 * are parsed with the injected serializer during mapping. Other members map by matching names.
 */
using AutoMapper;
using Zalvotia.Ics.Weather.Areas;
using Zalvotia.Ics.Weather.Areas.Dtos;
using Zalvotia.Ics.Weather.Records;
using Zalvotia.Ics.Weather.Records.Dtos;
using Zalvotia.Ics.Weather.Records.Etos;
using System.Linq;
using Volo.Abp.Json;

namespace Zalvotia.Ics.Weather;

public class WeatherApplicationAutoMapperProfile : Profile
{
    /// <summary>
    /// mapper配置
    /// </summary>
    /// <param name="jsonSerializer"></param>
    public WeatherApplicationAutoMapperProfile(IJsonSerializer jsonSerializer)
    {
        //AreaPart
        CreateMap<WeatherArea, WeatherAreaDto>();
        // Validated against destination members, so every WeatherArea member must be mapped from
        // the input DTO or ignored.
        CreateMap<CreateUpdateWeatherAreaDto, WeatherArea>(MemberList.Destination);

        //RecordPart
        CreateMap<WeatherNowRecord, WeatherNowRecordDto>();
        CreateMap<WeatherNowRecord, WeatherNowRecordEto>();
        // Hourly data may be stored as pairs such as [[1.2,a],[1.5,b]] or as a flat list such as
        // [1.2,1.5]; for pairs only each first number is kept, giving [1.2,1.5] either way.
        CreateMap<WeatherTideRecord, WeatherTideRecordDto>().
            ForMember(x => x.TideTable, options => options.MapFrom((s, d) => jsonSerializer.Deserialize<string[][]>(s.TideTable))).
            ForMember(x => x.TideHourly, options => options.MapFrom((s, d) =>
                 s.TideHourly.IndexOf("[[") >= 0
                    ? jsonSerializer.Deserialize<double[][]>(s.TideHourly).Select(x => x[0]).ToArray()
                    : jsonSerializer.Deserialize<double[]>(s.TideHourly)));

        // The same conversion as the DTO map, so events and DTOs carry identical parsed values.
        CreateMap<WeatherTideRecord, WeatherTideRecordEto>().
            ForMember(x => x.TideTable, options => options.MapFrom((s, d) => jsonSerializer.Deserialize<string[][]>(s.TideTable))).
            ForMember(x => x.TideHourly, options => options.MapFrom((s, d) =>
                 s.TideHourly.IndexOf("[[") >= 0
                    ? jsonSerializer.Deserialize<double[][]>(s.TideHourly).Select(x => x[0]).ToArray()
                    : jsonSerializer.Deserialize<double[]>(s.TideHourly)));

        CreateMap<WeatherWarningRecord, WeatherWarningRecordDto>();
        CreateMap<WeatherWarningRecord, WeatherWarningRecordEto>();
    }
}
