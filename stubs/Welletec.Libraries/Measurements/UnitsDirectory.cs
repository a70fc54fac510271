// Stand-in for the maker's outside units-of-measurement library (namespace Welletec.Measurements):
// a small directory of measures and their units with conversion factors to the base unit.

using Welletec.Measurements.DataModels;

namespace Welletec.Measurements;

/// <summary>
/// The directory of measures and units of the process; <see cref="Instance"/> is set by <see cref="InitializeAsync"/>.
/// </summary>
public class UnitsDirectory
{
    private readonly List<Measure> _Measures;
    private readonly Dictionary<Guid, MeasurementUnit> _Units;

    private UnitsDirectory(List<Measure> measures)
    {
        _Measures = measures;
        _Units = measures.SelectMany(measure => measure.Units).ToDictionary(unit => unit.Id);
    }

    /// <summary>
    /// Gets the directory of the process (null until initialized).
    /// </summary>
    public static UnitsDirectory Instance { get; private set; }

    /// <summary>
    /// Builds the directory and makes it the process's <see cref="Instance"/>.
    /// </summary>
    public static Task InitializeAsync(CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        var mass = new Measure(new Guid("a0c8e2b4-5d1f-4e3a-9b7c-000000000001"), "Масса");
        mass.AddUnit(new Guid("a0c8e2b4-5d1f-4e3a-9b7c-000000000002"), "килограмм", "кг", 1);
        mass.AddUnit(new Guid("a0c8e2b4-5d1f-4e3a-9b7c-000000000003"), "грамм", "г", 0.001);
        mass.AddUnit(new Guid("a0c8e2b4-5d1f-4e3a-9b7c-000000000004"), "тонна", "т", 1000);
        var length = new Measure(new Guid("a0c8e2b4-5d1f-4e3a-9b7c-000000000005"), "Длина");
        length.AddUnit(new Guid("a0c8e2b4-5d1f-4e3a-9b7c-000000000006"), "метр", "м", 1);
        length.AddUnit(new Guid("a0c8e2b4-5d1f-4e3a-9b7c-000000000007"), "миллиметр", "мм", 0.001);
        Instance = new UnitsDirectory(new List<Measure> { mass, length });
        return Task.CompletedTask;
    }

    /// <summary>
    /// Finds a unit by its id (any Guid text form); null when the id is not a known unit.
    /// </summary>
    public MeasurementUnit FindUnit(string unitId)
    {
        return Guid.TryParse(unitId, out var id) && _Units.TryGetValue(id, out var unit) ? unit : null;
    }

    /// <summary>
    /// The measures with their units.
    /// </summary>
    public MeasurementsDto ToDto()
    {
        return new MeasurementsDto { Measures = _Measures.Select(measure => measure.ToDto()).ToList() };
    }
}
