// Stand-in for the reference-data server: the calls that the reference-data client (PolynomClient) makes,
// answered from an in-memory tree of catalogues, element groups and classification objects.
using System.Text.Json;
using System.Text.Json.Serialization;
using Welletec.Vertical.Polynom;

namespace StandInServer.ReferenceData;

public static class ReferenceDataServer
{
    public static void Map(WebApplication app)
    {
        RouteGroupBuilder api = app.MapGroup("/api");

        // A classification object with the groups and catalogues it lies in, root first.
        api.MapGet("/classification-objects/by-location", (HttpContext context, ReferenceDataStore store) =>
        {
            string location = Location(context);
            lock (store.Sync)
            {
                ReferenceDataStore.Node node = ReferenceDataStore.Find(store.ObjectsByLocation, location, "Объект классификации не найден");
                return new ClassificationObjectDto
                {
                    ObjectId = node.ObjectId,
                    TypeId = node.TypeId,
                    Name = node.Name,
                    Path = store.PathOf(node).Select(ReferenceDataStore.Identity).ToList()
                };
            }
        });

        api.MapGet("/element-groups/by-location", (HttpContext context, ReferenceDataStore store) =>
        {
            string location = Location(context);
            lock (store.Sync)
            {
                ReferenceDataStore.Node node = ReferenceDataStore.Find(store.GroupsByLocation, location, "Группа элементов не найдена");
                return new ElementGroupDto { ObjectId = node.ObjectId, TypeId = node.TypeId };
            }
        });

        api.MapGet("/element-catalogs/by-location", (HttpContext context, ReferenceDataStore store) =>
        {
            string location = Location(context);
            lock (store.Sync)
            {
                ReferenceDataStore.Node node = ReferenceDataStore.Find(store.CatalogsByLocation, location, "Каталог элементов не найден");
                return new ElementCatalogDto { ObjectId = node.ObjectId, TypeId = node.TypeId };
            }
        });

        // Whether the owner realizes every concept asked for: its own concepts and those of the groups
        // and catalogues it lies in count. An empty list of concepts is realized by any owner.
        api.MapPost("/owners/realizes", async (HttpContext context, ReferenceDataStore store) =>
        {
            RealizesRequestDto request;
            try
            {
                request = await context.Request.ReadFromJsonAsync<RealizesRequestDto>(new JsonSerializerOptions(JsonSerializerDefaults.Web), context.RequestAborted);
            }
            catch (Exception e) when (e is JsonException or InvalidOperationException)
            {
                throw new StandInException(400, "Неверный запрос", e.Message);
            }

            if (request?.Owner == null || request.Concepts == null)
            {
                throw new StandInException(400, "Неверный запрос", "Не заданы владелец или понятия");
            }

            if (request.Concepts.Any(concept => string.IsNullOrWhiteSpace(concept?.AbsoluteCode)))
            {
                throw new StandInException(400, "Неверный запрос", "Не задан абсолютный код понятия");
            }

            lock (store.Sync)
            {
                if (!store.ById.TryGetValue((request.Owner.TypeId, request.Owner.ObjectId), out ReferenceDataStore.Node owner))
                {
                    throw new StandInException(404, "Владелец не найден", $"Объект {request.Owner.ObjectId} типа {request.Owner.TypeId} не найден");
                }

                HashSet<string> realized = store.PathOf(owner).Append(owner).SelectMany(node => node.Concepts).ToHashSet(StringComparer.Ordinal);
                return request.Concepts.All(concept => realized.Contains(concept.AbsoluteCode.Trim()));
            }
        });
    }

    private static string Location(HttpContext context)
    {
        string location = context.Request.Query["location"].ToString();
        if (string.IsNullOrWhiteSpace(location))
        {
            throw new StandInException(400, "Неверный запрос", "Не задано местоположение (location)");
        }

        return location;
    }
}

/// <summary>
/// The data of the stand-in reference-data server: catalogues hold element groups (which may hold
/// further groups) and classification objects; every node has a type id, an object id unique within
/// its type, a name, a location string and the concept codes it realizes. Seeded from a JSON file
/// that nests the tree; read under <see cref="Sync"/>.
/// </summary>
public class ReferenceDataStore
{
    public class Node
    {
        public long ObjectId { get; set; }

        public int TypeId { get; set; }

        public string Name { get; set; } = string.Empty;

        public string Location { get; set; }

        public List<string> Concepts { get; set; } = new();

        public List<Node> Groups { get; set; } = new();

        public List<Node> Objects { get; set; } = new();
    }

    [JsonIgnore]
    public object Sync { get; } = new();

    /// <summary>The tree as seeded: the catalogues, each holding its groups and objects.</summary>
    public List<Node> Catalogs { get; set; } = new();

    [JsonIgnore]
    public Dictionary<string, Node> CatalogsByLocation { get; } = new(StringComparer.Ordinal);

    [JsonIgnore]
    public Dictionary<string, Node> GroupsByLocation { get; } = new(StringComparer.Ordinal);

    [JsonIgnore]
    public Dictionary<string, Node> ObjectsByLocation { get; } = new(StringComparer.Ordinal);

    /// <summary>Every node by (type id, object id).</summary>
    [JsonIgnore]
    public Dictionary<(int TypeId, long ObjectId), Node> ById { get; } = new();

    private readonly Dictionary<Node, Node> _Parents = new();

    public static ReferenceDataStore Load(string path)
    {
        var store = JsonSerializer.Deserialize<ReferenceDataStore>(File.ReadAllText(path), new JsonSerializerOptions(JsonSerializerDefaults.Web));
        foreach (Node catalog in store.Catalogs)
        {
            store.Add(catalog, null, store.CatalogsByLocation);
        }

        return store;
    }

    private void Add(Node node, Node parent, Dictionary<string, Node> byLocation)
    {
        if (string.IsNullOrWhiteSpace(node.Location) || !byLocation.TryAdd(node.Location, node))
        {
            throw new InvalidDataException($"reference data: missing or repeated location '{node.Location}'");
        }

        if (!ById.TryAdd((node.TypeId, node.ObjectId), node))
        {
            throw new InvalidDataException($"reference data: repeated object {node.ObjectId} of type {node.TypeId}");
        }

        if (parent != null)
        {
            _Parents[node] = parent;
        }

        foreach (Node group in node.Groups)
        {
            Add(group, node, GroupsByLocation);
        }

        foreach (Node item in node.Objects)
        {
            Add(item, node, ObjectsByLocation);
        }
    }

    /// <summary>
    /// The node at the location among those given; 404 when there is none.
    /// </summary>
    public static Node Find(Dictionary<string, Node> nodes, string location, string notFound) =>
        nodes.TryGetValue(location, out Node node) ? node : throw new StandInException(404, notFound, $"{notFound}: нет объекта по местоположению '{location}'");

    /// <summary>
    /// The catalogue and groups the node lies in, root first.
    /// </summary>
    public List<Node> PathOf(Node node)
    {
        var path = new List<Node>();
        for (Node parent = _Parents.GetValueOrDefault(node); parent != null; parent = _Parents.GetValueOrDefault(parent))
        {
            path.Insert(0, parent);
        }

        return path;
    }

    public static IdentifiableObjectDto Identity(Node node) => new() { ObjectId = node.ObjectId, TypeId = node.TypeId };
}
