namespace Welletec.Vertical.Web.Administration.Helpers;

/// <summary>
/// Источник уведомлений о сохранении технологической модели.
/// </summary>
public interface ITechModelSavedNotifier
{
    /// <summary>
    /// Возникает после сохранения модели в профиль.
    /// </summary>
    event Action<TechModelSaveEventArgs>? TechModelSaved;
}
