/*
 * Restores saved global settings from a JSON file into the application profile, recording its
 * progress in three steps. First it reads the file and parses it as an array. Next it finds the
 * product entry with Globals.LoodsmanId in the session and checks that entry's web server address
 * and database configuration. Last it writes the array element named "documentation" under the
 * profile node for that database. Each step is added with AddStep and set to Ready when it
 * finishes.
 */
using Welletec.Common.Web.DataModels;
using Welletec.Vertical.Core;
using Welletec.Vertical.Web.Administration.Actions;
using System.Text.Json.Nodes;

namespace Welletec.Vertical.Web.Administration.Actions;


/// <summary>
/// Действие для восстановления глобальных настроек
/// </summary>
internal class RestoreGlobalSettingsAction : ActionBase
{
    /// <summary>
    /// The path is relative, so it resolves against the process's current working directory.
    /// </summary>
    private readonly string _FilePath;

    public RestoreGlobalSettingsAction()
    {
        _FilePath = "./RestoreFiles"; 
        // A fixed GUID keeps the action's identity the same between runs.
        Id = new("B3C2D1E0-4F56-7A89-BC01-2D3E4F506172");
        Group = new RestoreActionGroup();
    }

    public override Guid Id { get; }

    public override string Name => Resources.RestoreGlobalSettingsAction;

    public override IActionGroup Group { get; }

    protected override async Task Process(CancellationToken cancellationToken)
    {
        var step = AddStep(Resources.DownloadGlobalSettingsFromFile);

        try
        {
            // Читаем файл
            var url = Path.Combine(_FilePath, "GlobalSettings", "GlobalSettings.json");
            // Checking for the file first gives a resource-based message instead of the
            // framework's default one.
            if (!File.Exists(url)) 
                throw new FileNotFoundException(Resources.DistributiveGlobalSettingsFileNotFound);
            var text = await File.ReadAllTextAsync(url, cancellationToken);
            // The top level must be an array; an object, a scalar or a literal null fails here,
            // and malformed JSON throws from Parse into the catch below.
            if(JsonNode.Parse(text) is not JsonArray settingsArray)
                throw new InvalidDataException(Resources.CantReadGlobalSettingsFile);

            step.State = TechProcessState.Ready;


            step = AddStep(Resources.ReceiveingSessionInfo);

            var session = await SessionHelper.GetSessionDescriptionAsync(Context, cancellationToken);
            // Through the null-conditional chain, a missing session, kit, product list or matching
            // product all lead to the same exception.
            var loodsman = session?.ProductsKit?.Products?.FirstOrDefault(item => item.Id == Globals.LoodsmanId);
            if (loodsman == null)
                throw new InvalidDataException(Resources.CantGetSessionInfo);
            if (string.IsNullOrEmpty(loodsman.WebServer?.RemoteAddress))
                throw new InvalidOperationException(Resources.LoodsmanAddressIsEmpty);
            // The configuration value is later used as the database name that keys the profile
            // node, so it must not be empty.
            if (string.IsNullOrEmpty(loodsman.Database?.Configuration))
                throw new InvalidOperationException(Resources.DatabaseDoesntExists);
            
            step.State = TechProcessState.Ready;


            step = AddStep(Resources.SavingGlobalSettings);

            // Формируем список загруженных настроек
            var labels = settingsArray
                .Select(item => item?["displayName"]?.GetValue<string>()).ToList();

            // Сохраняем данные в текущем контексте 
            await SaveGlobalSettings(Context, settingsArray, loodsman.Database.Configuration, cancellationToken);
            // Only non-empty display names are listed, so the labels "Docs", null and "Reports"
            // give "Docs, Reports". The labels cover every array item, even though only the
            // "documentation" element is saved.
            step.Result.Add(string.Format(Resources.GlobalSettingsRestored, string.Join(", ", labels.Where(item => !string.IsNullOrEmpty(item)))));

            step.State = TechProcessState.Ready;
        }
        catch(Exception ex)
        {
            // The current step is the most recently added one, so the error marks the step that
            // failed. Cancellation is wrapped here too.
            step.State = TechProcessState.Error;
            step.Result = GetExceptionMessage(ex);
            throw new InvalidDataException(Resources.CantRestoreGlobalSettings, ex);
        }
    }

    protected override async Task<List<string>> PreCheckProcess(CancellationToken cancellationToken)
    {
        try
        {
            // Only whether the lookup succeeds matters; any exception other than NotFoundException
            // propagates.
            var node = await GetProfileParameter(["Documentation", "Parameters"], cancellationToken);
            return [Resources.ParamValueAlreadySet];
        }
        catch (NotFoundException)
        {
        }

        return [];
    }

    /// <summary>
    /// Сохраняет глобальные настройки документооборота в текущую базу
    /// </summary>
    /// <param name="actionContext">Контекст выполнения действия</param>
    /// <param name="settings">Загруженные настройки</param>
    /// <param name="databaseName">Имя базы данных</param>
    /// <param name="cancellationToken">Токен отмены</param>
    private static async Task SaveGlobalSettings(ActionExecutionContext actionContext, JsonArray settings, string databaseName, CancellationToken cancellationToken)
    {
        // A null profile is turned into an exception, so the code below always has a profile to
        // write to.
        var profile = await Welletec.Common.Web.Profiles.Profile.OpenAsync(new(actionContext.CreateHttpClient(cancellationToken)), VerticalEnvironment.ApplicationId, cancellationToken: cancellationToken)
            ?? throw new InvalidOperationException(Resources.CantSaveReportBuilderConfiguration);

        // Ищем в загруженных настройках элемент с параметрами документооборота       
        var documentSettings = settings.FirstOrDefault(item => item?["name"]?.GetValue<string>() == "documentation");
        try
        {
            // If no element is named "documentation", nothing is written and no error is raised.
            if (documentSettings != null)
            {
                var documentNode = await profile.EnsureNodeAsync([databaseName,"Documentation"], cancellationToken);
                await documentNode.WriteDocumentationParameters(documentSettings, cancellationToken);
            }
        }
        catch
        {
            // Any failure, cancellation included, becomes this single exception, which Process
            // then wraps again.
            throw new InvalidOperationException(Resources.CantSaveReportBuilderConfiguration);
        }
    }
}
