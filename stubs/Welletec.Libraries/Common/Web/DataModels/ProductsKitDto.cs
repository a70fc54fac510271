// Stand-in for the maker's outside common-server client library (namespace Welletec.Common.Web.DataModels):
// a products kit, the products in it, their web servers and databases.

namespace Welletec.Common.Web.DataModels;

/// <summary>
/// A products kit: the set of products (servers and databases) that a user works with.
/// </summary>
public class ProductsKitDto
{
    /// <summary>
    /// Gets or sets the kit's identifier (the token's claim "pkid").
    /// </summary>
    public Guid Id { get; set; }

    /// <summary>
    /// Gets or sets the kit's name.
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets when the kit was last changed (the token's claim "pkts", in Unix milliseconds).
    /// </summary>
    public DateTimeOffset TimeStamp { get; set; }

    /// <summary>
    /// Gets or sets the products of the kit.
    /// </summary>
    public List<ProductsKitProductDto> Products { get; set; }
}

/// <summary>
/// A product of a kit.
/// </summary>
public class ProductsKitProductDto
{
    /// <summary>
    /// Gets or sets the product's identifier.
    /// </summary>
    public Guid Id { get; set; }

    /// <summary>
    /// Gets or sets the product's name.
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets the product's web server, or null if it has none.
    /// </summary>
    public ProductWebServerDto WebServer { get; set; }

    /// <summary>
    /// Gets or sets the product's database, or null if it has none.
    /// </summary>
    public ProductDatabaseDto Database { get; set; }
}

/// <summary>
/// The web server of a product.
/// </summary>
public class ProductWebServerDto
{
    /// <summary>
    /// Gets or sets the server's identifier (what a server names itself by in the kit).
    /// </summary>
    public string Identifier { get; set; }

    /// <summary>
    /// Gets or sets the address at which clients reach the server.
    /// </summary>
    public string RemoteAddress { get; set; }
}

/// <summary>
/// The database of a product.
/// </summary>
public class ProductDatabaseDto
{
    /// <summary>
    /// Gets or sets the name of the database configuration.
    /// </summary>
    public string Configuration { get; set; }
}
