// Stand-in for the maker's outside units-of-measurement library (namespace Welletec.Measurements).

using Welletec.Measurements.DataModels;

namespace Welletec.Measurements;

/// <summary>
/// A measure (mass, length, ...) with its units; the first unit added is the base unit.
/// </summary>
public class Measure
{
    private readonly List<MeasurementUnit> _Units = new();

    public Measure(Guid id, string name)
    {
        Id = id;
        Name = name;
    }

    public Guid Id { get; }

    public string Name { get; }

    public IReadOnlyList<MeasurementUnit> Units => _Units;

    public MeasurementUnit BaseUnit => _Units.FirstOrDefault();

    internal void AddUnit(Guid id, string name, string symbol, double factor)
    {
        _Units.Add(new MeasurementUnit(id, name, symbol, factor, this));
    }

    public MeasureDto ToDto()
    {
        return new MeasureDto
        {
            Id = Id,
            Name = Name,
            BaseUnitId = BaseUnit?.Id ?? Guid.Empty,
            Units = _Units.Select(unit => unit.ToDto()).ToList()
        };
    }
}
