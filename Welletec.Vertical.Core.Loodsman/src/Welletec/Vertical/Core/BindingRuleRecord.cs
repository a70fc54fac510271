namespace Welletec.Vertical.Core;

/// <summary>
/// Record, содержащая информацию из базы о правилах привязки 
/// </summary>
/// <param name="Id">Идентификатор правила привязки в базе</param>
/// <param name="GroupName">Имя группы, к которой привязано правило</param>
/// <param name="ConceptName">Имя характеристики в USD-модели, для которой добавляется правило</param>
/// <param name="BindingRuleJson">Содержимое правила привязки в формате json</param>
internal record BindingRuleRecord(int Id, string GroupName, string ConceptName, string BindingRuleJson);
