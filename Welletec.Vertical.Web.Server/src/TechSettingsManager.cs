/*
 * Writes settings into the product profile under per-database nodes. SaveSettingsAsync first
 * accepts only a version equal to GlobalSettingsVersions.Current. It then writes the Components
 * parameters, replaces the PresentationModels and TreeConfigurations children, and finally writes
 * the documentation group if present. Each stage is logged on failure and rethrown as
 * InvalidOperationException, so stages already finished stay written. SavePresentationModelsAsync
 * rewrites only the presentation models, in a profile opened for a given user id.
 * WritePresentationModels and WriteTreeConfigurations clear a node and rebuild its children.
 */
using System.Text.Json;
using System.Text.Json.Nodes;
using Welletec.Common.Web;
using Welletec.Common.Web.Client;
using Welletec.Common.Web.DataModels;
using Welletec.Common.Web.Profiles;
using Welletec.Common.Web.ProfileSchemas;
using Welletec.Vertical.Web.Services;

namespace Welletec.Vertical.Web.Server;

//класс для записи глобальных настроек
public class TechSettingsManager
{
    private readonly ProfilesClient _ProfilesClient;
    private readonly ILogger<TechSettingsManager> _Logger;

    public TechSettingsManager(ProfilesClient profilesClient, ILogger<TechSettingsManager> logger)
    {
        _ProfilesClient = profilesClient;
        _Logger = logger;
    }

