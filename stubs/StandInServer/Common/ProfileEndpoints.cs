// Stand-in for the common server: the profile store (per application a shared profile and one per
// user; trees of named nodes holding named, typed parameters), kept in memory while it runs.
using System.Globalization;
using Microsoft.AspNetCore.Mvc;
using Welletec.Common.Web.DataModels;
using Welletec.Common.Web.Profiles;

namespace StandInServer.Common;

/// <summary>
/// The profile calls under /api/common/profiles/{applicationId}. Every call takes the query
/// "userId" (absent: the shared profile) and "path" (repeated: the node names from the root).
/// A user may open only the shared profile and his own, an administrator any.
/// </summary>
public static class ProfileEndpoints
{
    public static void Map(RouteGroupBuilder profiles)
    {
        // Opens the profile, creating it if it is new.
        profiles.MapGet("", (Guid applicationId, [FromQuery] Guid? userId, HttpContext context, CommonStore store) =>
        {
            lock (store.Sync)
            {
                Open(store, context, applicationId, userId);
                return new { applicationId, userId };
            }
        });

        profiles.MapGet("/node", (Guid applicationId, [FromQuery] Guid? userId, [FromQuery] string[] path, HttpContext context, CommonStore store) =>
        {
            lock (store.Sync)
            {
                return NodeResult(Find(Open(store, context, applicationId, userId), path));
            }
        });

        // Ensures the node: creates the missing nodes along the path.
        profiles.MapPut("/node", (Guid applicationId, [FromQuery] Guid? userId, [FromQuery] string[] path, HttpContext context, CommonStore store) =>
        {
            lock (store.Sync)
            {
                return NodeResult(Ensure(Open(store, context, applicationId, userId), path));
            }
        });

        profiles.MapGet("/node/children", (Guid applicationId, [FromQuery] Guid? userId, [FromQuery] string[] path, HttpContext context, CommonStore store) =>
        {
            lock (store.Sync)
            {
                return Find(Open(store, context, applicationId, userId), path).Children.Select(NodeResult).ToList();
            }
        });

        profiles.MapPost("/node/children", (Guid applicationId, [FromQuery] Guid? userId, [FromQuery] string[] path, NodeRequest request, HttpContext context, CommonStore store) =>
        {
            lock (store.Sync)
            {
                ProfileNodeRecord node = Find(Open(store, context, applicationId, userId), path);
                string name = CheckName(request?.Name, "узла");
                if (node.Children.Any(item => item.Name == name))
                {
                    throw new StandInException(409, "Узел уже существует", $"Узел '{string.Join("/", path.Append(name))}' уже существует.");
                }

                var child = new ProfileNodeRecord { Name = name };
                node.Children.Add(child);
                return NodeResult(child);
            }
        });

        // Removes all child nodes with everything under them.
        profiles.MapDelete("/node/children", (Guid applicationId, [FromQuery] Guid? userId, [FromQuery] string[] path, HttpContext context, CommonStore store) =>
        {
            lock (store.Sync)
            {
                Find(Open(store, context, applicationId, userId), path).Children.Clear();
                return Results.NoContent();
            }
        });

        profiles.MapGet("/node/parameters", (Guid applicationId, [FromQuery] Guid? userId, [FromQuery] string[] path, HttpContext context, CommonStore store) =>
        {
            lock (store.Sync)
            {
                return Find(Open(store, context, applicationId, userId), path).Parameters.Select(Copy).ToList();
            }
        });

        profiles.MapPost("/node/parameters", (Guid applicationId, [FromQuery] Guid? userId, [FromQuery] string[] path, ProfileParameterDto parameter, HttpContext context, CommonStore store) =>
        {
            lock (store.Sync)
            {
                ProfileNodeRecord node = Find(Open(store, context, applicationId, userId), path);
                ProfileParameterDto added = Checked(parameter);
                if (node.Parameters.Any(item => item.Name == added.Name))
                {
                    throw new StandInException(409, "Параметр уже существует", $"Параметр '{string.Join("/", path.Append(added.Name))}' уже существует.");
                }

                node.Parameters.Add(added);
                return Copy(added);
            }
        });

        // Ensures the parameter: creates the missing nodes along the path and, if the parameter is
        // missing, the parameter as sent; an existing parameter is answered as it is.
        profiles.MapPut("/node/parameters", (Guid applicationId, [FromQuery] Guid? userId, [FromQuery] string[] path, ProfileParameterDto parameter, HttpContext context, CommonStore store) =>
        {
            lock (store.Sync)
            {
                ProfileParameterDto wanted = Checked(parameter);
                ProfileNodeRecord node = Ensure(Open(store, context, applicationId, userId), path);
                ProfileParameterDto existing = node.Parameters.FirstOrDefault(item => item.Name == wanted.Name);
                if (existing == null)
                {
                    node.Parameters.Add(existing = wanted);
                }

                return Copy(existing);
            }
        });

        profiles.MapGet("/parameter", (Guid applicationId, [FromQuery] Guid? userId, [FromQuery] string[] path, [FromQuery] string name, HttpContext context, CommonStore store) =>
        {
            lock (store.Sync)
            {
                return Copy(FindParameter(Find(Open(store, context, applicationId, userId), path), path, name));
            }
        });

        // Sets the value of a parameter; the value must fit its type.
        profiles.MapPut("/parameter", (Guid applicationId, [FromQuery] Guid? userId, [FromQuery] string[] path, [FromQuery] string name, ValueRequest request, HttpContext context, CommonStore store) =>
        {
            lock (store.Sync)
            {
                ProfileParameterDto parameter = FindParameter(Find(Open(store, context, applicationId, userId), path), path, name);
                string value = request?.Value ?? string.Empty;
                CheckValue(parameter.Name, parameter.ValueType, value);
                parameter.Value = value;
                return Copy(parameter);
            }
        });
    }

