/*
 * Base class for long-running administrative actions. Start runs the subclass's Process on a
 * thread-pool task with a fresh cancellation source, and GetState maps that task's status to a
 * TechProcessState. PreCheck sets Context only while PreCheckProcess runs. Every helper that needs
 * Context throws InvalidOperationException when it is null, so helpers work only during PreCheck,
 * or after Start and before Stop. Product info read from the session description supplies the
 * addresses for the Loodsman and Polynom clients and the root of every profile path.
 * OpenTechDataRepository combines both clients with a tech model read from a profile parameter.
 */
using System.Text.Json;
using Welletec.Common.Web;
using Welletec.Common.Web.Client;
using Welletec.Common.Web.DataModels;
using Welletec.Common.Web.Profiles;
using Welletec.Vertical.Core;
using Welletec.Vertical.Core.Implementations;
using Welletec.Vertical.Core.Loodsman;
using Welletec.Vertical.Loodsman;
using Welletec.Vertical.Polynom;

namespace Welletec.Vertical.Web.Administration
{
    internal abstract class ActionBase : IAction, IDisposable
    {
        /// <summary>
        /// Steps is cleared on every Start and on Stop, so it only holds the steps of the current
        /// run; subclasses add to it through AddStep.
        /// </summary>
        public List<ActionStep> Steps { get; } = new();
        /// <summary>
        /// Each Start replaces this with a new source; Dispose disposes it but leaves the reference
        /// set.
        /// </summary>
        protected System.Threading.CancellationTokenSource? CancellationTokenSource { get; private set; }

        /// <summary>
        /// Helpers read this shared context; Start sets it for the run, PreCheck sets it only while
        /// it awaits, and Stop clears it.
        /// </summary>
        protected ActionExecutionContext? Context { get; private set; }
        protected Task? Task { get; private set; }

        public abstract Guid Id { get; }

        public abstract string Name { get; }

        public abstract IActionGroup Group { get; }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        public virtual TechProcessState GetState()
        {
            // The checks run in a fixed order. Task.IsCompleted is also true for canceled tasks,
            // so Canceled must be tested before the Failed condition. Anything still running or
            // waiting to run falls through to Executing.
            if (Task == null)
                return TechProcessState.None;

            if (Task.IsCanceled)
                return TechProcessState.Canceled;

            if (Task.IsFaulted || Task.IsCompleted && !Task.IsCompletedSuccessfully)
                return TechProcessState.Failed;

            if (Task.IsCompletedSuccessfully)
                return TechProcessState.Completed;

            return TechProcessState.Executing;
        }

        public virtual async Task<List<string>> PreCheck(ActionExecutionContext context,
               CancellationToken cancellationToken)
        {
            Context = context;
            var result = await PreCheckProcess(cancellationToken);
            Context = null;
            return result;
        }

        /// <summary>
        /// Each call clears Steps and replaces Context, the cancellation source and Task; the
        /// returned task is the same one GetState inspects.
        /// </summary>
        public virtual Task Start(ActionExecutionContext context)
        {
            Steps.Clear();
            Context = context;
            CancellationTokenSource = new();
            Task =
                Task.Run(() => Process(CancellationTokenSource.Token));
            return Task;
        }

        public virtual void Stop()
        {
            // Stop does nothing if Start was never called, or if cancellation was already
            // requested, so a second Stop returns early.
            if (CancellationTokenSource == null ||
                CancellationTokenSource.IsCancellationRequested)
                return;

            if (Task == null)
                return;

            // Cancel only signals the token; Process keeps running until it observes it. Context
            // is cleared right afterwards, so any helper that Process calls after this point
            // throws InvalidOperationException.
            CancellationTokenSource.Cancel();
            Steps.Clear();
            Context = null;
            Dispose();
        }

        public ActionDto ToDto()
        {
            return new ActionDto
            {
                Id = Id,
                Name = Name,
                Group = Group.ToDto()
            };
        }

        /// <summary>
        /// A new step starts in the Executing state; the subclass is expected to update its State
        /// as the work proceeds.
        /// </summary>
        protected ActionStep AddStep(string name)
        {
            var step = new ActionStep(name);
            step.State = TechProcessState.Executing;
            Steps.Add(step);
            return step;
        }

