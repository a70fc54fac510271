/*
 * Serves HTTP endpoints that read and write application settings kept in a hierarchical profile
 * tree, where every path starts with the database name taken from the request. Global reads open
 * the profile with no user id, while user reads and writes open it with the caller's id. Both walk
 * child nodes under the database node, such as PresentationModels, TreeConfigurations and
 * RecentTechnologies. Private readers turn each child node's typed parameters into DTOs and skip
 * any child that lacks a required parameter. Writes go through the settings manager or
 * WriteRecentTechnologies, and a successful global save broadcasts a change notification to
 * connected clients.
 */
using Welletec.Common.Web.Client;
using Welletec.Common.Web.DataModels;
using Welletec.Common.Web.Profiles;
using Welletec.Common.Web.Swagger;
using Welletec.Vertical.Core;
using Welletec.Vertical.Core.DataModels;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Welletec.Vertical.Web.Server;

/// <summary>
/// Контроллер работы с настройками.
/// </summary>
[ApiController]
[Route("/api/configuration")]
[SwaggerTag("Configuration")]
internal class ConfigurationController : ControllerBase
{
    #region Поля

    /// <summary>
    /// Used by every endpoint that opens a profile through Profile.OpenAsync, both with a null user
    /// id for global settings and with the caller's id for user settings.
    /// </summary>
    private readonly ProfilesClient _ProfilesClient;
    /// <summary>
    /// Performs the global save and writes user presentation models and tree configurations, so the
    /// storage format of those two lists is decided there rather than in this controller.
    /// </summary>
    private readonly TechSettingsManager _SettingsManager;
    /// <summary>
    /// Used only after a successful global save, to tell clients that the settings of one database
    /// changed.
    /// </summary>
    private readonly ClientsNotificationService _MessageService;
    /// <summary>
    /// Receives the details of profile read and write failures; most endpoints then return a
    /// ProblemDetails body that carries only a resource message.
    /// </summary>
    private readonly ILogger<ConfigurationController> _Logger;
    /// <summary>
    /// Read only for ContentRootPath, which is the base of the plugin directory scan.
    /// </summary>
    private readonly IWebHostEnvironment _Environment;
    /// <summary>
    /// Not used directly by the endpoints; it is handed to the documentation parameter conversion
    /// in Convert.
    /// </summary>
    private readonly ITechDataRepository _Repository;

    #endregion

    #region Конструктор

    /// <summary>
    /// Конструктор.
    /// </summary>
    /// <param name="profilesClient">Клиент для доступа к профилям пользователей.</param>
    /// <param name="messageService">Сервис рассылки сообщений клиентам.</param>
    /// <param name="logger">Журнал событий</param>
    /// <param name="settingsManager">Менеджер работы с настройками</param>
    /// <param name="environment">Сведения о среде размещения веб-приложения</param>
    /// <param name="repository">Репозиторий данных Вертикали</param>
    public ConfigurationController(
        ProfilesClient profilesClient,
        ClientsNotificationService messageService,
        ILogger<ConfigurationController> logger,
        TechSettingsManager settingsManager,
        IWebHostEnvironment environment,
        ITechDataRepository repository)
    {
        // Controllers are created per request with these services resolved from dependency
        // injection, so the fields hold no state between requests.
        _ProfilesClient = profilesClient;
        _MessageService = messageService;
        _Logger = logger;
        _SettingsManager = settingsManager;
        _Environment = environment;
        _Repository = repository;
    }

    #endregion

    #region Методы

