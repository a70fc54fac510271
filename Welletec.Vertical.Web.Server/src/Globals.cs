/*
 * Holds shared read-only settings: supported cultures, fixed role and product ids, per-platform
 * data and log folders, header names, a batch size, JSON serializer options, and a path read from
 * an environment variable.
 */
using System.Runtime.InteropServices;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;
using System.Text.Unicode;

namespace Welletec.Vertical.Web.Server;

internal static class Globals
{
	/// <summary>
	/// ConfigureLocalization compares this list case-sensitively with the first Accept-Language
	/// tag, so only a lowercase "ru" switches the culture.
	/// </summary>
	public static readonly string[] SupportedCultures = ["ru"];

	/// <summary>
	/// HasAdministratorsRole searches role claims for these ids as 32 hex digits without hyphens
	/// ("N" format).
	/// </summary>
	public static readonly Guid AdministratorsRoleId = Guid.Parse("8606E7B8-47E4-4CB6-AA29-F757E03492E8");

	public static readonly Guid CadTpVerticalAdministratorsRoleId = Guid.Parse("9BF4C648-C3D1-4787-B9C9-2A4391A82565");

	public static readonly Guid ComplexId = Guid.Parse("2AA1FFD1-5BC9-48B3-9B1A-017A4CF227B3");

	public static readonly Guid VerticalId = Guid.Parse("2199E8D6-5567-48E8-AC22-A70830571240");

	public static readonly Guid LoodsmanId = Guid.Parse("AD4BD229-1559-433D-BC59-3ED93AA68CE3");

	public static readonly Guid PolynomId = Guid.Parse("27188154-5086-4F1D-AE78-B63914F4ACC0");

	public static readonly Guid TempProductsKitId = Guid.Parse("03C884E9-FA42-415F-ACC2-EC3DF0CEAE68");

	/// <summary>
	/// On Windows this resolves under the machine-wide application data folder; on other systems it
	/// is /etc/welletec/vertical.
	/// </summary>
	public static readonly FileInfo ProductDataDirectory = new(RuntimeInformation.IsOSPlatform(OSPlatform.Windows)
		? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"WELLETEC", @"Vertical")
		: $@"{Path.DirectorySeparatorChar}etc{Path.DirectorySeparatorChar}welletec{Path.DirectorySeparatorChar}vertical");

	/// <summary>
	/// On Windows this path is built from ProductDataDirectory. Static field initializers run in
	/// textual order, so that field must stay declared above this one.
	/// </summary>
	public static readonly FileInfo ProductLogsDirectory = new(RuntimeInformation.IsOSPlatform(OSPlatform.Windows)
		? Path.Combine(ProductDataDirectory.FullName, "logs")
		: $@"{Path.DirectorySeparatorChar}var{Path.DirectorySeparatorChar}log{Path.DirectorySeparatorChar}welletec{Path.DirectorySeparatorChar}vertical");

	/// <summary>
	/// Used by GetAuthorization. ASP.NET Core header lookups ignore case, so the lowercase name
	/// matches "Authorization".
	/// </summary>
	public static readonly string CommonAuthHeader = "authorization";

	public static readonly string LoodsmanAuthHeader = "web-loodsman-session";

	public static readonly string VerticalContextHeader = "tech-data-context";

	/// <summary>
	/// Passed to BoundedTaskRunner when template links are resolved in
	/// DocumentationParametersHelper.
	/// </summary>
	public static readonly int BatchSize = 10;

	/// <summary>
	/// The folder of the distribution files that the administration actions restore from, relative to
	/// the working directory.
	/// </summary>
	public static readonly string RestoreFilesPath = "./RestoreFiles";

	/// <summary>
	/// Свойства сериализатора JSON по умолчанию
	/// </summary>
	public static readonly JsonSerializerOptions DefaultJsonSerializerOptions = new()
	{
		Encoder = JavaScriptEncoder.Create(UnicodeRanges.BasicLatin, UnicodeRanges.Cyrillic),
		WriteIndented = true,
	};

	/// <summary>
	/// Свойства сериализатора JSON по умолчанию для конфигурационных файлов
	/// </summary>
	public static readonly JsonSerializerOptions ConfigJsonSerializerOptions = new()
	{
		TypeInfoResolver = new DefaultJsonTypeInfoResolver(),
		Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
		WriteIndented = true
	};

	public static string GetCodPath()
	{
		// The machine-level variable wins, and the process-level one is read only when it is null
		// or empty. On non-Windows systems the machine target yields nothing, so only the process
		// variable applies.
		var codPath = Environment.GetEnvironmentVariable("WELLETEC_COD_PATH", EnvironmentVariableTarget.Machine);

		if (String.IsNullOrEmpty(codPath))
		{
			codPath = Environment.GetEnvironmentVariable("WELLETEC_COD_PATH");
		}

		// Returns an empty string, never null, when neither variable is set.
		return codPath ?? string.Empty;
	}
}
