/*
 * Builds the report builder context that later report generation works from. Create reads the
 * server address from the WELLETEC_CAS_URL environment variable and exchanges the caller's token
 * for a server token. It then makes a factory holding both, and BuildContext loads the context
 * data, presentation tree and configuration from the builder repository. It looks up the product
 * kit in the server session, loads the technological data model from a product profile, opens a
 * data repository and resolves the technology, main object and optional documents package. Each
 * step that gets no usable result throws InvalidOperationException, so a returned context always
 * has a technology and a main object.
 */
using Welletec.Common.Web.DataModels;
using Welletec.Vertical.Core;
using Welletec.Vertical.Core.Implementations;
using Welletec.Vertical.Core.Loodsman;
using Welletec.Vertical.Loodsman;
using Welletec.Vertical.Polynom;
using Welletec.Vertical.Web;
using Welletec.Vertical.Web.Administration;

namespace Welletec.Vertical.Reports.Builder
{
    /// <summary>
    /// Holds the server address and exchanged token so that every HTTP client made in BuildContext
    /// and its helpers authenticates the same way.
    /// </summary>
    internal class ReportBuilderContextFactory
    {
        /// <summary>
        /// Server token returned by ServerAccessTokenFactory, not the token the caller passed to
        /// Create; CreateHttpClient sends it as the Bearer header and refuses to build a client
        /// when it is empty.
        /// </summary>
        private readonly string _AccessToken;
        private readonly string _ServerAddress;

        /// <summary>
        /// Type name that the technology object must be an instance of in BuildContext; the
        /// initializer is its value unless the model constants filled with this instance assign it.
        /// </summary>
        [TechConstant]
        private readonly string _COMMON_TECHNOLOGY_TYPE = "Технология";

        /// <summary>
        /// Private, so instances come only from Create, which guarantees the token has already been
        /// exchanged.
        /// </summary>
        private ReportBuilderContextFactory(string serverAddress, string accessToken)
        {
            _ServerAddress = serverAddress;
            _AccessToken = accessToken;
        }

        #region Публичные методы

        public static async Task<ReportBuilderContext> Create(string serverIdentifier, string accessToken, ReportBuilderRepository builderRepository, CancellationToken cancellationToken)
        {
            // Получаем данные сервера
            string? serverLocalAddress = Environment.GetEnvironmentVariable("WELLETEC_CAS_URL", EnvironmentVariableTarget.Machine) ?? Environment.GetEnvironmentVariable("WELLETEC_CAS_URL");
            // The machine-level variable takes precedence over the process-level one; only a
            // missing variable in both is rejected here, while an empty value passes on to token
            // exchange.
            if (serverLocalAddress == null) throw new InvalidOperationException("Переменная окружения 'WELLETEC_CAS_URL' не найдена.");

            // Получаем токен для доступа к серверу
            string serverAccessToken = await ServerAccessTokenFactory.Create(accessToken, serverIdentifier, serverLocalAddress, cancellationToken);

            // Создаём фабрику
            var factory = new ReportBuilderContextFactory(serverLocalAddress, serverAccessToken);

            // Возвращём собранный контекст
            return await factory.BuildContext(builderRepository, cancellationToken);
        }

        #endregion

        #region Закрытые методы

