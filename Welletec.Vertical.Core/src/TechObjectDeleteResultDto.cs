/*
 * Holds an optional object, a deleted flag, and error messages that start empty.
 */
namespace Welletec.Vertical.Core;

public class TechObjectDeleteResultDto
{
    public TechObjectDto? Object { get; set; }

    public bool WasDelete { get; set; }

    public List<string> ErrorsMessages { get; set; } = [];
}