    /// <summary>
    /// Получить настройки приложения
    /// </summary>
    /// <remarks>
    /// Получение настроек для работы приложения.<br/>
    /// Выдается JSON описывающий настройки в формате приложения:<br/>
    ///{<br/>
    ///    "shared": {<br/>
    ///        "fields": {<br/>
    ///              "colorPrimary": "#ececec"<br/>
    ///        }<br/>
    ///    },<br/>
    ///    "deleted": {<br/>
    ///        "fields": {<br/>
    ///              "colorAccent": "#f59e0b"<br/>
    ///        }<br/>
    ///    }<br/>
    ///}
    /// </remarks>
    /// <param name="cancellationToken">Токен отмены.</param>
    /// <returns>Настройки приложения</returns>
    /// <response code = "200" > Успешная операция. Получен JSON описывающий настройки. </response>
    /// <response code = "500" > Ошибка в процессе выполнения запроса. В теле ответа сведения об ошибке</response>
    [HttpPost("global/settings/get-all")]
    [Consumes("application/json")]
    [Produces("text/plain")]
    [ProducesResponseType(200)]
    [ProducesResponseType(typeof(ProblemDetails), 404)]
    [Authorize]
    public async Task<ActionResult<string>> GetGlobalSettings(CancellationToken cancellationToken)
    {
        // The database name is the first segment of every profile path below, so settings of
        // different databases live in separate branches of the same profile.
        var settingsDbName = HttpContext.GetDatabaseName();

        // Получаем профиль, чтобы прочитать настройки
        var verticalProduct = await Profile.OpenAsync(_ProfilesClient, VerticalEnvironment.ApplicationId, null, cancellationToken);
        // A null user id opens the shared product profile, so every global value below comes from
        // that profile, not from a user profile.
        if (verticalProduct == null)
        {
            _Logger.LogError("Не удалось получить профиль продукта");
            // Each failure in this method returns 404 with a resource message, including failures
            // to parse stored data, and the exception detail goes only to the log.
            return Problem(Resources.FailedToGetGlobalSettings, null, 404);
        }

        // Получаем параметр с базовыми настройками
        var defaultSettingsParameter = await verticalProduct.GetParameterAsync(
            new List<string>() { settingsDbName, "Components", "Default" },
            cancellationToken);
        // The default component definitions are required; without them there is no
        // componentsDefinitions section to return, so the request ends here.
        if (defaultSettingsParameter == null)
        {
            _Logger.LogError("Не удалось получить описание настроек из профиля");
            return Problem(Resources.FailedToGetDefaultSettings, null, 404);
        }

        string componentsDefinitions;
        try
        {
            // The stored string is later placed into the response as is, not serialized, so it
            // must already be JSON text for the response to parse on the client.
            componentsDefinitions = defaultSettingsParameter.GetValueAs<string>();
        }
        catch (Exception ex)
        {
            _Logger.LogError(ex, "Не удалось прочитать описание компонентов ВЕРТИКАЛЬ из профиля");
            return Problem(Resources.FailedToReadGlobalSettings, null, 404);
        }

        // Получаем ветку с описанием масеек представлений
        var presentationModelsNode = await verticalProduct.GetNodeAsync(
            new List<string>() { settingsDbName, "PresentationModels" },
            cancellationToken);
        // Unlike tree configurations and documentation parameters, the presentation models branch
        // must exist for a global read to succeed.
        if (presentationModelsNode == null)
        {
            _Logger.LogError("Не удалось прочитать описание моделей представления ВЕРТИКАЛЬ из профиля");
            return Problem(Resources.FailedToGetDefaultPresentationModels, null, 404);
        }

        // Получаем модели представления
        List<PresentationModelDto> presentationModels;
        try
        {
            // ReadPresentationModels skips malformed nodes silently, but an exception from it, for
            // example invalid JSON in an Items parameter, fails the whole request.
            presentationModels = await ReadPresentationModels(presentationModelsNode, cancellationToken);
        }
        catch (Exception ex)
        {
            _Logger.LogError(ex, "Не удалось прочитать описание моделей представления Вертикали из профиля");
            return Problem(Resources.FailedToReadPresentationModels, null, 404);
        }

        // Получаем ветку с описанием конфигураций дерева таблицы
        var treeConfigurationsNode = await verticalProduct.GetNodeAsync(
            new List<string>() { settingsDbName, "TreeConfigurations" },
            cancellationToken);

        // Получаем конфигурации дерева таблицы
        var treeConfigurations = new List<TreeConfigurationDto>();
        // A missing TreeConfigurations branch is allowed and yields an empty array; a branch that
        // exists but fails to parse still fails the request.
        if (treeConfigurationsNode != null)
        {
            try
            {
                treeConfigurations = await ReadTreeConfigurations(treeConfigurationsNode, cancellationToken);
            }
            catch (Exception ex)
            {
                _Logger.LogError(ex, "Не удалось прочитать конфигурации дерева таблицы Вертикали из профиля");
                return Problem(Resources.FailedToReadVerticalGlobalSettings, null, 404);
            }
        }

        // Глобальные параметры
        var globalParamGroups = new List<GlobalParametersGroupDto>();
        // Глобальные параметры документации
        var docGroup = new GlobalParametersGroupDto()
        {
            Name = "documentation",
            DisplayName = Resources.DocumentationParameters,
        };
        // Starts as an empty object so the documentation group is always present in
        // globalParameters, even when the profile has no Documentation branch.
        var documentationParameters = new DocumentationParametersExDto();
        var documentationParametersNode = await verticalProduct.GetNodeAsync(
            new List<string>() { settingsDbName, "Documentation" },
            cancellationToken);
        if (documentationParametersNode != null)
        {
            try
            {
                // Reading is done in two steps: the helper reads the stored parameters, and
                // Convert resolves each rule's parameters against the repository.
                var dmPar = await DocumentationParametersHelper.ReadDocumentationParameters(documentationParametersNode, cancellationToken);
                documentationParameters = await Convert(dmPar, cancellationToken);
            }
            catch (Exception dse)
            {
                _Logger.LogError(dse, "Не удалось прочитать параметры документации из профиля.");
                return Problem(Resources.FailedToReadVerticalGlobalSettings, null, 404);
            }
        }
        // The group's Parameters property holds the documentation object as a JSON string, so the
        // client receives it as a nested encoded string rather than as an object.
        docGroup.Parameters = JsonSerializer.Serialize(documentationParameters);
        globalParamGroups.Add(docGroup);

        // Версия компонентов
        var version = GlobalSettingsVersions.Release24Version.ToString("{Major}.{Minor}.{ServicePack}.{Build}");
        // Версия настроек компонентов
        var versionParameter = await verticalProduct.GetParameterAsync(new List<string>() { settingsDbName, "Components", "Version" }, cancellationToken);
        // A stored Components/Version value replaces the built-in version text, which is used only
        // when that parameter is absent.
        if (versionParameter != null)
            version = versionParameter.GetValueAs<string>();

        // Формируем ответ
        var resultString = $"{{" +
                 $"\n                      \"componentsDefinitions\": {componentsDefinitions}," +
                 $"\n                      \"presentationModels\": {JsonSerializer.Serialize(presentationModels)}," +
                 $"\n                      \"treeConfigurations\": {JsonSerializer.Serialize(treeConfigurations)}," +
                 $"\n                      \"globalParameters\": {JsonSerializer.Serialize(globalParamGroups)}," +
                 $"\n                      \"version\": \"{version}\"" +
                 $"\n                    }}" +
                 $"";


        // Возвращаем результат
        return Ok(resultString);
    }
    /// <summary>
    /// Записать глобальные настройки приложения.
    /// </summary>
    /// <param name="data">Данные о записываемых настройках.</param>
    /// <param name="cancellationToken">Объект отмены операции.</param>
    [HttpPost("global/settings/update")]
    [Consumes("text/plain")]
    [Produces("application/json")]
    [ProducesResponseType(204)]
    [Authorize]
    [AuthorizeAdminAttribute]
    public async Task<ActionResult> UpdateGlobalSettings(
        [FromBody] string data,
        CancellationToken cancellationToken)
    {
        // The database name decides which branch of the global profile the settings manager
        // writes.
        var settingsDbName = HttpContext.GetDatabaseName();

        // JsonNode.Parse returns null for the JSON literal null, which is rejected below with 400.
        var element = JsonNode.Parse(data);
        if (element == null)
        {
            
            return Problem(Resources.FailedToParseApplicationSettings, null, 400);
        }

        try
        {
            // The whole parsed document is handed to the settings manager; any exception from it
            // becomes a 500 whose detail is the exception message.
            await _SettingsManager.SaveSettingsAsync(element, settingsDbName, cancellationToken);
        }
        catch (Exception exc)
        {
            return Problem(exc.Message, null, 500);
        }

        // Отправляем уведомление об изменении глобальных настроек
        await _MessageService.SendMessage(new ServerMessageDto(null, ServerMessageType.GlobalSettingsChanged, settingsDbName), cancellationToken);

        // 204 with no body signals success; clients learn about the new settings from the
        // notification or by reading them again.
        return NoContent();
    }