        /// <summary>
        /// Repository data is loaded and checked first, then the product kit and model through the
        /// server, and the technology objects last, since opening the data repository needs both
        /// the Loodsman client and the model.
        /// </summary>
        private async Task<ReportBuilderContext> BuildContext(ReportBuilderRepository builderRepository, CancellationToken cancellationToken)
        {
            var contextDto = await builderRepository.GetReportBuilderContext(cancellationToken);
            if (contextDto == null) throw new InvalidOperationException(Resources.CantLoadReportBuilderContext);

            var presentationModel = await builderRepository.GetPresentationModel(cancellationToken);
            if (presentationModel == null) throw new InvalidOperationException(Resources.CantLoadReportBuilderTree);

            var builderConfig = await builderRepository.GetReportBuilderConfiguration(cancellationToken);
            if (builderConfig == null) throw new InvalidOperationException(Resources.FailedToLoadReportBuilderConfiguration);

            var productKit = await GetProductKitInfo(Globals.LoodsmanId, cancellationToken);
            // Both the web server address and the database configuration must be non-empty; a
            // missing product, web server or database fails the same check through the
            // null-conditional chain.
            if (string.IsNullOrEmpty(productKit?.WebServer?.RemoteAddress) || string.IsNullOrEmpty(productKit.Database?.Configuration)) throw new InvalidOperationException(Resources.CantGetLoodsmanProductKitInfo);

            // The Loodsman client targets the product kit's web server rather than the
            // WELLETEC_CAS_URL address, but still carries the server token.
            var loodsmanClient = new LoodsmanClient(CreateHttpClient(productKit.WebServer.RemoteAddress));
            var techModel = await LoadModelAsync(productKit.Database.Configuration, cancellationToken);

            // Must run before the type check below, which reads the constant field marked for
            // filling.
            techModel.Constants.FillConstantFieldsValues(this);

            // Открываем БД отчёта
            var techDataRepository = TechDataRepositoryFactory.Open(loodsmanClient, polynomClient: null, techModel, new TechDataContextDto
            {
                ObjectId = contextDto.MainObjectId ?? contextDto.TechnologyId,
                DynamicMode = contextDto.DynamicModeSettings
            }, new TechUserInfoDto());

            // The technology id must resolve to an object of the technology type; an object of any
            // other type is rejected just like a missing one.
            var technology = await techDataRepository.Objects.GetById(contextDto.TechnologyId, cancellationToken);
            if (technology == null || !technology.IsInstanceOf(_COMMON_TECHNOLOGY_TYPE)) throw new InvalidOperationException(Resources.NotFoundTechnologyById);

            // A null, zero or negative main object id falls back to the technology itself; for
            // example MainObjectId = null gives mainObject == technology with no extra lookup.
            var mainObject = contextDto.MainObjectId is > 0 ? await techDataRepository.Objects.GetById(contextDto.MainObjectId.Value, cancellationToken) : technology;
            if (mainObject == null) throw new InvalidOperationException(Resources.NotFoundMainObjectById);

            // The package is optional: an id of null or 0 yields no package, while a positive id
            // that does not resolve, such as 5 with no object 5, throws on the next line.
            var documentsPackage = contextDto.DocumentsPackageId > 0 ? await techDataRepository.Objects.GetById(contextDto.DocumentsPackageId.Value, cancellationToken) : null;
            if (contextDto.DocumentsPackageId > 0 && documentsPackage == null) throw new InvalidOperationException(Resources.NotFoundDocumentsPackageById);

            var tempPath = Path.Combine(builderRepository.RepositoryPath, "Temp");
            // CreateDirectory does nothing when the folder already exists, so repeated builds
            // reuse the same Temp folder.
            Directory.CreateDirectory(tempPath);

            return new ReportBuilderContext(technology, mainObject, new TechDocumentsPackageParameters(contextDto.Parameters))
            {
                PresentationModel = presentationModel,
                DocumentsPackage = documentsPackage,
                TemporaryPath = tempPath,
                Configuration = builderConfig
            };
        }

        /// <summary>
        /// Asks the server at the WELLETEC_CAS_URL address for the current session and returns the
        /// first product whose id matches; a missing session, kit or product list gives null.
        /// </summary>
        private async Task<ProductsKitProductDto?> GetProductKitInfo(Guid productId, CancellationToken cancellationToken)
        {
            var sessionResponse = await new Welletec.Common.Web.Client.AuthenticationClient(CreateHttpClient(_ServerAddress)).GetSessionAsync(cancellationToken);

            return sessionResponse?.ProductsKit?.Products?.FirstOrDefault(item => item.Id == productId);
        }

        /// <summary>
        /// Reads the model stored as bytes in the application profile under the path databaseName /
        /// Models / Default and builds it with TechModelFactory.
        /// </summary>
        private async Task<ITechModel> LoadModelAsync(string databaseName, CancellationToken cancellationToken)
        {
            var profiles = new Welletec.Common.Web.Client.ProfilesClient(CreateHttpClient(_ServerAddress));
            var profile = await Welletec.Common.Web.Profiles.Profile.OpenAsync(profiles, VerticalEnvironment.ApplicationId, cancellationToken: cancellationToken) ?? throw new InvalidOperationException("Не удалось открыть профиль продукта");
            var parameter = await profile.GetParameterAsync(new List<string> { databaseName, "Models", "Default" }, cancellationToken) ?? throw new InvalidOperationException("Отсутствует параметр профиля с данными модели технологических данных");
            // Every failure inside the try, including the empty-value check, is rethrown as one
            // generic read error with the original exception as inner.
            try
            {
                var source = parameter.GetValueAs<byte[]>();
                if (source.Length == 0) throw new InvalidOperationException("Не заполнен параметр профиля с данными модели технологических данных");

                return TechModelFactory.Load(TechModelBinarySerializer.Deserialize(source));
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("Не удалось прочитать данные модели технологических данных", ex);
            }
        }

        /// <summary>
        /// Creates a new client on each call; the Uri constructor throws for a relative or
        /// malformed address.
        /// </summary>
        private HttpClient CreateHttpClient(string serverAddress)
        {
            if (string.IsNullOrEmpty(_AccessToken)) throw new InvalidOperationException("Токен авторизации отсутствует.");

            var client = new HttpClient
            {
                DefaultRequestHeaders =
                {
                    Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _AccessToken)
                },
                BaseAddress = new Uri(serverAddress)
            };

            return client;
        }

        #endregion
    }
}