        /// <summary>
        /// Resolves the Loodsman product (Globals.LoodsmanId) from the session. Both the web server
        /// RemoteAddress and the database Configuration must be non-empty, otherwise
        /// InvalidDataException is thrown. The client's HttpClient targets RemoteAddress and
        /// carries the context's bearer token.
        /// </summary>
        protected async Task<LoodsmanClient> CreateLoosdmanClient(CancellationToken cancellationToken)
        {
            if (Context == null)
                throw new InvalidOperationException(Resources.ActionContextMissing);

            var openResult = await GetProductInfo(Globals.LoodsmanId, cancellationToken);
            if (string.IsNullOrEmpty(openResult?.WebServer?.RemoteAddress) ||
                string.IsNullOrEmpty(openResult.Database?.Configuration))
                throw new InvalidDataException(Resources.CantImportModel);

            var client = new LoodsmanClient(
                Context.CreateHttpClient(
                openResult.WebServer.RemoteAddress, cancellationToken
            )
            );

            if (client == null)
                throw new InvalidOperationException(Resources.LoodsmanClientNotCreated);

            return client;
        }

        /// <summary>
        /// Same steps as CreateLoosdmanClient, but for the product with Globals.PolynomId.
        /// </summary>
        protected async Task<PolynomClient> CreatePolynomClient(CancellationToken cancellationToken)
        {
            if (Context == null)
                throw new InvalidOperationException(Resources.ActionContextMissing);

            var openResult = await GetProductInfo(Globals.PolynomId, cancellationToken);
            if (string.IsNullOrEmpty(openResult?.WebServer?.RemoteAddress) ||
                string.IsNullOrEmpty(openResult.Database?.Configuration))
                throw new InvalidDataException(Resources.CantImportModel);

            var client = new PolynomClient(
                Context.CreateHttpClient(
                    openResult.WebServer.RemoteAddress, cancellationToken
                )
            );
            if (client == null)
                throw new InvalidOperationException(Resources.PolynomClientNotCreated);

            return client;
        }

        protected virtual void Dispose(bool disposing)
        {
            // Before the first Start there is no source to release.
            if (CancellationTokenSource == null)
                return;

            if (disposing)
            {
                CancellationTokenSource.Dispose();
            }
        }

        /// <summary>
        /// Fetches the session description again on each call and takes the first product whose Id
        /// matches. A null session, products kit or product list is reported the same way as a
        /// missing product: InvalidDataException with productId in the message.
        /// </summary>
        protected async Task<ProductsKitProductDto> GetProductInfo(Guid productId, CancellationToken cancellationToken)
        {
            if (Context == null)
                throw new InvalidOperationException(Resources.ActionContextMissing);

            ProductsKitProductDto? result = null;
            var session =
                await SessionHelper.GetSessionDescriptionAsync(Context, cancellationToken);

            result = session?.ProductsKit?.Products?.FirstOrDefault(item => item.Id == productId);

            if (result == null)
                throw new InvalidDataException(string.Format(Resources.Product_NotFound, productId));

            return result;
        }
        /// <summary>
        /// The profile path is rooted at the Loodsman database Configuration. For example,
        /// Configuration "Cfg" with path {"A","B"} looks up {"Cfg","A","B"}. When ensureNode is
        /// true, EnsureNodeAsync is used instead of GetNodeAsync. A null node gives
        /// NotFoundException, with the path joined by Path.Combine using the platform separator.
        /// </summary>
        protected async Task<ProfileNode> GetProfileNode(string[] path, bool ensureNode,
            CancellationToken cancellationToken)
        {
            if (Context == null)
                throw new InvalidOperationException(Resources.ActionContextMissing);

            var productInfo = await GetProductInfo(Globals.LoodsmanId, cancellationToken);
            if (productInfo == null)
                throw new InvalidDataException(
                    string.Format(
                        Resources.Product_NotFound,
                        Globals.LoodsmanId
                    )
                );

            if (string.IsNullOrEmpty(productInfo.Database?.Configuration))
                throw new InvalidDataException(
                    string.Format(
                        Resources.Product_DatabaseConfugurationMissing,
                        Globals.LoodsmanId
                    )
                );
            var profile = await OpenProfile(cancellationToken);
            var fullPath = new List<string> { productInfo.Database.Configuration };
            fullPath.AddRange(path);
            ProfileNode? node = null;
            if (ensureNode)
                node = await profile.EnsureNodeAsync(fullPath, cancellationToken);
            else
                node = await profile.GetNodeAsync(fullPath, cancellationToken);
            if (node == null)
                throw new NotFoundException(string.Format(Resources.ProfileNode_NotFound, Path.Combine(fullPath.ToArray())));

            return node;
        }