    /// <summary>
    /// Получить настройки пользователя
    /// </summary>
    /// <param name="cancellationToken">Токен отмены.</param>
    /// <returns>Настройки пользователя</returns>
    /// <response code = "200" > Успешная операция. Получен JSON описывающий настойки. </response>
    /// <response code = "500" > Ошибка в процессе выполнения запроса. В теле ответа сведения об ошибке</response>
    [HttpPost("user/settings/get-all")]
    [Consumes("application/json")]
    [Produces("text/plain")]
    [ProducesResponseType(200)]
    [Authorize]
    public async Task<ActionResult<string>> GetUserSettings(CancellationToken cancellationToken)
    {
        // Both the database name and the user id come from the request context, so each user has
        // separate settings per database.
        var settingsDbName = HttpContext.GetDatabaseName();
        var userId = HttpContext.GetUserId();

        // Получаем профиль, чтобы прочитать настройки
        var verticalProduct = await Profile.OpenAsync(_ProfilesClient, VerticalEnvironment.ApplicationId, userId, cancellationToken);
        if (verticalProduct == null)
        {
            _Logger.LogError("Не удалось открыть профиль продукта");
            return Problem(Resources.FailedToGetUserSettings, null, 404);
        }

        // Получаем ветку с описанием масеек представлений
        List<PresentationModelDto> presentationModels = new();
        // Every section below starts with an empty default, so a missing branch or a read error
        // still yields a valid response field.
        var presentationModelsNode = await verticalProduct.GetNodeAsync(
            new List<string>() { settingsDbName, "PresentationModels" },
            cancellationToken);
        if (presentationModelsNode != null)
        {
            try
            {
                // A read error here is logged and the empty list is kept, so the user still gets
                // the rest of the settings.
                presentationModels = await ReadPresentationModels(presentationModelsNode, cancellationToken);
            }
            catch(Exception exc)
            {
                _Logger.LogError(exc, "Не удалось прочитать описание моделей представления пользователя из профиля");
            }
        }

        // Получаем ветку с последними технологиями
        List<RecentElementDto> recentTechnologies = new();
        var recentTechnologiesNode = await verticalProduct.GetNodeAsync(
            new List<string>() { settingsDbName, "RecentTechnologies" },
            cancellationToken);
        if (recentTechnologiesNode != null)
        {
            try
            {
                // ReadRecentTechnologies returns the entries ordered by their numeric node names,
                // which keeps the order in which they were last written.
                recentTechnologies = await ReadRecentTechnologies(recentTechnologiesNode, cancellationToken);
            }
            catch(Exception exc)
            {
                _Logger.LogError(exc, "Не удалось прочитать описание последних технологий пользователя из профиля");
            }
        }

        // Получаем ветку с описанием параметров пользователя
        var parameters = string.Empty;
        var parametersParameter = await verticalProduct.GetParameterAsync(new List<string>() { settingsDbName, "Parameters" }, cancellationToken);
        if (parametersParameter != null)
        {
            try
            {
                // The stored value is an arbitrary string; it is serialized below as a JSON
                // string, so the client gets back exactly the text sent in the parameters field.
                parameters = parametersParameter.GetValueAs<string>();
            }
            catch(Exception exc)
            {
                _Logger.LogError(exc, "Не удалось прочитать описание параметров пользователя из профиля");
            }
        }

        // Получаем прараметр с базовой моделью представления
        var defaultPresentationModel = string.Empty;
        var defaultPresentationModelParameter = await verticalProduct.GetParameterAsync(new List<string>() { settingsDbName, "DefaultPresentationModel" }, cancellationToken);
        if (defaultPresentationModelParameter != null)
        {
            try
            {
                defaultPresentationModel = defaultPresentationModelParameter.GetValueAs<string>();
            }
            catch (Exception exc)
            {
                _Logger.LogError(exc, "Не удалось прочитать базовую модель представления пользователя из профиля");
            }
        }

        // Получаем ветку с описанием конфигураций дерева таблицы
        var treeConfigurations = new List<TreeConfigurationDto>();
        var treeConfigurationsNode = await verticalProduct.GetNodeAsync(
            new List<string>() { settingsDbName, "TreeConfigurations" },
            cancellationToken);
        // Unlike the other user sections, a failure while reading tree configurations aborts the
        // request with 404 instead of falling back to an empty list.
        if (treeConfigurationsNode != null)
        {
            try
            {
                treeConfigurations = await ReadTreeConfigurations(treeConfigurationsNode, cancellationToken);
            }
            catch (Exception ex)
            {
                _Logger.LogError(ex, "Не удалось прочитать конфигурации дерева таблицы Вертикали пользователя из профиля");
                return Problem(Resources.FailedToReadVerticalGlobalSettings, null, 404);
            }
        }

        // Получаем прараметр с базовой конфигурацией дерева таблице
        var defaultTreeConfiguration = string.Empty;
        var defaultTreeConfigurationParameter = await verticalProduct.GetParameterAsync(new List<string>() { settingsDbName, "DefaultTreeConfiguration" }, cancellationToken);
        if (defaultTreeConfigurationParameter != null)
        {
            try
            {
                defaultTreeConfiguration = defaultTreeConfigurationParameter.GetValueAs<string>();
            }
            catch (Exception ex)
            {
                _Logger.LogError(ex, "Не удалось прочитать базовую конфигурации дерева таблицы Вертикали из профиля");
            }
        }

        // Lists and the parameters string are serialized, while the two default names are placed
        // between quotes without serialization. For example, stored parameters text {"a":1}
        // appears in the response as the JSON string "{\"a\":1}".
        var resultString = $"{{" +
                           $"\n                  \"recentTechnologies\": {JsonSerializer.Serialize(recentTechnologies)}," +
                           $"\n                  \"presentationModels\": {JsonSerializer.Serialize(presentationModels)}," +
                           $"\n                  \"defaultPresentationModel\": \"{defaultPresentationModel}\"," +
                           $"\n                  \"parameters\": {JsonSerializer.Serialize(parameters)}," +
                           $"\n                  \"treeConfigurations\": {JsonSerializer.Serialize(treeConfigurations)}," +
                           $"\n                  \"defaultTreeConfiguration\": \"{defaultTreeConfiguration}\"" +
                           $"\n                }}" +
                           $"";


        // Возвращаем результат
        return Ok(resultString);
    }
    /// <summary>
    /// Записать настройки пользователя.
    /// </summary>
    /// <param name="data">Данные о записываемых настройках пользователя.</param>
    /// <param name="cancellationToken">Объект отмены операции.</param>
    [HttpPost("user/settings/update")]
    [Consumes("text/plain")]
    [Produces("application/json")]
    [ProducesResponseType(204)]
    [Authorize]
    public async Task<ActionResult> UpdateUserSettings([FromBody] string data, CancellationToken cancellationToken)
    {
        // Settings are written per database and per user, matching the paths GetUserSettings
        // reads.
        var settingsDbName = HttpContext.GetDatabaseName();
        var userId = HttpContext.GetUserId();

        // The body arrives as text/plain and is parsed here; a body that is the JSON literal null
        // is rejected with 400.
        var element = JsonNode.Parse(data);
        if (element == null)
        {
            return Problem(Resources.FailedToParseApplicationSettings, null, 400);
        }

        // Разбираем модели
        JsonArray technologies = element["recentTechnologies"]?.AsArray() ?? new();
        JsonArray models = element["presentationModels"]?.AsArray() ?? new();
        var defaultModel = element["defaultPresentationModel"]?.ToString() ?? string.Empty;
        // For a JSON string value ToString yields the string content, so a parameters field sent
        // as "{\"a\":1}" is stored as {"a":1} and round-trips through GetUserSettings.
        var parameters = element["parameters"]?.ToString() ?? string.Empty;
        JsonArray treeConfigurations = element["treeConfigurations"]?.AsArray() ?? new();
        var defaultTreeConfiguration = element["defaultTreeConfiguration"]?.ToString() ?? string.Empty;

        // Получаем профиль для записи настроек
        var verticalProduct = await Profile.OpenAsync(_ProfilesClient, VerticalEnvironment.ApplicationId, userId, cancellationToken);
        // Failures in this method return 500, unlike the read endpoints, which report profile
        // failures as 404.
        if (verticalProduct == null)
        {
            _Logger.LogError("Не удалось открыть профиль продукта");
            return Problem(Resources.FailedToWriteVerticalUserSettings, null, 500);
        }

        // Получаем ветку с текущим окружением данных
        var dbNode = await verticalProduct.EnsureNodeAsync(new List<string>() { settingsDbName }, cancellationToken);

        // Записываем модель текущих настроек
        try
        {
            var defaultModelDescription = new ProfileParameterDto()
            {
                Name = "DefaultPresentationModel",
                ValueType = ProfileParameterValueType.String,
                Value = string.Empty,
            };
            // EnsureAsync takes a description whose Value is empty, and the actual value is set in
            // a separate call afterwards.
            var defaultModelParameter = await dbNode.Parameters.EnsureAsync(defaultModelDescription, cancellationToken);
            await defaultModelParameter.SetValueAsync(defaultModel, cancellationToken);
        }
        catch (Exception ex)
        {
            _Logger.LogError(ex, "Не удалось записать базовую модель представления пользователя в профиль");
            return Problem(Resources.FailedToWriteVerticalUserSettings, null, 500);
        }

        // Записываем параметры
        try
        {
            var parametersDescription = new ProfileParameterDto()
            {
                Name = "Parameters",
                ValueType = ProfileParameterValueType.String,
                Value = string.Empty,
            };
            var parametersParameter = await dbNode.Parameters.EnsureAsync(parametersDescription, cancellationToken);
            await parametersParameter.SetValueAsync(parameters, cancellationToken);
        }
        catch (Exception ex)
        {
            _Logger.LogError(ex, "Не удалось записать параметры пользователя в профиль");
            return Problem(Resources.FailedToWriteVerticalUserSettings, null, 500);
        }

        #region Список последних технологий

        // Записываем список последних технологий
        try
        {
            // WriteRecentTechnologies clears this node's children before writing, so the stored
            // list is replaced as a whole rather than merged.
            var recentTechnologiesNode = await dbNode.ChildNodes.EnsureAsync("RecentTechnologies", cancellationToken);

            // The JSON array is deserialized with default options, so property names in the body
            // must match the DTO property names exactly, since matching is case-sensitive.
            await WriteRecentTechnologies(recentTechnologiesNode, JsonSerializer.Deserialize<List<RecentElementDto>>(technologies) ?? new(), cancellationToken);
        }
        catch (Exception ex)
        {
            _Logger.LogError(ex, "Не удалось записать список последних технологий пользователя в профиль");
            return Problem(Resources.FailedToWriteVerticalUserSettings, null, 500);
        }

        #endregion

        #region Список моделей представления техобъектов

        // Записываем список моделей представления техобъектов
        try
        {
            var presentationModelsNode = await dbNode.ChildNodes.EnsureAsync("PresentationModels", cancellationToken);

            // Models that the client did not send are handed to the settings manager as an empty
            // list, so the stored models follow whatever that method does with an empty list.
            await _SettingsManager.WritePresentationModels(presentationModelsNode, JsonSerializer.Deserialize<List<PresentationModelDto>>(models) ?? new List<PresentationModelDto>(), cancellationToken);
        }
        catch (Exception ex)
        {
            _Logger.LogError(ex, "Не удалось записать список моделей представления пользователя в профиль");
            return Problem(Resources.FailedToWriteVerticalUserSettings, null, 500);
        }

        #endregion

        #region Список конфигураций дерева таблицы

        try
        {
            var treeConfigurationsNode = await dbNode.ChildNodes.EnsureAsync("TreeConfigurations", cancellationToken);

            // A JSON null inside the array survives as a null entry in the list; only a null
            // result of the whole deserialization is replaced with an empty list.
            var treeConfigurationsResult = JsonSerializer.Deserialize<List<TreeConfigurationDto>>(treeConfigurations) ?? new List<TreeConfigurationDto>();
            await _SettingsManager.WriteTreeConfigurations(treeConfigurationsNode, treeConfigurationsResult ?? new(), cancellationToken);
        }
        catch (Exception ex)
        {
            _Logger.LogError(ex, "Не удалось записать конфигурации дерева таблицы ВЕРТИКАЛЬ пользователя в профиль");
            return Problem(Resources.FailedToWriteVerticalUserSettings, null, 500);
        }

        #endregion

        #region Базовая конфигурация дерева таблицы

        // Записываем базовую конфигурацию дерева таблицы
        try
        {
            var defaultTreeConfigurationDescription = new ProfileParameterDto()
            {
                Name = "DefaultTreeConfiguration",
                ValueType = ProfileParameterValueType.String,
                Value = string.Empty,
            };
            var defaultTreeConfigurationParameter = await dbNode.Parameters.EnsureAsync(defaultTreeConfigurationDescription, cancellationToken);
            // Written last, after the configurations it refers to, though nothing here checks that
            // the name matches one of them.
            await defaultTreeConfigurationParameter.SetValueAsync(defaultTreeConfiguration, cancellationToken);
        }
        catch (Exception ex)
        {
            _Logger.LogError(ex, "Не удалось записать базовую конфигурации дерева таблицы ВЕРТИКАЛЬ пользователя в профиль");
            return Problem(Resources.FailedToWriteVerticalUserSettings, null, 500);
        }

        #endregion

        return NoContent();
    }

