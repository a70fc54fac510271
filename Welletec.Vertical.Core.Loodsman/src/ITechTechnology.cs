namespace Welletec.Vertical.Core.Loodsman
{
    /// <summary>
    /// Техобъект технологии (корень оригинальной или вариативной вариации технологии).
    /// </summary>
    internal interface ITechTechnology : ITechObject
    {
    }

    /// <summary>
    /// Любой техобъект менеджера данных может выступать корнем технологии.
    /// </summary>
    internal partial class TechObject : ITechTechnology
    {
    }
}