        /// <summary>
        /// Resolves the path the same way as GetProfileNode, but only reads an existing parameter;
        /// a missing one gives NotFoundException.
        /// </summary>
        protected async Task<ProfileParameter> GetProfileParameter(string[] path, CancellationToken cancellationToken)
        {
            if (Context == null)
                throw new InvalidOperationException(Resources.ActionContextMissing);

            var productInfo = await GetProductInfo(Globals.LoodsmanId, cancellationToken);
            if (productInfo == null)
                throw new InvalidDataException(
                    string.Format(
                        Resources.Product_NotFound,
                        Globals.LoodsmanId
                    )
                );

            if (string.IsNullOrEmpty(productInfo.Database?.Configuration))
                throw new InvalidDataException(
                    string.Format(
                        Resources.Product_DatabaseConfugurationMissing,
                        Globals.LoodsmanId
                    )
                );
            var profile = await OpenProfile(cancellationToken);
            var fullPath = new List<string> { productInfo.Database.Configuration };
            fullPath.AddRange(path);
            var parameter = await profile.GetParameterAsync(fullPath, cancellationToken);
            if (parameter == null)
                throw new NotFoundException(string.Format(Resources.ProfileParameter_NotFound, Path.Combine(fullPath.ToArray())));

            return parameter;
        }

        /// <summary>
        /// Passes the parameter name and value type to EnsureParameterAsync at the node path built
        /// the same way as in GetProfileNode.
        /// </summary>
        protected async Task<ProfileParameter> EnsureProfileParameter(string[] path, string parameterName,
            ProfileParameterValueType valueType, CancellationToken cancellationToken)
        {
            if (Context == null)
                throw new InvalidOperationException(Resources.ActionContextMissing);

            var productInfo = await GetProductInfo(Globals.LoodsmanId, cancellationToken);
            if (productInfo == null)
                throw new InvalidDataException(
                    string.Format(
                        Resources.Product_NotFound,
                        Globals.LoodsmanId
                    )
                );

            if (string.IsNullOrEmpty(productInfo.Database?.Configuration))
                throw new InvalidDataException(
                    string.Format(
                        Resources.Product_DatabaseConfugurationMissing,
                        Globals.LoodsmanId
                    )
                );
            var profile = await OpenProfile(cancellationToken);
            var fullPath = new List<string> { productInfo.Database.Configuration };
            fullPath.AddRange(path);
            var parameter =
                await profile.EnsureParameterAsync(fullPath,
                    new ProfileParameterDto { Name = parameterName, ValueType = valueType }, cancellationToken);
            if (parameter == null)
                throw new NotFoundException(string.Format(Resources.ProfileParameter_NotFound, Path.Combine(fullPath.ToArray())));

            return parameter;
        }

        protected async Task<ITechModel> LoadModel(CancellationToken cancellationToken)
        {
            try
            {
                // Any failure, whether in the profile lookups, the blob check or deserialization,
                // is rethrown as InvalidOperationException with the original as the inner
                // exception.
                return TechModelFactory.Load(
                    await LoadProfilesModel(cancellationToken));
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException(Resources.TechModelNotLoaded, ex);
            }
        }