    /// <summary>
    /// Получить доступные пользователю модели представления
    /// </summary>
    /// <param name="cancellationToken">Токен отмены.</param>
    /// <returns>Доступные пользователю модели представления</returns>
    /// <response code = "200" > Успешная операция. Получен список доступных пользователю моделей представления. </response>
    /// <response code = "500" > Ошибка в процессе выполнения запроса. В теле ответа сведения об ошибке</response>
    [HttpPost("user/presentation-models/get-all")]
    [Consumes("application/json")]
    [Produces("application/json")]
    [ProducesResponseType(200)]
    [Authorize]
    public async Task<ActionResult<ICollection<PresentationModelDto>>> GetUserPresentationModels(CancellationToken cancellationToken)
    {
        // Reads the same PresentationModels branch of the user profile that GetUserSettings reads.
        var databaseName = HttpContext.GetDatabaseName();
        var userId = HttpContext.GetUserId();

        // Получаем профиль, чтобы прочитать настройки
        var verticalProduct = await Profile.OpenAsync(_ProfilesClient, VerticalEnvironment.ApplicationId, userId, cancellationToken);
        if (verticalProduct == null)
        {
            _Logger.LogError("Не удалось открыть профиль продукта");
            // A profile that cannot be opened is the only case that returns an error; a missing
            // branch or a read failure still returns 200.
            return Problem(Resources.FailedToReadVerticalUserSettings, null, 404);
        }

        // Получаем ветку с описанием масеек представлений
        var presentationModels = new List<PresentationModelDto>();
        var presentationModelsNode = await verticalProduct.GetNodeAsync(
            new List<string>() { databaseName, "PresentationModels" },
            cancellationToken);
        if (presentationModelsNode == null)
        {
            // With no branch the empty list is returned, so a user without saved models gets an
            // empty array rather than an error.
            _Logger.LogError("Не удалось прочитать описание моделей представления пользователя из профиля");
        }
        else
        {
            try
            {
                presentationModels = await ReadPresentationModels(presentationModelsNode, cancellationToken);
            }
            catch (Exception exc)
            {
                _Logger.LogError(exc, "Не удалось прочитать описание моделей представления пользователя из профиля");
            }
        }

        // The list holds only the nodes that had every required parameter; others were skipped by
        // ReadPresentationModels.
        return Ok(presentationModels);
    }
    /// <summary>
    /// Установить доступные пользователю модели представления
    /// </summary>
    /// <param name="elements">Список доступных пользователю моделей представления.</param>
    /// <param name="cancellationToken">Токен отмены.</param>
    /// <response code = "200" > Успешная операция.</response>
    /// <response code = "500" > Ошибка в процессе выполнения запроса. В теле ответа сведения об ошибке</response>
    [HttpPost("user/presentation-models/update")]
    [Consumes("application/json")]
    [Produces("application/json")]
    [ProducesResponseType(204)]
    [Authorize]
    public async Task<ActionResult> SetUserPresentationModels([FromBody] List<PresentationModelDto> elements, CancellationToken cancellationToken)
    {
        var databaseName = HttpContext.GetDatabaseName();
        var userId = HttpContext.GetUserId();

        try
        {
            // The settings manager decides where and how the models are stored for this database
            // and user.
            await _SettingsManager.SavePresentationModelsAsync(elements, databaseName, userId, cancellationToken);
        }
        catch (Exception)
        {
            // The exception is neither logged nor passed on; the client sees only the generic
            // write-failure message with status 500.
            return Problem(Resources.FailedToWriteVerticalUserSettings, null, 500);
        }

        return NoContent();
    }

