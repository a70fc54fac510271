/*
 * Imports a technology model through a Loodsman web client and stores the result in the
 * application profile. It first reads the model already stored in the profile and checks its
 * format version. Process checks the session's Loodsman product entry, builds the client and keeps
 * the database name in fields that ImportModel and SaveModelAsync read later, so Process has to
 * run before them. Most stages run through RunStep, which records a progress step. Any exception
 * that reaches Process marks the latest step Failed with its message and is then rethrown.
 */
using Welletec.Common.Web;
using Welletec.Common.Web.Client;
using Welletec.Common.Web.DataModels;
using Welletec.Common.Web.Profiles;
using Welletec.Vertical.Core;
using Welletec.Vertical.Core.DataModels;
using Welletec.Vertical.Core.Implementations;
using Welletec.Vertical.Loodsman;
using Welletec.Vertical.Web.Administration.Helpers;
using System.IO;

namespace Welletec.Vertical.Web.Administration.Actions
{
    /// <summary>
    /// Действие "Обновление модели из Loodsman": импортирует модель из ЛОЦМАН:ПДМ и сохраняет её в профиль.
    /// Сравнивает версию формата модели, которая содержится в профиле, с текущей версией формата, и в случае 
    /// несоответствия, сообщает о необходимости выполнять обновление модели.
    /// <para>
    /// Два варианта выызова действия:
    /// <code>
    /// ./admin action 5324be54-42d4-4e19-b6b4-6967a0f57c15
    /// ./admin action --name=ImportModel
    /// </code>
    /// </para>
    /// </summary>
    internal class ImportModelAction : ActionBase, ITechModelSavedNotifier
    {
        public ImportModelAction() : base()
        {
            // The identifier is fixed so the action can be started by the same GUID shown in the
            // class summary.
            Id = new Guid("5324be54-42d4-4e19-b6b4-6967a0f57c15");
            Group = new ServiceActionGroup();
        }

        /// <summary>
        /// Raised only after SaveModelAsync has written the model to the profile. It carries the
        /// database name and a model loaded from the saved DTO.
        /// </summary>
        public event Action<TechModelSaveEventArgs>? TechModelSaved;

        public override Guid Id { get; }

        public override string Name => Resources.ImportModelAction;

        public override IActionGroup Group { get; }

        /// <summary>
        /// Останавливает выполнение обновления.
        /// </summary>
        public override void Stop()
        {
            // Dropping the client makes any ImportModel call after this point throw ImportFailed
            // instead of using a stale client.
            _LoodsmanClient = null;
            base.Stop();
        }

        /// <summary>
        /// Validates the session and sets up the client before importing. The session-info step is
        /// created before any check, so a failed check is reported against it by the catch block.
        /// </summary>
        protected override async Task Process(CancellationToken cancellationToken)
        {
            try
            {
                var step = AddStep(Resources.ReceiveingSessionInfo);
                if (Context == null)
                    throw new InvalidOperationException(Resources.AuthenticationFailed);

                var session = await SessionHelper.GetSessionDescriptionAsync(Context, cancellationToken);
                // The Loodsman entry is matched by Globals.LoodsmanId. A missing session, kit or
                // product list all collapse to null here and end in CantGetSessionInfo.
                var wsProducts = session?.ProductsKit?.Products?.FirstOrDefault(item => item.Id == Globals.LoodsmanId);
                if (wsProducts == default(ProductsKitProductDto))
                    throw new InvalidDataException(Resources.CantGetSessionInfo);
                if (string.IsNullOrEmpty(wsProducts.WebServer?.RemoteAddress))
                    throw new InvalidOperationException(Resources.LoodsmanAddressIsEmpty);
                if (string.IsNullOrEmpty(wsProducts.Database?.Configuration))
                    throw new InvalidOperationException(Resources.DatabaseDoesntExists);

                step.State = TechProcessState.Completed;

                // The client targets the Loodsman web server's remote address from the session.
                // The database configuration name becomes the first segment of the profile path
                // used when saving.
                var httpClient = Context.CreateHttpClient(wsProducts.WebServer.RemoteAddress, cancellationToken);
                _LoodsmanClient = new LoodsmanClient(httpClient);
                _DatabaseName = wsProducts.Database.Configuration;

                await ImportAndSaveModelAsync(cancellationToken);
            }
            catch (Exception ex)
            {
                // Whatever step was added last is assumed to be the one that failed. This covers
                // steps added inside RunStep and by the importer.
                var failedStep = Steps.LastOrDefault();
                if (failedStep != null)
                {
                    failedStep.Result = GetExceptionMessage(ex);
                    failedStep.State = TechProcessState.Failed;
                }
                throw;
            }
        }

