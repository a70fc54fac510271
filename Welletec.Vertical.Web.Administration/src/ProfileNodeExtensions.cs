/*
 * Writes JSON that describes presentation models, tree configurations and documentation structure
 * into profile nodes. The two Write*JsonAsync methods replace a node's children. They clear them,
 * add one child per JSON object in the array, name it by the object's "name" property and store
 * its fields as typed parameters through AddParameterToNodeAsync. Nested arrays are stored as
 * their serialized JSON text. WriteDocumentationParameters instead sets a single "Parameters"
 * string parameter on the node itself.
 */
using System.Text.Json;
using System.Text.Json.Nodes;
using Welletec.Common.Web;
using Welletec.Common.Web.DataModels;
using Welletec.Common.Web.Profiles;

namespace Welletec.Vertical.Web.Administration
{
    internal static class ProfileNodeExtensions
    {
        /// <summary>
        /// Запись моделей представления в подузлы узла профиля
        /// </summary>
        /// <param name="node">Узел, в подузлы которого следует записать модели представления.</param>
        /// <param name="models">Модели представления</param>
        /// <param name="cancellationToken">Токен отмены</param>
        public static async Task WritePresentationModelsJsonAsync(this ProfileNode node, JsonArray models, CancellationToken cancellationToken)
        {
            // Clearing first makes the write a full replacement: models absent from the array
            // disappear from the profile, and a repeated call rebuilds the children instead of
            // appending to the existing ones.
            await node.ChildNodes.ClearAsync(cancellationToken);

            foreach (var model in models)
            {
                // Array entries that are not objects, such as null, numbers, strings or nested
                // arrays, are skipped without error.
                if (model is not JsonObject modelJson)
                {
                    continue;
                }

                // A missing or null name falls back to an empty child name; a name holding a
                // non-string JSON value makes GetValue<string> throw.
                var name = modelJson["name"]?.GetValue<string>() ?? string.Empty;
                var templateNode = await node.ChildNodes.AddAsync(name, cancellationToken);

                await AddParameterToNodeAsync(templateNode, "Id", modelJson["id"]?.GetValue<string>() ?? string.Empty, ProfileParameterValueType.String, cancellationToken);
                await AddParameterToNodeAsync(templateNode, "DisplayName", modelJson["displayName"]?.GetValue<string>() ?? string.Empty, ProfileParameterValueType.String, cancellationToken);
                await AddParameterToNodeAsync(templateNode, "Description", modelJson["description"]?.GetValue<string>() ?? string.Empty, ProfileParameterValueType.String, cancellationToken);
                // Boolean flags are stored as Int "1" or "0", as the server reads them; a missing flag is written as
                // "0".
                await AddParameterToNodeAsync(templateNode, "IsSystem", (modelJson["isSystem"]?.GetValue<bool>() ?? false) ? "1" : "0", ProfileParameterValueType.Int, cancellationToken);
                await AddParameterToNodeAsync(templateNode, "IsVisible", (modelJson["isVisible"]?.GetValue<bool>() ?? false) ? "1" : "0", ProfileParameterValueType.Int, cancellationToken);

                // Items is kept as raw JSON text, so [{"a":1}] is stored verbatim. A missing
                // property becomes "[]", so a reader gets an empty array rather than an empty
                // string.
                var itemsJson = modelJson["items"]?.ToJsonString() ?? "[]";
                await AddParameterToNodeAsync(templateNode, "Items", itemsJson, ProfileParameterValueType.String, cancellationToken);
            }
        }

        public static async Task WriteTreeConfigurationsJsonAsync(this ProfileNode node, JsonArray configurations, CancellationToken cancellationToken)
        {
            // This uses the same replace-all pattern as for presentation models, but here the name
            // is written both as the child node's name and as its Name parameter.
            await node.ChildNodes.ClearAsync(cancellationToken);

            foreach (var configuration in configurations)
            {
                if (configuration is not JsonObject configJson)
                {
                    continue;
                }

                var name = configJson["name"]?.GetValue<string>() ?? string.Empty;
                var templateNode = await node.ChildNodes.AddAsync(name, cancellationToken);

                await AddParameterToNodeAsync(templateNode, "Id", configJson["id"]?.GetValue<string>() ?? string.Empty, ProfileParameterValueType.String, cancellationToken);
                await AddParameterToNodeAsync(templateNode, "Name", name, ProfileParameterValueType.String, cancellationToken);
                await AddParameterToNodeAsync(templateNode, "DisplayName", configJson["displayName"]?.GetValue<string>() ?? string.Empty, ProfileParameterValueType.String, cancellationToken);
                // Columns and Permissions are stored as JSON text and default to "[]" when absent.
                await AddParameterToNodeAsync(templateNode, "Columns", configJson["columns"]?.ToJsonString() ?? "[]", ProfileParameterValueType.String, cancellationToken);
                await AddParameterToNodeAsync(templateNode, "Permissions", configJson["permissions"]?.ToJsonString() ?? "[]", ProfileParameterValueType.String, cancellationToken);
            }
        }

        /// <summary>
        /// Запись в папку документации параметров документации
        /// </summary>
        /// <param name="node">Узел, в который следует сохранить информацию о структуре документации</param>
        /// <param name="documentParameters">Информация о структуре документации</param>
        /// <param name="cancellationToken">Токен отмены</param>
        public static async Task WriteDocumentationParameters(this ProfileNode node, JsonNode documentParameters, CancellationToken cancellationToken)
        {
            // Only an object under "parameters" is written. If that property is missing, or holds
            // an array or a plain value, the node is left untouched and no Parameters entry is
            // requested.
            var properties = documentParameters["parameters"];
            if (properties is JsonObject parameters)
            {
                //Создание или получение информации о документации
                var parametersParameter = await node.Parameters.EnsureAsync(new ProfileParameterDto()
                {
                    Name = "Parameters",
                    ValueType = ProfileParameterValueType.String,
                    Value = string.Empty
                }, cancellationToken);

                //Добавления информации о структуре документации
                if (!string.IsNullOrEmpty(parameters?.ToJsonString()))
                {
                    // The entry obtained through EnsureAsync with an empty-string default is
                    // overwritten here with the serialized object, so repeated calls replace its
                    // previous content.
                    await parametersParameter.SetValueAsync(parameters.ToJsonString(), cancellationToken);
                }
            }
        }

        /// <summary>
        /// Both callers use this on a child node they have just added, so the parameter is added
        /// outright rather than looked up first.
        /// </summary>
        private static async Task AddParameterToNodeAsync(ProfileNode node, string name, string value, ProfileParameterValueType type, CancellationToken cancellationToken)
        {
            var parameterDto = new ProfileParameterDto
            {
                Name = name,
                Value = value,
                ValueType = type
            };

            await node.Parameters.AddAsync(parameterDto, cancellationToken);
        }
    }
}