    /// <summary>
    /// Получить наименования всех доступных плагинов
    /// </summary>
    /// <remarks><para><c>(для внутреннего использования)</c> Получить наименования всех доступных плагинов</para>
    /// <code>HttpPOST http(s)://hostname:port/Welletec.Vertical.Web.Server/api/configuration/plugins/get-all-names</code>
    /// <para/><br/>В JSON в теле POST-запроса нужно указать:
    /// <list type="bullet">
    /// <item/>Ничего не указывать
    /// <item/>
    /// </list>
    /// <list type="bullet">
    /// <item/>POSTMAN <c><![CDATA[http(s)://hostname:port/Welletec.Vertical.Web.Server/api/configuration/plugins/get-all-names]]></c>
    /// <item/>C#
    /// <code language="c#">
    /// <![CDATA[var httpClient = new HttpClient();
    /// httpClient.BaseAddress = new Uri("http(s)://hostname:port");
    /// httpClient.DefaultRequestHeaders.TryAddWithoutValidation("Authorization", _AccessToken);
    /// var response = await httpClient.PostAsync("Welletec.Vertical.Web.Server/api/configuration/plugins/get-all-names", new StringContent(string.Empty));
    /// if (!response.IsSuccessStatusCode)
    /// {
    ///     return;
    /// }
    /// var content = await response.Content.ReadAsStringAsync();
    /// var modelData = JsonSerializer.Deserialize<PluginInfoDto[]>(content);]]>
    /// </code>
    /// </item>
    /// </list>
    /// </remarks>
    /// <param name="cancellationToken">Токен отмены.</param>
    /// <returns>Модельные данные о списке всех плагинов.</returns>
    /// <response code = "200" > Успешная операция. Получены данные о списке всех плагинов.</response>
    /// <response code = "500" > Ошибка в процессе выполнения запроса. В теле ответа сведения об ошибке.</response>
    [HttpPost("plugins/get-all-names")]
    [Consumes("application/json")]
    [Produces("application/json")]
    [ProducesResponseType(204)]
    [Authorize]
    [SwaggerExclude]
    public async Task<ActionResult<GetAllPluginsNamesResponseDto>> GetAllPluginsNames(CancellationToken cancellationToken)
    {
        // Names starts as an empty list, so every return path yields a non-null list.
        var result = new GetAllPluginsNamesResponseDto() { Names = new() };

        var contentRoot = _Environment.ContentRootPath;
        // A null content root returns the empty result instead of building a path from it.
        if (contentRoot == null)
            return result;

        // Plugins are detected only as subdirectories of apps/plugins under the content root;
        // files in that folder are ignored.
        var pluginsDirPath = Path.Combine(contentRoot, "apps", "plugins");
        if (Directory.Exists(pluginsDirPath))
        {
            var directories = Directory.GetDirectories(pluginsDirPath);
            // Each full path is reduced to its last segment, for example a subdirectory named
            // reports under the plugins folder yields the name reports.
            var pluginsNames = directories?.Select(path =>
            {
                var directoryInfo = new DirectoryInfo(path);
                return directoryInfo.Name;
            }).ToList();
            // The empty list is kept when no subdirectories exist; otherwise the names come back
            // in the order Directory.GetDirectories returned them.
            if (pluginsNames?.Any() ?? false)
                result.Names = pluginsNames;
        }

        // A missing plugins folder also lands here with the empty list, so the caller gets 200 in
        // every case shown.
        return result;
    }