        private async Task ImportAndSaveModelAsync(CancellationToken cancellationToken)
        {
            ITechModel? currentModel = null;
            // ContinueWith copies the loaded model out of the lambda, because RunStep only accepts
            // a Func<Task> with no result.
            await RunStep(Resources.DownloadingModel, () => LoadModelAsync(Context!, cancellationToken).ContinueWith(task => currentModel = task.Result, cancellationToken),
                cancellationToken);

            if (currentModel == null)
                throw new InvalidOperationException(Resources.FailedToReadModel);

            // A full version comparison is used here. LoadModelAsync has already aligned the build
            // number when the versions match at depth 2, so in that case only a difference at that
            // depth reaches this branch.
            if (currentModel.Version.CompareTo(TechVersions.Current) != 0)
            {
                // The stored version is attached to the download step so the report shows which
                // format the profile holds.
                Steps.LastOrDefault()!.Result = new List<string> { $"{Resources.TechModelVersion}: {currentModel.Version.ToDto()}" };
                // Adding a step that throws at once makes the catch in Process mark this new step
                // Failed with the update-required message. Execution never continues to the
                // import.
                await RunStep(Resources.ImportModelAction, () => { throw new InvalidOperationException(Resources.ImportImpossible_UpdateModel); }, cancellationToken);
            }

            TechModelDto? importModel = null;
            // No description is given, so no step is added here. The importer, which receives this
            // action, handles its own progress.
            await RunStep(null, () => ImportModel(currentModel, cancellationToken).ContinueWith(task => importModel = task.Result, cancellationToken),
                cancellationToken);
            if (importModel == null)
                throw new InvalidOperationException(Resources.ImportFailed);

            await RunStep(Resources.ModelSaving, () => SaveModelAsync(importModel, cancellationToken), cancellationToken);
            // Closes whichever step is last, which may have been added by the importer rather than
            // the save step.
            var lastStep = Steps.LastOrDefault();
            if (lastStep != null)
                lastStep.State = TechProcessState.Completed;
        }

        /// <summary>
        /// Adds a step only when a description is given. After the function finishes, it marks that
        /// step Completed only if it is still InProgress, so a state set inside the function is not
        /// overwritten.
        /// </summary>
        private async Task RunStep(string? description, Func<Task> func, CancellationToken cancellationToken)
        {
            // Cancellation is checked before the step is added, so a cancelled run leaves no new
            // step behind.
            cancellationToken.ThrowIfCancellationRequested();

            ActionStep? step = null;
            if (description != null)
                step = AddStep(description);
            await func();
            if (step?.State == TechProcessState.InProgress)
                step.State = TechProcessState.Completed;
        }

