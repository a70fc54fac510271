// Stand-in for the common server: its store (users, products kits, the token key and the profiles),
// loaded from Data/users.json, Data/products-kits.json and Data/common-private-key.pem.
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text.Json;
using Microsoft.IdentityModel.Tokens;
using Welletec.Common.Web.DataModels;

namespace StandInServer.Common;

/// <summary>
/// The data of the stand-in common server. Endpoints read and change it under <see cref="Sync"/>.
/// </summary>
public class CommonStore
{
    /// <summary>
    /// Issuer and audience of the tokens (as the web server's JwtTokenOptions expects).
    /// </summary>
    public const string Issuer = "Welletec";

    /// <summary>
    /// The claim type of the roles: the long role type, which the web server reads both as the identity's
    /// role claim type and as "the first claim whose type contains /role" (role ids in "N" form, joined by ';').
    /// </summary>
    public const string RoleClaim = ClaimTypes.Role;

    /// <summary>
    /// How long a token lives.
    /// </summary>
    public static readonly TimeSpan TokenLifetime = TimeSpan.FromHours(8);

    /// <summary>
    /// The placeholder in products-kits.json for this stand-in's own address.
    /// </summary>
    public const string SelfPlaceholder = "{self}";

    private static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web);

    private readonly RsaSecurityKey _Key;

    private CommonStore(List<CommonUser> users, List<ProductsKitDto> kits, RsaSecurityKey key)
    {
        Users = users;
        Kits = kits;
        _Key = key;
    }

    public object Sync { get; } = new();

    public List<CommonUser> Users { get; }

    public List<ProductsKitDto> Kits { get; }

    /// <summary>
    /// The profiles by (application, user); a null user is the application's shared profile. Each is
    /// the root node of its tree.
    /// </summary>
    public Dictionary<(Guid ApplicationId, Guid? UserId), ProfileNodeRecord> Profiles { get; } = new();

    public static CommonStore Load(string dataFolder)
    {
        var users = JsonSerializer.Deserialize<List<CommonUser>>(File.ReadAllText(Path.Combine(dataFolder, "users.json")), Json);
        var kits = JsonSerializer.Deserialize<List<ProductsKitDto>>(File.ReadAllText(Path.Combine(dataFolder, "products-kits.json")), Json);
        var rsa = RSA.Create();
        rsa.ImportFromPem(File.ReadAllText(Path.Combine(dataFolder, "common-private-key.pem")));
        return new CommonStore(users, kits, new RsaSecurityKey(rsa));
    }

    /// <summary>
    /// The user with this name and password; 401 otherwise.
    /// </summary>
    public CommonUser SignIn(string userName, string password)
    {
        CommonUser user = Users.FirstOrDefault(item => string.Equals(item.UserName, userName, StringComparison.OrdinalIgnoreCase));
        if (user == null || user.Password != password)
        {
            throw new StandInException(401, "Неверное имя пользователя или пароль", $"Пользователь '{userName}' не найден или пароль неверен.");
        }

        return user;
    }

    public ProductsKitDto KitById(Guid id) =>
        Kits.FirstOrDefault(item => item.Id == id) ?? throw new StandInException(404, "Набор продуктов не найден", $"Набор продуктов {id} не найден.");

    /// <summary>
    /// Issues a signed token for the user: name, nameidentifier (the user's profile id), pkid and pkts
    /// (the kit and its time stamp in Unix milliseconds) and the roles.
    /// </summary>
    public string IssueToken(CommonUser user)
    {
        ProductsKitDto kit = KitById(user.ProductsKitId);
        var claims = new List<Claim>
        {
            new("name", user.UserName),
            new("nameidentifier", user.Id.ToString()),
            new("pkid", kit.Id.ToString()),
            new("pkts", kit.TimeStamp.ToUnixTimeMilliseconds().ToString(), ClaimValueTypes.Integer64),
        };
        if (user.Roles.Count > 0)
        {
            claims.Add(new Claim(RoleClaim, string.Join(";", user.Roles.Select(role => role.ToString("N").ToUpperInvariant()))));
        }

        DateTime now = DateTime.UtcNow;
        var token = new JwtSecurityToken(Issuer, Issuer, claims, now, now + TokenLifetime, new SigningCredentials(_Key, SecurityAlgorithms.RsaSha256));
        return new JwtSecurityTokenHandler().WriteToken(token);
    }

    /// <summary>
    /// The user of a token this server issued (signature, issuer, audience and lifetime checked), or
    /// null if the token is not valid.
    /// </summary>
    public CommonUser UserOfToken(string token)
    {
        if (string.IsNullOrWhiteSpace(token))
        {
            return null;
        }

        var handler = new JwtSecurityTokenHandler { MapInboundClaims = false };
        var parameters = new TokenValidationParameters
        {
            ValidIssuer = Issuer,
            ValidAudience = Issuer,
            IssuerSigningKey = _Key,
            ClockSkew = TimeSpan.FromMinutes(1),
        };
        try
        {
            ClaimsPrincipal principal = handler.ValidateToken(token, parameters, out _);
            string id = principal.FindFirst("nameidentifier")?.Value;
            return Guid.TryParse(id, out Guid userId) ? Users.FirstOrDefault(item => item.Id == userId) : null;
        }
        catch (Exception e) when (e is SecurityTokenException or ArgumentException)
        {
            return null;
        }
    }

    /// <summary>
    /// The user of the request's bearer token; 401 without a valid one.
    /// </summary>
    public CommonUser Caller(HttpContext context) =>
        UserOfToken(BearerToken(context))
            ?? throw new StandInException(401, "Требуется авторизация", "Запрос не содержит действительного токена доступа.");

    /// <summary>
    /// The token of the request's "Authorization: Bearer ..." header, or null.
    /// </summary>
    public static string BearerToken(HttpContext context)
    {
        string header = context.Request.Headers.Authorization.ToString().Trim();
        string token = header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header[7..].Trim() : header;
        return token.Length == 0 ? null : token;
    }

    /// <summary>
    /// A copy of a kit in which "{self}" is this stand-in's address as the request reached it.
    /// </summary>
    public static ProductsKitDto Resolve(ProductsKitDto kit, HttpRequest request)
    {
        string self = $"{request.Scheme}://{request.Host}";
        return new ProductsKitDto
        {
            Id = kit.Id,
            Name = kit.Name,
            TimeStamp = kit.TimeStamp,
            Products = (kit.Products ?? []).Select(product => new ProductsKitProductDto
            {
                Id = product.Id,
                Name = product.Name,
                WebServer = product.WebServer == null ? null : new ProductWebServerDto
                {
                    Identifier = product.WebServer.Identifier,
                    RemoteAddress = product.WebServer.RemoteAddress?.Replace(SelfPlaceholder, self),
                },
                Database = product.Database == null ? null : new ProductDatabaseDto { Configuration = product.Database.Configuration },
            }).ToList(),
        };
    }
}

/// <summary>
/// A user of Data/users.json; the id is both the user's SSO id and profile id.
/// </summary>
public class CommonUser
{
    public string UserName { get; set; }

    public string Password { get; set; }

    public string FullName { get; set; }

    public Guid Id { get; set; }

    public Guid ProductsKitId { get; set; }

    public List<Guid> Roles { get; set; } = new();

    /// <summary>
    /// Whether the user is in one of the administrators' roles.
    /// </summary>
    public bool IsAdministrator => Roles.Any(role => AdministratorRoles.Contains(role));

    /// <summary>
    /// The administrators' role ids (the web server's AdministratorsRoleId and CadTpVerticalAdministratorsRoleId).
    /// </summary>
    public static readonly Guid[] AdministratorRoles = [new("8606E7B8-47E4-4CB6-AA29-F757E03492E8"), new("9BF4C648-C3D1-4787-B9C9-2A4391A82565")];
}

/// <summary>
/// A node of a profile: named children and parameters, in the order they were added.
/// </summary>
public class ProfileNodeRecord
{
    public string Name { get; set; }

    public List<ProfileNodeRecord> Children { get; } = new();

    public List<ProfileParameterDto> Parameters { get; } = new();
}
