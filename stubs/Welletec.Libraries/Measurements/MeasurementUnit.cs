// Stand-in for the maker's outside units-of-measurement library (namespace Welletec.Measurements).

using Welletec.Measurements.DataModels;

namespace Welletec.Measurements;

/// <summary>
/// A unit of a measure: one unit equals <see cref="Factor"/> base units.
/// </summary>
public class MeasurementUnit
{
    public MeasurementUnit(Guid id, string name, string symbol, double factor, Measure measure)
    {
        Id = id;
        Name = name;
        Symbol = symbol;
        Factor = factor;
        Measure = measure;
    }

    public Guid Id { get; }

    public string Name { get; }

    public string Symbol { get; }

    public double Factor { get; }

    public Measure Measure { get; }

    /// <summary>
    /// Converts a value in this unit to the base unit (toBase) or a value in the base unit to this unit.
    /// </summary>
    public double Convert(double value, bool toBase)
    {
        return toBase ? value * Factor : value / Factor;
    }

    public MeasurementUnitDto ToDto()
    {
        return new MeasurementUnitDto { Id = Id, Name = Name, Symbol = Symbol, Factor = Factor };
    }
}
