namespace Welletec.Vertical.Web.Administration.Helpers;

/// <summary>
/// Источник уведомлений о сохранении настроек.
/// </summary>
public interface ISettingsSavedNotifier
{
    /// <summary>
    /// Возникает после сохранения настроек в профиль.
    /// </summary>
    event Action<SettingsSaveEventArgs>? SettingsSaved;
}
