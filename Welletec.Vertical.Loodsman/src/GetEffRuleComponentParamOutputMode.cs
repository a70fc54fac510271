namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Codes of the value type and default value type of effectivity rule parameters.
/// </summary>
public enum GetEffRuleComponentParamOutputMode
{
    /// <summary>
    /// Value type: date and time.
    /// </summary>
    DateTime = 3,

    /// <summary>
    /// Default value type: the current date and time.
    /// </summary>
    DateTimeCurrent = 1
}