    //метод, записывающий глобальные настройки
    public async Task SaveSettingsAsync(JsonNode settingsObj, string databaseName, CancellationToken cancellationToken)
    {
        // A missing "version" key yields null, which the check below treats as unparsed.
        var version = settingsObj["version"]?.ToString();
        //проверяем наличие ошибок с версией переданных настроек
        VersionInfo v = default;
        // TryParse runs only on a non-empty string. Otherwise v keeps its default value and
        // isParsed is false.
        var isParsed = !string.IsNullOrEmpty(version) && VersionInfo.TryParse(version, out v);
        if (isParsed)
        {
            // A parsed version that differs from Current under CompareTo with argument 2 is
            // rejected with the "needs update" message before the exact check is reached.
            if (GlobalSettingsVersions.Current.CompareTo(v, 2) != 0)
            {
                _Logger.LogError("Настройки нуждаются в обновлении");
                throw new InvalidOperationException(Resources.GlobalSettingsNeedsToBeUpdated);
            }
        }

        // Even when the CompareTo test passes, only an exact match with Current gets through; a
        // missing or unparsable version also fails here.
        if (!isParsed || !v.Equals(GlobalSettingsVersions.Current))
        {
            _Logger.LogError("Переданная версия не совпадает с текущей версией глобальных настроек");
            throw new InvalidOperationException(Resources.ThisVersionNotEqualCurrentGlobalSettingsVersion);
        }

        //записываем описание компонентов
        var componentsDefinitions = settingsObj["componentsDefinitions"]?.ToString() ?? string.Empty;
        //записываем описания моделей представления
        var presentationModels = settingsObj["presentationModels"]?.AsArray() ?? new JsonArray();
        //записываем конфигурации дерева-таблицы
        var treeConfigurations = settingsObj["treeConfigurations"]?.AsArray() ?? new JsonArray();
        // Opened with a null user id, unlike SavePresentationModelsAsync, which passes the
        // caller's userId.
        var profile = await Profile.OpenAsync(_ProfilesClient, VerticalEnvironment.ApplicationId, null, cancellationToken);
        if (profile == null)
        {
            _Logger.LogError("Не удалось открыть профиль продукта");
            throw new InvalidOperationException(Resources.FailedToWriteVerticalGlobalSettings);
        }
        // Both parameters live under [databaseName, "Components"]. EnsureParameterAsync returns
        // the parameter, whether it already existed or was just created, and SetValueAsync then
        // overwrites its value. componentsDefinitions is the node's JSON text, or an empty string
        // when the key is absent.
        try
        {
            //каждый параметр записываем по пути {название базы}/Components/{название параметра}
            await (await profile.EnsureParameterAsync([databaseName, "Components"], new ProfileParameterDto { Name = "Version", Value = string.Empty, ValueType = ProfileParameterValueType.String }, cancellationToken))
                .SetValueAsync(version, cancellationToken);
            await (await profile.EnsureParameterAsync([databaseName, "Components"], new ProfileParameterDto { Name = "Default", Value = string.Empty, ValueType = ProfileParameterValueType.String }, cancellationToken))
                .SetValueAsync(componentsDefinitions, cancellationToken);
        }
        catch (Exception ex)
        {
            _Logger.LogError(ex, "Не удалось записать описание компонентов ВЕРТИКАЛЬ в профиль");
            throw new InvalidOperationException(Resources.FailedToWriteVerticalGlobalSettings);
        }

        try
        {
            // Ensures the node exists before WritePresentationModels clears its children and
            // rebuilds them.
            var presentationModelsNode = await profile.EnsureNodeAsync([databaseName, "PresentationModels"], cancellationToken);
            //десериализуем переданные описания моделей представления
            var models = presentationModels.Deserialize<List<PresentationModelDto>>() ?? [];
            //записываем описания моделей представления
            await WritePresentationModels(presentationModelsNode, models, cancellationToken);
        }
        catch (Exception ex)
        {
            _Logger.LogError(ex, "Не удалось записать описание моделей представления ВЕРТИКАЛЬ в профиль");
            throw new InvalidOperationException(Resources.FailedToWriteVerticalGlobalSettings);
        }
        try
        {
            // Same pattern as the presentation models: an absent "treeConfigurations" key clears
            // the stored configurations.
            var treeConfigurationsNodes = await profile.EnsureNodeAsync([databaseName, "TreeConfigurations"], cancellationToken);
            //десериализуем переданные конфигурации дерева-таблицы
            var configurations = treeConfigurations.Deserialize<List<TreeConfigurationDto>>() ?? [];
            //записываем конфигурации дерева-таблицы
            await WriteTreeConfigurations(treeConfigurationsNodes, configurations, cancellationToken);
        }
        catch (Exception ex)
        {
            _Logger.LogError(ex, "Не удалось записать конфигурации дерева-таблицы ВЕРТИКАЛЬ в профиль");
            throw new InvalidOperationException(Resources.FailedToWriteVerticalGlobalSettings);
        }

        //десериализуем глобальные параметры
        var globalParameters = settingsObj["globalParameters"]?.AsArray() ?? new JsonArray();
        // This deserialization sits outside any try block, so a mismatched shape throws directly
        // and is not wrapped in InvalidOperationException.
        var dto = globalParameters.Deserialize<List<GlobalParametersGroupDto>>() ?? [];
        //отдельно записываем настройки документации, так как в схеме создали такие настройки
        var docGroup = dto.FirstOrDefault(i => i.Name == "documentation");
        // Only a group named exactly "documentation" (case-sensitive) is written, and only the
        // first such group; all other groups are ignored.
        if (docGroup != null)
        {
            try
            {
                var node = await profile.EnsureNodeAsync([databaseName, "Documentation"], cancellationToken);
                // Stored as a single string parameter named "Parameters" under [databaseName,
                // "Documentation"].
                var parameter = await node.Parameters.EnsureAsync(new() { Name = nameof(GlobalParametersGroupDto.Parameters), Value = string.Empty, ValueType = ProfileParameterValueType.String }, cancellationToken);
                // Round-tripping through DocumentationParametersDto keeps only the properties that
                // type declares. Extra JSON members are dropped by the default deserializer before
                // the value is saved.
                var docSettingsObj = docGroup.Parameters.Deserialize<DocumentationParametersDto>() ?? new();
                await parameter.SetValueAsync(JsonSerializer.Serialize(docSettingsObj), cancellationToken);
            }
            catch (Exception ex)
            {
                _Logger.LogError(ex, "Не удалось записать настройки документации в профиль.");
                throw new InvalidOperationException(Resources.FailedToWriteVerticalGlobalSettings);
            }
        }
    }

