// Stand-in for the maker's outside units-of-measurement library (namespace Welletec.Measurements.DataModels).

using System.Text.Json.Serialization;

namespace Welletec.Measurements.DataModels;

/// <summary>
/// The units directory: the measures with their units.
/// </summary>
public class MeasurementsDto
{
    [JsonPropertyName("measures")]
    public List<MeasureDto> Measures { get; set; } = new();
}

/// <summary>
/// A measure with its base unit and units.
/// </summary>
public class MeasureDto
{
    [JsonPropertyName("id")]
    public Guid Id { get; set; }

    [JsonPropertyName("name")]
    public string Name { get; set; }

    [JsonPropertyName("baseUnitId")]
    public Guid BaseUnitId { get; set; }

    [JsonPropertyName("units")]
    public List<MeasurementUnitDto> Units { get; set; } = new();
}

/// <summary>
/// A unit: one unit equals Factor base units.
/// </summary>
public class MeasurementUnitDto
{
    [JsonPropertyName("id")]
    public Guid Id { get; set; }

    [JsonPropertyName("name")]
    public string Name { get; set; }

    [JsonPropertyName("symbol")]
    public string Symbol { get; set; }

    [JsonPropertyName("factor")]
    public double Factor { get; set; }
}
