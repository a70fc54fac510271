// Stand-in for the maker's outside report engine (namespace Welletec.Reports): the file format of
// a document, JSON of this shape (names in camelCase; "templateData" only in templates):
// { "id", "description": { "name", "attributes" },
//   "templateData": { "dataSourceClass", "attributes", "outputModels": [ { "class", "outputAreas": [id] } ] },
//   "pages": [ { "attributes", "templateData": { "baseReport", "baseReportPageIndex" },
//                "elements": [ { "id", "type": "text" | "outputArea", "text" } ] } ] }
// and an attribute is { "name", "valueType": "Bool" | "Integer" | "Double" | "String", "value" (text),
//   "displayName", "minValue", "maxValue", "allowableValues": [text] }.

using System.Globalization;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Welletec.Reports;

/// <summary>
/// Reads and writes a Document as a JSON tree of System.Text.Json nodes. Read rewinds a seekable
/// stream and parses it whole, throwing InvalidDataException unless the root is an object; it then
/// fills the description, the template data (only when present) and the pages. Write builds the
/// same shape and writes it indented. Attribute values go out as text through FormatValue with the
/// invariant culture and come back through ParseValue, and a missing valueType reads as String.
/// Items skips null list entries and treats a missing or non-array member as empty, and a missing
/// id reads as Guid.Empty.
/// </summary>
internal static class DocumentFormat
{
    public static Document Read(Stream stream)
    {
        if (stream.CanSeek)
            stream.Position = 0;
        var root = JsonNode.Parse(stream) as JsonObject ?? throw new InvalidDataException("The stream holds no report document.");
        var document = new Document { Id = ReadGuid(root["id"]) };
        document.Description.Name = (string)root["description"]?["name"] ?? string.Empty;
        ReadAttributes(root["description"]?["attributes"], document.Description.Attributes);
        if (root["templateData"] is JsonObject templateData)
        {
            document.TemplateData = new DocumentTemplateData { DataSourceClass = (string)templateData["dataSourceClass"] ?? string.Empty };
            ReadAttributes(templateData["attributes"], document.TemplateData.Attributes);
            foreach (var modelNode in Items(templateData["outputModels"]))
            {
                var model = new OutputModel { Class = (string)modelNode["class"] ?? string.Empty };
                model.OutputAreas.AddRange(Items(modelNode["outputAreas"]).Select(ReadGuid));
                document.TemplateData.OutputModels.Add(model);
            }
        }
        foreach (var pageNode in Items(root["pages"]))
        {
            var page = new Page();
            ReadAttributes(pageNode["attributes"], page.Attributes);
            if (pageNode["templateData"] is JsonObject pageTemplateData)
                page.TemplateData = new PageTemplateData
                {
                    BaseReport = (string)pageTemplateData["baseReport"] ?? string.Empty,
                    BaseReportPageIndex = (int?)pageTemplateData["baseReportPageIndex"] ?? 0
                };
            foreach (var elementNode in Items(pageNode["elements"]))
            {
                Element element = (string)elementNode["type"] == "outputArea" ? new OutputArea() : new Element();
                if (elementNode["id"] != null)
                    element.Id = ReadGuid(elementNode["id"]);
                element.Text = (string)elementNode["text"] ?? string.Empty;
                page.Elements.Add(element);
            }
            document.Pages.Add(page);
        }
        return document;
    }

    public static void Write(Document document, Stream stream)
    {
        var root = new JsonObject
        {
            ["id"] = document.Id.ToString(),
            ["description"] = new JsonObject
            {
                ["name"] = document.Description.Name,
                ["attributes"] = WriteAttributes(document.Description.Attributes)
            }
        };
        if (document.TemplateData != null)
            root["templateData"] = new JsonObject
            {
                ["dataSourceClass"] = document.TemplateData.DataSourceClass,
                ["attributes"] = WriteAttributes(document.TemplateData.Attributes),
                ["outputModels"] = new JsonArray([.. document.TemplateData.OutputModels.Select(model => new JsonObject
                {
                    ["class"] = model.Class,
                    ["outputAreas"] = new JsonArray([.. model.OutputAreas.Select(id => JsonValue.Create(id.ToString()))])
                })])
            };
        root["pages"] = new JsonArray([.. document.Pages.Select(page =>
        {
            var pageNode = new JsonObject { ["attributes"] = WriteAttributes(page.Attributes) };
            if (page.TemplateData != null)
                pageNode["templateData"] = new JsonObject
                {
                    ["baseReport"] = page.TemplateData.BaseReport,
                    ["baseReportPageIndex"] = page.TemplateData.BaseReportPageIndex
                };
            pageNode["elements"] = new JsonArray([.. page.Elements.Select(element => new JsonObject
            {
                ["id"] = element.Id.ToString(),
                ["type"] = element is OutputArea ? "outputArea" : "text",
                ["text"] = element.Text
            })]);
            return pageNode;
        })]);
        using var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
        root.WriteTo(writer);
    }

    private static IEnumerable<JsonNode> Items(JsonNode node) => node is JsonArray array ? array.Where(item => item != null) : [];

    private static Guid ReadGuid(JsonNode node) => node == null ? Guid.Empty : Guid.Parse((string)node);

    private static void ReadAttributes(JsonNode node, AttributeCollection attributes)
    {
        foreach (var item in Items(node))
        {
            var valueType = Enum.Parse<AttributeValueType>((string)item["valueType"] ?? nameof(AttributeValueType.String), true);
            var attribute = Attribute.Create((string)item["name"], valueType);
            attribute.ParseValue(item["value"]?.ToString());
            attribute.DisplayName = (string)item["displayName"] ?? string.Empty;
            attribute.MinValue = (string)item["minValue"] ?? string.Empty;
            attribute.MaxValue = (string)item["maxValue"] ?? string.Empty;
            attribute.AllowableValues = [.. Items(item["allowableValues"]).Select(value => (string)value)];
            attributes.Add(attribute);
        }
    }

    private static JsonArray WriteAttributes(AttributeCollection attributes) => new([.. attributes.Select(attribute => new JsonObject
    {
        ["name"] = attribute.Name,
        ["valueType"] = attribute.ValueType.ToString(),
        ["value"] = attribute.Value == null ? null : attribute.FormatValue(CultureInfo.InvariantCulture),
        ["displayName"] = attribute.DisplayName,
        ["minValue"] = attribute.MinValue,
        ["maxValue"] = attribute.MaxValue,
        ["allowableValues"] = new JsonArray([.. attribute.AllowableValues.Select(value => JsonValue.Create(value))])
    })]);
}
