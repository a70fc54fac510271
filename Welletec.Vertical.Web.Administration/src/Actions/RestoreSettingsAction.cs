/*
 * Restores component settings from a local JSON file into the application profile. Process runs
 * three reported steps in order. It reads and parses ./RestoreFiles/Settings/Settings.json, then
 * checks the session's product entry for a web server address and a database configuration.
 * Finally SaveSettingsAsync writes the file's "version" and "componentsDefinitions" values as the
 * Version and Default parameters under that database's Components node. PreCheckProcess opens the
 * same profile and returns a warning when a Components node already exists for the database. After
 * both writes succeed, SettingsSaved subscribers receive the database name.
 */
using Welletec.Common.Web;
using Welletec.Common.Web.Actions;
using Welletec.Common.Web.ActionsResults;
using Welletec.Common.Web.Client;
using Welletec.Common.Web.DataModels;
using Welletec.Common.Web.Profiles;
using Welletec.Vertical.Core;
using Welletec.Vertical.Loodsman;
using Welletec.Vertical.Web.Administration.Helpers;
using System.Text.Json.Nodes;

namespace Welletec.Vertical.Web.Administration.Actions;

/// <summary>
/// Действие с восстановлением настроек
/// </summary>
internal class RestoreSettingsAction : ActionBase, ISettingsSavedNotifier
{
    /// <summary>
    /// Путь с файлами для восстановления
    /// </summary>
    private readonly string _FilePath;

    /// <summary>
    /// Инициализация нового экземпляра класса
    /// </summary>
    public RestoreSettingsAction()
    {
        // The path is relative, so the file location depends on the process working directory;
        // Process appends Settings/Settings.json to it.
        _FilePath = "./RestoreFiles";
        // A fixed literal, so every instance of this action reports the same Id.
        Id = new Guid("D0F1C2A9-6E54-4F39-A9E1-274A98472D4D");
        Group = new RestoreActionGroup();
    }

    /// <summary>
    /// Событие сохранения настроек
    /// </summary>
    public event Action<SettingsSaveEventArgs>? SettingsSaved;

    public override Guid Id { get; }

    public override string? Name => Resources.RestoreSettingsAction;

    /// <summary>
    /// Группа действий
    /// </summary>
    public override IActionGroup? Group { get; }

    /// <summary>
    /// Запуск действия
    /// </summary>
    protected override async Task Process(CancellationToken cancellationToken)
    {
        // Each AddStep starts a new reported step, and step is reassigned for each phase. That
        // lets the catch block mark whichever step was running at the time of the failure as
        // failed.
        ActionStep step = AddStep(Resources.DownloadSettingsModelsFromFile);
        try
        {
            var settingsPath = Path.Combine(_FilePath, "Settings", "Settings.json");
            if (!File.Exists(settingsPath))
                throw new FileNotFoundException(Resources.DistributiveSettingsFileNotFound);

            var text = await File.ReadAllTextAsync(settingsPath, cancellationToken);
            // JsonNode.Parse throws on malformed JSON and returns null for the literal null, so
            // both cases end in the catch block.
            var settings = JsonNode.Parse(text);
            if (settings is null)
                throw new InvalidDataException(Resources.IncorrectFileFormat);
            step.State = TechProcessState.SuccessfullyCompleted;

            step = AddStep(Resources.ReceiveingSessionInfo);
            var session = await SessionHelper.GetSessionDescriptionAsync(Context, cancellationToken);
            // Because of the null-conditional chain, a missing session, kit or product list gives
            // null just like a missing product, and all of these end in CantGetSessionInfo.
            var loodsman = session?.ProductsKit?.Products?.FirstOrDefault(item => item.Id == Globals.LoodsmanId);
            if (loodsman is null) throw new InvalidDataException(Resources.CantGetSessionInfo);
            // The address is only checked for presence here; this method does not use it further.
            if (string.IsNullOrEmpty(loodsman.WebServer?.RemoteAddress))
                throw new InvalidOperationException(Resources.LoodsmanAddressIsEmpty);
            if (string.IsNullOrEmpty(loodsman.Database?.Configuration))
                throw new InvalidOperationException(Resources.DatabaseDoesntExists);
            step.State = TechProcessState.SuccessfullyCompleted;

            step = AddStep(Resources.ProcessingSaveSettings);
            // The database configuration string is the first profile path segment: a configuration
            // "Db1" leads to writes under Db1/Components.
            await SaveSettingsAsync(Context, settings, loodsman.Database.Configuration, cancellationToken);
            // The version is read again only for the result message; SaveSettingsAsync has already
            // rejected an empty version, so it is non-empty here.
            var version = settings["version"]?.ToString();
            step.Result.Add(string.Format(Resources.SettingsRestored, version));
            step.State = TechProcessState.SuccessfullyCompleted;
        }
        catch (Exception ex)
        {
            step.State = TechProcessState.CompletedWithError;
            step.Result = GetExceptionMessage(ex);
            // The step result carries the failure text for display, and the original exception is
            // kept as InnerException.
            throw new InvalidDataException(Resources.CantRestoreSettings, ex);
        }
    }

