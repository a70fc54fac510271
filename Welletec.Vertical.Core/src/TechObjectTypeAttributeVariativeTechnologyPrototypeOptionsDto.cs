namespace Welletec.Vertical.Core;

/// <summary>
/// Опции прототипа вариативной технологии атрибута
/// </summary>
public class TechObjectTypeAttributeVariativeTechnologyPrototypeOptionsDto
{
}
