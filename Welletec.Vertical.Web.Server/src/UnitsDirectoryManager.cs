/*
 * Initializes the shared UnitsDirectory when InitializeAsync is called. Any failure is logged and
 * not rethrown, so the caller continues either way.
 */
using Welletec.Measurements;

namespace Welletec.Vertical.Web.Server;

// создаем экземпляр класса, который инициализирует справочник единиц измерений
internal class UnitsDirectoryManager
{
    private readonly ILogger<UnitsDirectoryManager> _Logger;

    public UnitsDirectoryManager(ILogger<UnitsDirectoryManager> logger)
    {
        _Logger = logger ?? throw new ArgumentNullException(nameof(logger));
    }

    public async Task InitializeAsync(CancellationToken cancellationToken)
    {
        //инициализируем справочник единиц измерений
        try
        {
            await UnitsDirectory.InitializeAsync(cancellationToken);
        }
        catch (Exception ex)
        {
            // The exception is swallowed, so the caller cannot tell whether the directory was
            // initialized.
            _Logger.LogError(ex, "Не удалось инициализировать менеджер единиц измерения");
        }
    }
}