        private async Task<ITechModel?> LoadModelAsync(ActionExecutionContext context, CancellationToken cancellationToken)
        {
            // Returning null rather than throwing leads the caller to report FailedToReadModel.
            if (Context == null)
                return null;

            // The session is fetched again so the database name comes from the context passed in
            // rather than from the fields set in Process.
            var session = await SessionHelper.GetSessionDescriptionAsync(context, cancellationToken);
            var wsProducts = session?.ProductsKit?.Products?.FirstOrDefault(item => item.Id == Globals.LoodsmanId);
            if (wsProducts == default(ProductsKitProductDto))
                throw new InvalidDataException(Resources.CantGetSessionInfo);
            if (string.IsNullOrEmpty(wsProducts.WebServer?.RemoteAddress))
                throw new InvalidOperationException(Resources.LoodsmanAddressIsEmpty);
            if (string.IsNullOrEmpty(wsProducts.Database?.Configuration))
                throw new InvalidOperationException(Resources.DatabaseDoesntExists);

            var client = new ProfilesClient(Context.CreateHttpClient(cancellationToken));
            var verticalProfile = await Profile.OpenAsync(client, VerticalEnvironment.ApplicationId, cancellationToken: cancellationToken);
            if (verticalProfile == null)
                throw new InvalidOperationException(Resources.FailedToReadModel);

            // Reads parameter "Default" under the "Models" node of the database. This is the same
            // location SaveModelAsync writes to through the path {database, "Models"} and the name
            // "Default".
            var parameterPath = new List<string> { wsProducts.Database.Configuration, "Models", "Default" };
            var modelParameter = await verticalProfile.GetParameterAsync(parameterPath, cancellationToken);
            if (modelParameter == null)
                throw new InvalidOperationException(Resources.FailedToReadModel);

            // An empty byte array is treated the same as a missing parameter.
            byte[] value = modelParameter.GetValueAs<byte[]>();
            if (value.Length == 0)
                throw new InvalidOperationException(Resources.FailedToReadModel);

            var model = TechModelBinarySerializer.Deserialize(value);
            if (model == null)
                throw new InvalidOperationException(Resources.FailedToReadModel);

            var versionInfo = new TechVersionInfo(model.Version);
            // When the stored and current versions compare equal at depth 2, the stored build
            // number is replaced by the current one. This lets the full comparison in
            // ImportAndSaveModelAsync accept the model.
            if (TechVersions.Current.CompareTo(versionInfo, 2) == 0)
                model.Version.Build = TechVersions.Current.Build;

            return TechModelFactory.Load(model);
        }

        private async Task<TechModelDto> ImportModel(ITechModel currentModel, CancellationToken cancellationToken)
        {
            // Marks the download step Completed before the importer starts adding its own steps.
            var lastStep = Steps.LastOrDefault();
            if (lastStep != null)
                lastStep.State = TechProcessState.Completed;

            if (_LoodsmanClient == null)
                throw new InvalidOperationException(Resources.ImportFailed);

            // The importer receives this action as well as the client.
            var loodsmanHelper = new TechModelImporter(_LoodsmanClient, this);
            return await loodsmanHelper.ImportModelAsync(currentModel, cancellationToken);
        }

        private async Task SaveModelAsync(TechModelDto techModelDto, CancellationToken cancellationToken)
        {
            if (Context == null)
                throw new InvalidOperationException(Resources.AuthenticationFailed);

            var verticalProfile = await Profile.OpenAsync(new ProfilesClient(Context.CreateHttpClient(cancellationToken)), VerticalEnvironment.ApplicationId,
                cancellationToken: cancellationToken);
            // With no profile or no database name, the method returns without writing and without
            // raising TechModelSaved.
            if (verticalProfile == null || string.IsNullOrEmpty(_DatabaseName))
                return;

            const string parameterName = "Default";
            var parameterPath = new List<string> { _DatabaseName, "Models" };
            // The DTO describes a binary parameter with an empty value. It is only the template
            // used if EnsureParameterAsync has to create the parameter.
            var parameterDto = new ProfileParameterDto
            {
                Name = parameterName,
                Value = string.Empty,
                ValueType = ProfileParameterValueType.Binary
            };
            var parameter = await verticalProfile.EnsureParameterAsync(parameterPath, parameterDto, cancellationToken);
            // The real model bytes are written in a separate call after the parameter is known to
            // exist.
            await parameter.SetValueAsync(TechModelBinarySerializer.Serialize(techModelDto), cancellationToken);

            var newModel = TechModelFactory.Load(techModelDto);
            TechModelSaved?.Invoke(new TechModelSaveEventArgs(_DatabaseName, newModel));
        }
        /// <summary>
        /// Set in Process and cleared by Stop. ImportModel refuses to run while it is null.
        /// </summary>
        private LoodsmanClient? _LoodsmanClient;
        /// <summary>
        /// Starts empty. It holds the database configuration name from the session and is used as
        /// the profile path root when saving.
        /// </summary>
        private string _DatabaseName = string.Empty;
    }
}