        /// <summary>
        /// Connects through the common server address and VerticalEnvironment.ApplicationId. Each
        /// call opens the profile anew, so each helper above makes its own session and profile
        /// requests.
        /// </summary>
        protected async Task<Profile> OpenProfile(CancellationToken cancellationToken)
        {
            if (Context == null)
                throw new InvalidOperationException(Resources.ActionContextMissing);

            var profile = await Profile.OpenAsync(
                new ProfilesClient(
                    Context.CreateHttpClient(cancellationToken)), VerticalEnvironment.ApplicationId,
                cancellationToken: cancellationToken);
            if (profile == null)
                throw new InvalidOperationException(Resources.FailedToWriteVerticalGlobalSettings);

            return profile;
        }

        protected async Task<ITechDataRepository> OpenTechDataRepository(CancellationToken cancellationToken)
        {
            if (Context == null)
                throw new InvalidOperationException(Resources.ActionContextMissing);

            // Both clients are created, and the model loaded, before the repository is opened; any
            // of these steps throwing stops the method. The repository then gets empty context and
            // user-info DTOs.
            var loodsmanClient = await CreateLoosdmanClient(cancellationToken);
            var polynomClient = await CreatePolynomClient(cancellationToken);

            var techModel = await LoadModel(cancellationToken);

            var repository = TechDataRepositoryFactory.Open(
                loodsmanClient, polynomClient, techModel,
                new TechDataContextDto(), new TechUserInfoDto());
            if (repository == null)
                throw new InvalidOperationException(Resources.TechDataRepositoryNotOpened);

            return repository;
        }

        /// <summary>
        /// Subclasses do the action's work here; the token comes from the source that Stop cancels.
        /// </summary>
        protected abstract Task Process(CancellationToken cancellationToken);

        /// <summary>
        /// By default the pre-check reports no messages.
        /// </summary>
        protected virtual Task<List<string>> PreCheckProcess(CancellationToken cancellationToken)
        {
            return Task.FromResult(new List<string>());
        }

        private async Task<Welletec.Vertical.Core.DataModels.TechModelDto> LoadProfilesModel(CancellationToken cancellationToken)
        {
            // Reads the parameter at Configuration/Models/Default as a byte array; an empty array
            // is rejected before binary deserialization.
            var blobValue = (await GetProfileParameter(new[] { "Models", "Default" }, cancellationToken)).GetValueAs<byte[]>();

            if (blobValue.Length == 0)
                throw new InvalidOperationException(Resources.TechModelDataMissing);

            return TechModelBinarySerializer.Deserialize(
                blobValue);
        }

        /// <summary>
        /// Flattens an exception chain into messages, outermost first. For example, an
        /// InvalidOperationException wrapping an IOException yields [outer message, inner message].
        /// A null exception yields an empty list.
        /// </summary>
        protected List<string> GetExceptionMessage(Exception? exception)
        {
            var result = new List<string>();
            if (exception == null)
                return result;

            // For Loodsman client errors only the response body is used, and inner exceptions are
            // not followed. A body that is not valid JSON is added as it is.
            if (exception is Welletec.Vertical.Loodsman.LoodsmanClientException loodsmanException)
            {
                JsonDocument jdoc;
                try
                {
                    jdoc = JsonDocument.Parse(loodsmanException.Response);
                }
                catch (JsonException)
                {
                    result.Add(loodsmanException.Response);
                    return result;
                }
                // For a JSON object, "detail" is preferred and "title" is the fallback; an object
                // with neither adds nothing. A JSON null value adds an empty string. Any other
                // root kind, such as an array, adds the raw response.
                if (jdoc.RootElement.ValueKind == JsonValueKind.Object)
                {
                    if (jdoc.RootElement.TryGetProperty("detail", out var detail))
                    {
                        result.Add(detail.GetString() ?? string.Empty);
                    }
                    else if (jdoc.RootElement.TryGetProperty("title", out var title))
                    {
                        result.Add(title.GetString() ?? string.Empty);
                    }
                }
                else
                {
                    result.Add(loodsmanException.Response);
                }
            }
            else
            {
                result.Add(exception.Message);
                if (exception.InnerException != null)
                    result.AddRange((GetExceptionMessage(exception.InnerException)));
            }
            return result;
        }
    }
}