    public record NodeRequest(string Name);

    public record ValueRequest(string Value);

    /// <summary>
    /// The root of the profile, created if new; 401 without a valid token, 403 for another user's profile.
    /// </summary>
    private static ProfileNodeRecord Open(CommonStore store, HttpContext context, Guid applicationId, Guid? userId)
    {
        CommonUser caller = store.Caller(context);
        if (userId.HasValue && userId != caller.Id && !caller.IsAdministrator)
        {
            throw new StandInException(403, "Нет доступа к профилю", $"Пользователь '{caller.UserName}' не может открыть профиль пользователя {userId}.");
        }

        if (!store.Profiles.TryGetValue((applicationId, userId), out ProfileNodeRecord root))
        {
            store.Profiles[(applicationId, userId)] = root = new ProfileNodeRecord { Name = string.Empty };
        }

        return root;
    }

    private static ProfileNodeRecord Find(ProfileNodeRecord root, string[] path)
    {
        ProfileNodeRecord node = root;
        foreach (string name in path ?? [])
        {
            node = node.Children.FirstOrDefault(item => item.Name == name)
                ?? throw new StandInException(404, "Узел профиля не найден", $"Узел '{string.Join("/", path)}' не найден.");
        }

        return node;
    }

    private static ProfileNodeRecord Ensure(ProfileNodeRecord root, string[] path)
    {
        ProfileNodeRecord node = root;
        foreach (string name in path ?? [])
        {
            ProfileNodeRecord child = node.Children.FirstOrDefault(item => item.Name == name);
            if (child == null)
            {
                node.Children.Add(child = new ProfileNodeRecord { Name = CheckName(name, "узла") });
            }

            node = child;
        }

        return node;
    }

    private static ProfileParameterDto FindParameter(ProfileNodeRecord node, string[] path, string name) =>
        node.Parameters.FirstOrDefault(item => item.Name == name)
            ?? throw new StandInException(404, "Параметр профиля не найден", $"Параметр '{string.Join("/", (path ?? []).Append(name))}' не найден.");

    private static object NodeResult(ProfileNodeRecord node) => new { name = node.Name };

    private static ProfileParameterDto Copy(ProfileParameterDto parameter) =>
        new() { Name = parameter.Name, Value = parameter.Value, ValueType = parameter.ValueType };

    private static string CheckName(string name, string what) =>
        string.IsNullOrWhiteSpace(name) ? throw new StandInException(400, $"Не указано имя {what}") : name;

    /// <summary>
    /// A new parameter from a request: a name, a known type and a value that fits it.
    /// </summary>
    private static ProfileParameterDto Checked(ProfileParameterDto parameter)
    {
        if (parameter == null)
        {
            throw new StandInException(400, "Не указан параметр");
        }

        string name = CheckName(parameter.Name, "параметра");
        if (!Enum.IsDefined(parameter.ValueType))
        {
            throw new StandInException(400, "Неизвестный тип значения", $"Тип значения параметра '{name}' неизвестен: {parameter.ValueType}.");
        }

        string value = parameter.Value ?? string.Empty;
        CheckValue(name, parameter.ValueType, value);
        return new ProfileParameterDto { Name = name, Value = value, ValueType = parameter.ValueType };
    }

    /// <summary>
    /// 400 unless the value fits the type: Int a whole number, Bool 1/0/true/false, Binary and Blob
    /// base64; an empty value fits every type.
    /// </summary>
    private static void CheckValue(string name, ProfileParameterValueType type, string value)
    {
        bool fits = value.Length == 0 || type switch
        {
            ProfileParameterValueType.Int => long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out _),
            ProfileParameterValueType.Bool => value is "0" or "1" || bool.TryParse(value, out _),
            ProfileParameterValueType.Binary or ProfileParameterValueType.Blob => Convert.TryFromBase64String(value, new byte[value.Length], out _),
            _ => true,
        };
        if (!fits)
        {
            throw new StandInException(400, "Значение не подходит к типу параметра", $"Значение параметра '{name}' не подходит к типу {type}.");
        }
    }
}
