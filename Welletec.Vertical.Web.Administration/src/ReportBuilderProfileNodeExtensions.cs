using System.Text.Json.Nodes;
using Welletec.Common.Web.DataModels;
using Welletec.Common.Web.Profiles;

namespace Welletec.Vertical.Web.Administration;

internal static class ReportBuilderProfileNodeExtensions
{
    /// <summary>
    /// Запись конфигурации построителя отчетов в узел документации
    /// </summary>
    /// <param name="node">Узел документации базы данных</param>
    /// <param name="configuration">Конфигурация построителя отчетов</param>
    /// <param name="parameters">Параметры документации, которые следует установить</param>
    /// <param name="cancellationToken">Токен отмены</param>
    public static async Task WriteReportBuilderConfiguration(this ProfileNode node, JsonObject configuration, JsonObject parameters, CancellationToken cancellationToken)
    {
        // The configuration is stored whole as text under BuilderConfiguration, where the report
        // builder session reads it.
        var configurationParameter = await node.Parameters.EnsureAsync(new ProfileParameterDto
        {
            Name = "BuilderConfiguration",
            ValueType = ProfileParameterValueType.Text,
            Value = string.Empty
        }, cancellationToken);
        await configurationParameter.SetValueAsync(configuration.ToJsonString(), cancellationToken);

        // The given parameters replace only their own keys in the stored documentation parameters,
        // so the other keys (package rules) are kept.
        var parametersParameter = await node.Parameters.EnsureAsync(new ProfileParameterDto
        {
            Name = "Parameters",
            ValueType = ProfileParameterValueType.String,
            Value = string.Empty
        }, cancellationToken);
        var stored = parametersParameter.GetValueAs<string>();
        var result = (string.IsNullOrEmpty(stored) ? null : JsonNode.Parse(stored)) as JsonObject ?? new JsonObject();
        foreach (var parameter in parameters)
        {
            result[parameter.Key] = parameter.Value?.DeepClone();
        }
        await parametersParameter.SetValueAsync(result.ToJsonString(), cancellationToken);
    }
}
