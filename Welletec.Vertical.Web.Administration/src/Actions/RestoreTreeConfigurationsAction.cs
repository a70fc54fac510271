/*
 * Restores tree configurations from ./RestoreFiles/TreeConfigurations/TreeConfigurations.json into
 * the application profile. Process parses the file as a JSON array and checks the session's
 * product entry for a server address and a database configuration. Then
 * SaveTreeConfigurationsAsync writes the whole array under the database's TreeConfigurations node,
 * and each phase is reported as a separate step. PreCheckProcess returns a warning when the
 * TreeConfigurations node it looks up already has child nodes. It returns an empty list when the
 * node has no children or does not exist.
 */
using Welletec.Common.Web.Actions;
using Welletec.Common.Web.ActionsResults;
using Welletec.Common.Web.Client;
using Welletec.Common.Web.DataModels;
using Welletec.Common.Web.Profiles;
using Welletec.Vertical.Core;
using Welletec.Vertical.Loodsman;
using System.Text.Json.Nodes;

namespace Welletec.Vertical.Web.Administration.Actions;

/// <summary>
/// Действие с восстановлением файлов деревьев
/// </summary>
internal class RestoreTreeConfigurationsAction : ActionBase
{
    /// <summary>
    /// Путь с файлами для восстановления
    /// </summary>
    private readonly string _FilePath;

    /// <summary>
    /// Инициализация нового экземпляра класса
    /// </summary>
    public RestoreTreeConfigurationsAction()
    {
        // The path is relative to the working directory and uses the same root folder as the
        // settings restore.
        _FilePath = "./RestoreFiles";
        Id = new Guid("7f3c1c4e-8b7c-4a1e-9d57-2e32c8f0ac91");
        Group = new RestoreActionGroup();
    }

    public override Guid Id { get; }

    public override string? Name => Resources.RestoreTreeConfigurationsAction;

    /// <summary>
    /// Группа действий
    /// </summary>
    public override IActionGroup? Group { get; }

    /// <summary>
    /// Запуск действия
    /// </summary>
    protected override async Task Process(CancellationToken cancellationToken)
    {
        // step is reassigned for each phase so that the catch block marks the step that was
        // running as failed.
        ActionStep step = AddStep(Resources.DownloadTreeConfigurationsFromFile);
        try
        {
            var treeConfigurationPath = Path.Combine(_FilePath, "TreeConfigurations", "TreeConfigurations.json");
            if (!File.Exists(treeConfigurationPath))
                throw new FileNotFoundException(Resources.DistributiveTreeConfigurationFileNotFound);

            var text = await File.ReadAllTextAsync(treeConfigurationPath, cancellationToken);
            var treeConfigurationsRoot = JsonNode.Parse(text);
            if (treeConfigurationsRoot is null)
                throw new InvalidDataException(Resources.CantReadDistributiveTreeConfigurationFile);

            // A valid JSON file whose root is an object or a plain value, not an array, is
            // rejected with the same message as a null root.
            if (treeConfigurationsRoot is not JsonArray treeConfigurations)
                throw new InvalidDataException(Resources.CantReadDistributiveTreeConfigurationFile);
            step.State = TechProcessState.SuccessfullyCompleted;

            step = AddStep(Resources.ReceiveingSessionInfo);
            var session = await SessionHelper.GetSessionDescriptionAsync(Context, cancellationToken);
            var loodsman = session?.ProductsKit?.Products?.FirstOrDefault(item => item.Id == Globals.LoodsmanId);
            if (loodsman is null) throw new InvalidDataException(Resources.CantGetSessionInfo);
            if (string.IsNullOrEmpty(loodsman.WebServer?.RemoteAddress))
                throw new InvalidOperationException(Resources.LoodsmanAddressIsEmpty);
            if (string.IsNullOrEmpty(loodsman.Database?.Configuration))
                throw new InvalidOperationException(Resources.DatabaseDoesntExists);
            step.State = TechProcessState.SuccessfullyCompleted;

            step = AddStep(Resources.ProcessingSaveTreeConfigurations);
            // Names are collected before saving and are used only for the result message. An
            // element that is null or has no displayName gives null, and GetValue<string> throws
            // if displayName is not a string.
            var presentationModelNames = treeConfigurations
                .Select(item => item?["displayName"]?.GetValue<string>())
                .ToList();
            await SaveTreeConfigurationsAsync(Context, treeConfigurations, loodsman.Database.Configuration, cancellationToken);
            // Empty and null names are left out: names ["A", null, "B"] give "A, B".
            step.Result.Add(string.Format(Resources.PresentationModelsRestored,
                string.Join(", ", presentationModelNames.Where(item => !string.IsNullOrEmpty(item)))));
            step.State = TechProcessState.SuccessfullyCompleted;

            treeConfigurations = null;
            presentationModelNames = null;
        }
        catch (Exception ex)
        {
            step.State = TechProcessState.CompletedWithError;
            step.Result = GetExceptionMessage(ex);
            throw new InvalidDataException(Resources.CantRestoreSettings, ex);
        }
    }

    protected override async Task<List<string>> PreCheckProcess(CancellationToken cancellationToken)
    {
        try
        {
            // This looks up the TreeConfigurations node; if the node does not exist, the
            // NotFoundException caught below leads to no warnings.
            var treeConfigurationsNode = await GetProfileNode(["TreeConfigurations"],
            false, cancellationToken);

            // The pattern { } matches any non-null result, so a null child list and an empty one
            // both mean there are no existing configurations.
            if (await treeConfigurationsNode.ChildNodes.GetAllAsync(cancellationToken) is not { } treeConfigurationsList
                || !treeConfigurationsList.Any())
                return new List<string>();
            else
                return new List<string>() { Resources.ParamValueAlreadySet };
        }
        catch (NotFoundException)
        {
            // A missing node means there is nothing to overwrite, so no warnings are returned.
            return [];
        }
    }

    /// <summary>
    /// Сохраняет конфигурации деревьев в рабочую среду
    /// </summary>
    private static async Task SaveTreeConfigurationsAsync(ActionExecutionContext actionContext, JsonArray treeConfigurations,
        string databaseName, CancellationToken cancellationToken)
    {
        var profile = await Profile.OpenAsync(
            new ProfilesClient(actionContext.CreateHttpClient(cancellationToken)),
            VerticalEnvironment.ApplicationId,
            cancellationToken: cancellationToken) ?? throw new InvalidOperationException(Resources.FailedToWriteTreeConfigurations);
        try
        {
            // EnsureNodeAsync provides the database/TreeConfigurations node, such as
            // Db1/TreeConfigurations, and the whole array is written to it in one call.
            var setupNamesNode = await profile.EnsureNodeAsync([databaseName, "TreeConfigurations"], cancellationToken);
            await setupNamesNode.WriteTreeConfigurationsJsonAsync(treeConfigurations, cancellationToken);
        }
        catch
        {
            // A failure to locate the node or to write it gives the same message as a failure to
            // open the profile.
            throw new InvalidOperationException(Resources.FailedToWriteTreeConfigurations);
        }
    }
}