    /// <summary>
    /// Turns each child node of the given branch into a model, using the child's node name as Name.
    /// Id, DisplayName, Description and Items must be string parameters and IsSystem an int
    /// parameter; a child that lacks any of them, or has the wrong type, is skipped without a log
    /// entry.
    /// </summary>
    private async Task<List<PresentationModelDto>> ReadPresentationModels(ProfileNode node, CancellationToken cancellationToken)
    {
        var result = new List<PresentationModelDto>();

        // A null child list is treated the same as an empty branch and yields an empty list.
        var modelNodes = await node.ChildNodes.GetAllAsync(cancellationToken);
        if (modelNodes == null)
        {
            return result;
        }

        foreach (var modelNode in modelNodes)
        {
            var modelName = modelNode.Name;
            var modelParameters = await modelNode.Parameters.GetAllAsync(cancellationToken);
            // A child whose parameter list is null is skipped, just like one with a missing
            // required parameter.
            if (modelParameters == null) continue;

            var idParameter = modelParameters.FirstOrDefault(item => item.Name == "Id");
            // The value type is checked before GetValueAs so that a parameter stored with another
            // type skips the model instead of failing the conversion.
            if (idParameter == null || idParameter.ValueType != ProfileParameterValueType.String)
            {
                continue;
            }
            var id = idParameter.GetValueAs<string>();

            var displayNameParameter = modelParameters.FirstOrDefault(item => item.Name == "DisplayName");
            if (displayNameParameter==null || displayNameParameter.ValueType != ProfileParameterValueType.String)
            {
                continue;
            }
            var displayName = displayNameParameter.GetValueAs<string>();

            var descriptionParameter = modelParameters.FirstOrDefault(item => item.Name == "Description");
            if (descriptionParameter == null || descriptionParameter.ValueType != ProfileParameterValueType.String)
            {
                continue;
            }
            var description = descriptionParameter.GetValueAs<string>();

            var isSystemParameter = modelParameters.FirstOrDefault(item => item.Name == "IsSystem");
            if (isSystemParameter == null || isSystemParameter.ValueType != ProfileParameterValueType.Int)
            {
                continue;
            }
            // IsSystem is stored as an int; any non-zero value means true, so a stored 2 gives
            // IsSystem = true.
            var isSystem = isSystemParameter.GetValueAs<int>();

            // IsVisible is optional: without an int IsVisible parameter the model counts as
            // visible, so only a stored 0 hides it.
            var isVisible = 1;
            var isVisibleParameter = modelParameters.FirstOrDefault(item => item.Name == "IsVisible");
            if (isVisibleParameter != null && isVisibleParameter.ValueType == ProfileParameterValueType.Int)
            {
                isVisible = isVisibleParameter.GetValueAs<int>();
            }

            var itemsParameter = modelParameters.FirstOrDefault(item => item.Name == "Items");
            if(itemsParameter == null || itemsParameter.ValueType != ProfileParameterValueType.String)
            {
                continue;
            }
            // Items holds a JSON array of item DTOs; invalid JSON here throws from Deserialize
            // below, and the exception leaves this method and stops the whole read.
            var itemsString = itemsParameter.GetValueAs<string>();

            result.Add(new PresentationModelDto()
            {
                Id = id,
                Name = modelName,
                DisplayName = displayName,
                Description = description,
                IsSystem = isSystem != 0,
                IsVisible = isVisible != 0,
                Items = JsonSerializer.Deserialize<List<PresentationModelItemDto>>(itemsString) ?? new List<PresentationModelItemDto>()
            });
        }

        return result;
    }

