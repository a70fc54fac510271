// Stand-in for the maker's outside common-server client library (namespace Welletec.Common.Web.DataModels):
// what the authentication calls answer.

namespace Welletec.Common.Web.DataModels;

/// <summary>
/// The session of the user whose token a request carries.
/// </summary>
public class UserSessionDto
{
    /// <summary>
    /// Gets or sets the products kit of the session.
    /// </summary>
    public ProductsKitDto ProductsKit { get; set; }
}

/// <summary>
/// A token issued by the common server.
/// </summary>
public class AuthResponseDto
{
    /// <summary>
    /// Gets or sets the access token (a signed JWT).
    /// </summary>
    public string AccessToken { get; set; }
}

/// <summary>
/// A refusal to issue a token.
/// </summary>
public class AuthErrorDto
{
    /// <summary>
    /// Gets or sets the error code, e.g. "invalid_token".
    /// </summary>
    public string Error { get; set; }

    /// <summary>
    /// Gets or sets the text that explains the refusal.
    /// </summary>
    public string ErrorDescription { get; set; }
}

/// <summary>
/// The answer that asks for a second authentication factor (the stand-in never asks for one).
/// </summary>
public class Auth2RequestDto
{
}

/// <summary>
/// The answer that asks to register a second authentication factor (the stand-in never asks for one).
/// </summary>
public class Auth2RegistrationRequestDto
{
}