    //метод, записывающий параметры моделей представления
    public async Task SavePresentationModelsAsync(List<PresentationModelDto> presentationModels, string databaseName, Guid? userId, CancellationToken cancellationToken)
    {

        // A null userId opens the profile the same way SaveSettingsAsync does.
        var profile = await Profile.OpenAsync(_ProfilesClient, VerticalEnvironment.ApplicationId, userId, cancellationToken);
        if (profile == null)
        {
            _Logger.LogError("Не удалось открыть профиль продукта");
            throw new InvalidOperationException(Resources.FailedToWriteVerticalGlobalSettings);
        }
        try
        {
            // Unlike SaveSettingsAsync, the version is not checked and nothing other than
            // presentation models is touched.
            var presentationModelsNode = await profile.EnsureNodeAsync([databaseName, "PresentationModels"], cancellationToken);
            await WritePresentationModels(presentationModelsNode, presentationModels, cancellationToken);
        }
        catch (Exception ex)
        {
            _Logger.LogError(ex, "Не удалось записать описание моделей представления ВЕРТИКАЛЬ в профиль");
            throw new InvalidOperationException(Resources.FailedToWriteVerticalGlobalSettings);
        }
    }

    //метод, записывающий описания моделей представления
    public async Task WritePresentationModels(ProfileNode node, List<PresentationModelDto> models, CancellationToken cancellationToken)
    {
        //очищаем ноду от имеющихся элементов
        await node.ChildNodes.ClearAsync(cancellationToken);
        //добавялем каждую модель в ноду
        foreach (var model in models)
        {
            // Because the children were just cleared, each model gets a fresh child node named by
            // model.Name.
            var modelNode = await node.ChildNodes.AddAsync(model.Name, cancellationToken);
            //в метаданных записываем параметры модели
            await modelNode.Parameters.AddAsync(new() { Name = nameof(model.Id), Value = model.Id, ValueType = ProfileParameterValueType.String }, cancellationToken);
            // Parameter names come from nameof, so renaming a DTO property changes the stored
            // name.
            await modelNode.Parameters.AddAsync(new() { Name = nameof(model.DisplayName), Value = model.DisplayName, ValueType = ProfileParameterValueType.String }, cancellationToken);
            await modelNode.Parameters.AddAsync(new() { Name = nameof(model.Description), Value = model.Description, ValueType = ProfileParameterValueType.String }, cancellationToken);
            // Booleans are stored as "1" or "0" with Int value type.
            await modelNode.Parameters.AddAsync(new() { Name = "IsSystem", Value = model.IsSystem ? "1" : "0", ValueType = ProfileParameterValueType.Int }, cancellationToken);
            await modelNode.Parameters.AddAsync(new() { Name = "IsVisible", Value = model.IsVisible ? "1" : "0", ValueType = ProfileParameterValueType.Int }, cancellationToken);
            //записываем параметры моделей в том виде, в котором они были получены
            await modelNode.Parameters.AddAsync(new() { Name = "Items", Value = JsonSerializer.Serialize(model.Items), ValueType = ProfileParameterValueType.String }, cancellationToken);
        }
    }

    //метод, записывающий конфигурации дерева-таблицы
    public async Task WriteTreeConfigurations(ProfileNode node, List<TreeConfigurationDto> configurations, CancellationToken cancellationToken)
    {
        //очищаем ноду от имеющихся элементов
        await node.ChildNodes.ClearAsync(cancellationToken);
        //добавялем каждую модель в ноду
        foreach (var configuration in configurations)
        {
            // Each configuration gets a fresh child named by configuration.Name. Unlike
            // presentation models, Name is also stored as a parameter.
            var modelNode = await node.ChildNodes.AddAsync(configuration.Name, cancellationToken);
            //в метаданных записываем данные из объекта
            await modelNode.Parameters.AddAsync(new() { Name = nameof(configuration.Id), Value = configuration.Id, ValueType = ProfileParameterValueType.String }, cancellationToken);
            await modelNode.Parameters.AddAsync(new() { Name = nameof(configuration.Name), Value = configuration.Name, ValueType = ProfileParameterValueType.String }, cancellationToken);
            await modelNode.Parameters.AddAsync(new() { Name = nameof(configuration.DisplayName), Value = configuration.DisplayName, ValueType = ProfileParameterValueType.String }, cancellationToken);
            // Columns and Permissions are stored as JSON strings, so readers must deserialize them
            // again.
            await modelNode.Parameters.AddAsync(new() { Name = nameof(configuration.Columns), Value = JsonSerializer.Serialize(configuration.Columns), ValueType = ProfileParameterValueType.String }, cancellationToken);
            await modelNode.Parameters.AddAsync(new() { Name = nameof(configuration.Permissions), Value = JsonSerializer.Serialize(configuration.Permissions), ValueType = ProfileParameterValueType.String }, cancellationToken);
        }
    }
}