    /// <summary>
    /// Works like ReadPresentationModels for tree configurations: the node name becomes Name, and
    /// Id, DisplayName, Columns and Permissions must all be string parameters, or the child is
    /// skipped.
    /// </summary>
    private async Task<List<TreeConfigurationDto>> ReadTreeConfigurations(ProfileNode node, CancellationToken cancellationToken)
    {
        var result = new List<TreeConfigurationDto>();

        var treeConfigurationNodes = await node.ChildNodes.GetAllAsync(cancellationToken);
        if (treeConfigurationNodes == null)
        {
            return result;
        }

        foreach (var treeConfigurationNode in treeConfigurationNodes)
        {
            var modelName = treeConfigurationNode.Name;
            var modelParameters = await treeConfigurationNode.Parameters.GetAllAsync(cancellationToken);
            if (modelParameters == null) continue;

            var idParameter = modelParameters.FirstOrDefault(item => item.Name == "Id");
            if (idParameter == null || idParameter.ValueType != ProfileParameterValueType.String)
            {
                continue;
            }
            var id = idParameter.GetValueAs<string>();

            var displayNameParameter = modelParameters.FirstOrDefault(item => item.Name == "DisplayName");
            if (displayNameParameter == null || displayNameParameter.ValueType != ProfileParameterValueType.String)
            {
                continue;
            }
            var displayName = displayNameParameter.GetValueAs<string>();

            var columnsParameter = modelParameters.FirstOrDefault(item => item.Name == "Columns");
            if (columnsParameter == null || columnsParameter.ValueType != ProfileParameterValueType.String)
            {
                continue;
            }
            // Columns holds a JSON array and Permissions a JSON object; each is deserialized
            // below, and invalid JSON in either throws out of this method.
            var columnsString = columnsParameter.GetValueAs<string>();

            var permissionsParameter = modelParameters.FirstOrDefault(item => item.Name == "Permissions");
            if (permissionsParameter == null || permissionsParameter.ValueType != ProfileParameterValueType.String)
            {
                continue;
            }
            var permissionsString = permissionsParameter.GetValueAs<string>();

            result.Add(new TreeConfigurationDto()
            {
                Id = id,
                Name = modelName,
                DisplayName = displayName,
                Columns = JsonSerializer.Deserialize<List<TreeConfigurationColumnDto>>(columnsString) ?? new List<TreeConfigurationColumnDto>(),
                Permissions = JsonSerializer.Deserialize<TechPermissionsSetDto>(permissionsString) ?? new TechPermissionsSetDto(),
            });
        }

        return result;
    }

    /// <summary>
    /// Entries are sorted by node name, which WriteRecentTechnologies sets to "0", "1", "2" and so
    /// on. Names are compared as numbers, so "2" sorts before "10".
    /// Only DisplayName is required; Location and Thumbnail default to empty, IsPinned to false and
    /// CustomData to an empty dictionary.
    /// </summary>
    private async Task<List<RecentElementDto>> ReadRecentTechnologies(ProfileNode node, CancellationToken cancellationToken)
    {
        var result = new List<RecentElementDto>();
        var elements = await node.ChildNodes.GetAllAsync(cancellationToken);
        if (elements == null)
        {
            return result;
        }
        // A name that does not parse as an int gets int.MaxValue and so sorts after every numeric
        // name; ThenBy orders such names, and any ties, by the name text. For example, names x, 10
        // and 2 come out as 2, 10, x.
        var elementsOrdered = elements.OrderBy(item => int.TryParse(item.Name, out var index) ? index : int.MaxValue).ThenBy(item => item.Name);

        foreach (var element in elementsOrdered)
        {
            var elementParameters = await element.Parameters.GetAllAsync(cancellationToken);
            if (elementParameters == null)
                continue;

            var elementDisplayNameParameter = elementParameters.FirstOrDefault(item => item.Name == "DisplayName");
            // DisplayName is the only parameter whose absence or wrong type drops the entry.
            if (elementDisplayNameParameter == null || elementDisplayNameParameter.ValueType != ProfileParameterValueType.String)
            {
                continue;
            }
            var elementDisplayName = elementDisplayNameParameter.GetValueAs<string>();

            var elementLocation = string.Empty;
            var elementLocationParameter = elementParameters.FirstOrDefault(item => item.Name == "Location");
            if (elementLocationParameter != null && elementLocationParameter.ValueType == ProfileParameterValueType.String)
            {
                elementLocation = elementLocationParameter.GetValueAs<string>();
            }

            var elementThumbnail = string.Empty;
            var elementThumbnailParameter = elementParameters.FirstOrDefault(item => item.Name == "Thumbnail");
            if (elementThumbnailParameter != null && elementThumbnailParameter.ValueType == ProfileParameterValueType.String)
            {
                elementThumbnail = elementThumbnailParameter.GetValueAs<string>();
            }

            var elementIsPinned = false;
            var elementIsPinnedParameter = elementParameters.FirstOrDefault(item => item.Name == "IsPinned");
            if (elementIsPinnedParameter != null && elementIsPinnedParameter.ValueType == ProfileParameterValueType.Int)
            {
                // IsPinned is stored as an int, written as 1 or 0 by WriteRecentTechnologies; any
                // non-zero value reads as pinned.
                elementIsPinned = elementIsPinnedParameter.GetValueAs<int>() != 0;
            }

            Dictionary<string, string> elementCustomData = new();
            var elementCustomDataParameter = elementParameters.FirstOrDefault(item => item.Name == "CustomData");
            if (elementCustomDataParameter != null && elementCustomDataParameter.ValueType == ProfileParameterValueType.String)
            {
                var elementCustomDataString = elementCustomDataParameter.GetValueAs<string>();
                // CustomData holds a JSON object of string pairs; invalid JSON throws out of this
                // method, and a stored literal null keeps the empty dictionary.
                var data = JsonSerializer.Deserialize<Dictionary<string, string>>(elementCustomDataString);
                if (data != null)
                {
                    elementCustomData = data;
                }
            }

            result.Add(new RecentElementDto()
            {
                DisplayName = elementDisplayName,
                Location = elementLocation,
                Thumbnail = elementThumbnail,
                IsPinned = elementIsPinned,
                CustomData = elementCustomData,
            });
        }

        return result;
    }