    protected override async Task<List<string>> PreCheckProcess(CancellationToken cancellationToken)
    {
        // A null profile counts as a pre-check failure and throws, instead of producing an empty
        // warning list.
        var profile = await Profile.OpenAsync(
            new ProfilesClient(Context.CreateHttpClient(cancellationToken)),
            VerticalEnvironment.ApplicationId,
            cancellationToken: cancellationToken) ?? throw new InvalidDataException(Resources.ActionPreCheckError);

        var session = await SessionHelper.GetSessionDescriptionAsync(Context, cancellationToken);
        var loodsman = session?.ProductsKit?.Products?.FirstOrDefault(item => item.Id == Globals.LoodsmanId);
        if (loodsman is null) throw new InvalidDataException(Resources.CantGetSessionInfo);
        if (string.IsNullOrEmpty(loodsman.Database?.Configuration))
            throw new InvalidOperationException(Resources.DatabaseDoesntExists);

        var databaseName = loodsman.Database.Configuration;
        var nodes = await profile.GetNodesAsync(new List<string> { databaseName }, cancellationToken);
        // If any node named Components exists under the database path, restoring would replace its
        // parameter values, so a single warning is returned. An empty list means there is no
        // conflict.
        if (nodes is not null && nodes.Any(item => item.Name == "Components"))
            return new List<string>() { Resources.ParamValueAlreadySet };

        return new List<string>();
    }

    /// <summary>
    /// Сохраняет настройки в рабочую среду
    /// </summary>
    private async Task SaveSettingsAsync(ActionExecutionContext actionContext, JsonNode settingsObj,
        string databaseName, CancellationToken cancellationToken)
    {
        // ToString gives the node's text, and a number such as 3 gives "3". A missing or empty
        // version stops the method before the profile is opened.
        var version = settingsObj["version"]?.ToString();
        if (string.IsNullOrEmpty(version))
            throw new InvalidDataException(Resources.SettingsVersionIsEmpty);

        // A missing componentsDefinitions key stores an empty string, and an object or array is
        // stored as its JSON text.
        var components = settingsObj["componentsDefinitions"]?.ToString() ?? string.Empty;

        var profile = await Profile.OpenAsync(
            new ProfilesClient(actionContext.CreateHttpClient(cancellationToken)),
            VerticalEnvironment.ApplicationId,
            cancellationToken: cancellationToken) ?? throw new InvalidOperationException(Resources.FailedToWriteVerticalGlobalSettings);
        try
        {
            // The definition is created with an empty value; the real value is written by the
            // SetValueAsync call that follows.
            var versionParameter = new ProfileParameterDto
            {
                Name = "Version",
                Value = string.Empty,
                ValueType = ProfileParameterValueType.String
            };
            // Version is written before Default, so if the Default write fails, Version keeps its
            // new value.
            var versionNode = await profile.EnsureParameterAsync(new List<string> { databaseName, "Components" }, versionParameter, cancellationToken);
            await versionNode.SetValueAsync(version, cancellationToken);

            var defaultParameter = new ProfileParameterDto
            {
                Name = "Default",
                Value = string.Empty,
                ValueType = ProfileParameterValueType.String
            };
            var defaultNode = await profile.EnsureParameterAsync(new List<string> { databaseName, "Components" }, defaultParameter, cancellationToken);
            await defaultNode.SetValueAsync(components, cancellationToken);
        }
        catch
        {
            // Both writes share this catch, so the caller sees one message whichever write failed.
            throw new InvalidOperationException(Resources.FailedToWriteComponents);
        }

        // This is reached only after both writes succeed; any failure above throws before
        // subscribers are notified.
        SettingsSaved?.Invoke(new SettingsSaveEventArgs(databaseName));
    }
}
