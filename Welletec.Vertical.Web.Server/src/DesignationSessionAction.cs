namespace Welletec.Vertical.Web.Server;

/// <summary>
/// Действие сессии обозначений комплекта ТД.
/// </summary>
public enum DesignationSessionAction
{
    /// <summary>
    /// Присвоить обозначения и зарегистрировать их.
    /// </summary>
    AssignAndRegister,

    /// <summary>
    /// Обновить список документов, не присваивая обозначений.
    /// </summary>
    UpdateDocumentsList,

    /// <summary>
    /// Обновить список документов и зарегистрировать обозначения.
    /// </summary>
    RegisterDesignations,
}