    /// <summary>
    /// Replaces the whole branch: existing children are removed first, then each entry becomes a
    /// child named by its position, starting at 0, with its fields as parameters. This naming is
    /// what lets ReadRecentTechnologies return the entries in the same order.
    /// </summary>
    private async Task WriteRecentTechnologies(ProfileNode node, List<RecentElementDto> elements, CancellationToken cancellationToken)
    {
        // Clearing first means the stored list always equals the list passed in, and an empty list
        // leaves the branch with no children.
        await node.ChildNodes.ClearAsync(cancellationToken);

        int newIndex = 0;
        foreach (var element in elements)
        {
            // The name is the running index, so three entries become children 0, 1 and 2; the
            // index grows only at the end of the loop body.
            var elementNode = await node.ChildNodes.AddAsync(newIndex.ToString(), cancellationToken);

            var elementDisplayNameDescription = new ProfileParameterDto()
            {
                Name = "DisplayName",
                Value = element.DisplayName,
                ValueType = ProfileParameterValueType.String,
            };
            await elementNode.Parameters.AddAsync(elementDisplayNameDescription, cancellationToken);

            var elementLocationDescription = new ProfileParameterDto()
            {
                Name = "Location",
                Value = element.Location,
                ValueType = ProfileParameterValueType.String,
            };
            await elementNode.Parameters.AddAsync(elementLocationDescription, cancellationToken);

            // A null thumbnail is stored as an empty string, which matches the default
            // ReadRecentTechnologies uses when the parameter is missing.
            var elementThumbnailDescription = new ProfileParameterDto()
            {
                Name = "Thumbnail",
                Value = element.Thumbnail ?? string.Empty,
                ValueType = ProfileParameterValueType.String,
            };
            await elementNode.Parameters.AddAsync(elementThumbnailDescription, cancellationToken);

            // The flag is stored as the text 1 or 0 under the Int value type, which is how
            // ReadRecentTechnologies reads it back.
            var elementIsPinnedDescription = new ProfileParameterDto()
            {
                Name = "IsPinned",
                Value = element.IsPinned ? "1" : "0",
                ValueType = ProfileParameterValueType.Int,
            };
            await elementNode.Parameters.AddAsync(elementIsPinnedDescription, cancellationToken);

            // The dictionary is stored as JSON text; a null dictionary serializes to the literal
            // null, which ReadRecentTechnologies reads back as an empty dictionary.
            var elementCustomDataDescription = new ProfileParameterDto()
            {
                Name = "CustomData",
                Value = JsonSerializer.Serialize(element.CustomData),
                ValueType = ProfileParameterValueType.String,
            };
            await elementNode.Parameters.AddAsync(elementCustomDataDescription, cancellationToken);

            newIndex++;
        }
    }

    /// <summary>
    /// Builds the response form of the documentation parameters: two scalar settings are copied,
    /// and each default-parameters rule is copied with its parameters converted through the helper
    /// and the repository.
    /// </summary>
    private async Task<DocumentationParametersExDto> Convert(DocumentationParametersDto from, CancellationToken cancellationToken)
    {
        // A null input gives an empty object, which keeps the documentation group present in the
        // global settings response.
        if (from == null)
            return new DocumentationParametersExDto();
        var result = new DocumentationParametersExDto()
        {
            DocumentationPackageNameSource = from.DocumentationPackageNameSource,
            ReportSavingFileFormat = from.ReportSavingFileFormat,
            DocumentsPackageDefaultParameters = new()
        };
        // Rules are converted one at a time in their stored order, so the result list keeps the
        // same order and count as the input.
        foreach (var documentsPackageParametersRule in from.DocumentsPackageDefaultParameters)
        {
            result.DocumentsPackageDefaultParameters.Add(new()
            {
                IsTemplate = documentsPackageParametersRule.IsTemplate,
                TechonlogyTypes = documentsPackageParametersRule.TechonlogyTypes,
                Parameters = await DocumentationParametersHelper.Convert(documentsPackageParametersRule.Parameters, _Repository, null, cancellationToken) ?? new(),
            });
        }
        return result;
    }
    #endregion
}
