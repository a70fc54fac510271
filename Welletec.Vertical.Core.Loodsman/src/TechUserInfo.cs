namespace Welletec.Vertical.Core.Loodsman;

/// <summary>
/// Информация о пользователе.
/// </summary>
internal class TechUserInfo : ITechUserInfo
{
    public TechUserInfo(TechUserInfoDto data)
    {
        // Роли приходят строками вида "8606E7B847E44CB6AA29F757E03492E8"; пустые части пропускаются.
        Roles = (data.Roles ?? new List<string>())
            .Where(role => !string.IsNullOrWhiteSpace(role))
            .Select(role => Guid.Parse(role.Trim()))
            .ToList();
    }

    /// <summary>
    /// Роли, которые назначены пользователю.
    /// </summary>
    public List<Guid> Roles { get; }

    public TechUserInfoDto ToDto()
    {
        return new TechUserInfoDto { Roles = Roles.Select(role => role.ToString("N").ToUpperInvariant()).ToList() };
    }
}
