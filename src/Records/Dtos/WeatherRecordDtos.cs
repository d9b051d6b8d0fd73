/*
 * Transfer shapes for the three record kinds and their list requests. The tide DTO holds its table
 * and hourly values as arrays while the entity keeps them as text, so mapping has to convert
 * between the two. Each list request adds optional time bounds to paging and sorting, and the
 * warning request also adds an optional type number.
 */
using Volo.Abp.Application.Dtos;

namespace Zalvotia.Ics.Weather.Records.Dtos;

public class WeatherNowRecordDto : EntityDto<Guid>
{
    public DateTime ObsTime { get; set; }
}

public class WeatherTideRecordDto : EntityDto<Guid>
{
    public Guid AreaId { get; set; }
    public DateTime ServerTime { get; set; }
    /// <summary>
    /// Rows of strings. The tests read [0][1] from a row such as ["02:10","3.1"].
    /// </summary>
    public string[][] TideTable { get; set; }
    public double[] TideHourly { get; set; }
}

public class WeatherWarningRecordDto : EntityDto<Guid>
{
    public Guid AreaId { get; set; }
    public string Type { get; set; }
    public DateTime PubTime { get; set; }
    public DateTime EndTime { get; set; }
    public DateTime ServerTime { get; set; }
}

public class WeatherNowRecordPagedAndSortedResultRequestDto : PagedAndSortedResultRequestDto
{
    public DateTime? StartTime { get; set; }
    public DateTime? EndTime { get; set; }
}

public class WeatherTideRecordRequestDto : PagedAndSortedResultRequestDto
{
    public DateTime? StartTime { get; set; }
    public DateTime? EndTime { get; set; }
}

public class WeatherWarningRecordPagedAndSortedResultRequestDto : PagedAndSortedResultRequestDto
{
    public int? TyphoonType { get; set; }
    public DateTime? StartTime { get; set; }
    public DateTime? EndTime { get; set; }
}
