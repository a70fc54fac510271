/*
 * Restores presentation models from a distributive JSON file into the application profile, as one
 * action of the restore group. Process runs three steps in order: it reads and parses the file,
 * checks the session's Loodsman product for a web server address and a database configuration, and
 * then writes the array under that configuration's PresentationModels node through
 * SavePresentationModelsAsync. A step is marked Success only after its work finishes, so whichever
 * step is open when something throws is the one marked Error.
 */
using Welletec.Vertical.Core.Loodsman;
using Welletec.Vertical.Core.Metadata;
using Welletec.Common.Web.Client;
using Welletec.Common.Web.DataModels;
using Welletec.Common.Web.Profiles;
using Welletec.Vertical.Core;
using System.IO;
using System.Text.Json.Nodes;

namespace Welletec.Vertical.Web.Administration.Actions
{
    /// <summary>
    /// Действие "Восстановление моделей представления".
    /// </summary>
    internal class RestorePresentationModelsAction : ActionBase
    {
        #region Fields

        /// <summary>
        /// Root folder for restore files, relative to the process working directory; the model file
        /// is looked up in its TreeModels subfolder.
        /// </summary>
        private readonly string _FilePath;

        #endregion

        #region Ctor

        /// <summary>
        /// Инициализирует новый экземпляр типа <see cref="RestorePresentationModelsAction"/>.
        /// </summary>
        public RestorePresentationModelsAction() : base()
        {
            _FilePath = "./RestoreFiles";
            Id = new Guid("A27B1F0C-9D23-4B41-B0AB-1F6F1E6D7C92");
            Group = new RestoreActionGroup();
        }

        #endregion

        #region Properties

        /// <inheritdoc/>
        public override Guid Id { get; }

        /// <inheritdoc/>
        public override string Name => Resources.RestorePresentationModelsAction;

        /// <inheritdoc/>
        public override IActionGroup Group { get; }

        #endregion

        #region ActionBase overrides

        /// <inheritdoc/>
        protected override async Task Process(CancellationToken cancellationToken)
        {
            // currentStep is reassigned at the start of each stage, so the catch block reports on
            // the stage that failed.
            var currentStep = AddStep(Resources.DownloadPresentationModelsFromFile);
            try
            {
                var filePath = Path.Combine(_FilePath, "TreeModels", "PresentationModels.json");
                if (!System.IO.File.Exists(filePath)) throw new FileNotFoundException(Resources.DistributivePresentationModelFileNotFound);
                var json = await System.IO.File.ReadAllTextAsync(filePath, cancellationToken);
                var jsonNode = JsonNode.Parse(json);
                // The file must hold a top-level JSON array; an object or scalar root gives null
                // here and is rejected on the next line.
                var modelArray = jsonNode as JsonArray;
                if (modelArray is null) throw new InvalidDataException(Resources.CantReadDistributivePresentationModelFile);
                currentStep.State = TechProcessState.Success;

                currentStep = AddStep(Resources.ReceiveingSessionInfo);
                UserSessionDto? sessionDescription = await SessionHelper.GetSessionDescriptionAsync(Context, cancellationToken);
                // Because of null-conditional access, a missing session, product kit, product list
                // or Loodsman entry all give a null loodsmanInfo and end in the same error.
                ProductsKitProductDto? loodsmanInfo = sessionDescription?.ProductsKit?.Products?.FirstOrDefault(item => item.Id == Globals.LoodsmanId);
                if (loodsmanInfo is null) throw new InvalidDataException(Resources.CantGetSessionInfo);
                if (string.IsNullOrEmpty(loodsmanInfo.WebServer?.RemoteAddress)) throw new InvalidOperationException(Resources.LoodsmanAddressIsEmpty);
                if (string.IsNullOrEmpty(loodsmanInfo.Database?.Configuration)) throw new InvalidOperationException(Resources.DatabaseDoesntExists);
                currentStep.State = TechProcessState.Success;

                currentStep = AddStep(Resources.ProcessingSavePresentationModels);
                // Names are collected only for the result text; an item that is null or has no
                // displayName gives null, which is dropped when the list is joined. For example,
                // names A, null and B are reported as "A, B".
                var modelsNames = modelArray.Select(item => item?["displayName"]?.GetValue<string>()).ToList();
                await SavePresentationModelsAsync(Context, modelArray, loodsmanInfo.Database!.Configuration!, cancellationToken);
                currentStep.Result.Add(string.Format(Resources.PresentationModelsRestored, string.Join(", ", modelsNames.Where(item => !string.IsNullOrEmpty(item)))));
                currentStep.State = TechProcessState.Success;
            }
            catch (Exception ex)
            {
                currentStep.State = TechProcessState.Error;
                currentStep.Result = GetExceptionMessage(ex);
                // The failure is recorded on the step and then rethrown wrapped, with the original
                // as the inner exception, so the caller also sees the action fail.
                throw new InvalidDataException(Resources.CantRestorePresentationModel, ex);
            }
        }

        /// <inheritdoc/>
        protected override async Task<List<string>> PreCheckProcess(CancellationToken cancellationToken)
        {
            try
            {
                ProfileNode? profileNode = await GetProfileNode(["PresentationModels"], false, cancellationToken);
                var paramValue = await profileNode.ChildNodes.GetAllAsync(cancellationToken);
                if (paramValue == null || !paramValue.Any())
                    return [];
            }
            catch (Welletec.NotFoundException)
            {
                return [];
            }

            // Reached only when the root PresentationModels node exists and has at least one
            // child; a NotFoundException or an empty child list gives no warnings.
            return [Resources.ParamValueAlreadySet];

        }

        #endregion

        #region Helpers

        /// <summary>
        /// Opens the application profile through a ProfilesClient built on the context's HTTP
        /// client, ensures the node path databaseName/PresentationModels, and writes the whole
        /// array there in one call.
        /// </summary>
        private static async Task SavePresentationModelsAsync(ActionExecutionContext actionContext, JsonArray presentationModels, string databaseName, CancellationToken cancellationToken)
        {
            var profile = await Welletec.Common.Web.Profiles.Profile.OpenAsync(new ProfilesClient(actionContext.CreateHttpClient(cancellationToken)), VerticalEnvironment.ApplicationId, null, cancellationToken) ??
                throw new InvalidOperationException(Resources.FailedToWritePresentationModels);
            try
            {
                var profileNode = await profile.EnsureNodeAsync(new List<string>() { databaseName, "PresentationModels" }, cancellationToken);
                await profileNode.WritePresentationModelsJsonAsync(presentationModels, cancellationToken);
            }
            catch
            {
                // Any failure while ensuring the node or writing is replaced by this single
                // message without the original exception, so Process only ever shows
                // FailedToWritePresentationModels for this stage.
                throw new InvalidOperationException(Resources.FailedToWritePresentationModels);
            }
        }
        #endregion
    }
}
