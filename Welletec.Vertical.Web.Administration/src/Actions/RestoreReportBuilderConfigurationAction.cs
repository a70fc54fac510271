/*
 * Restores a report-builder configuration from a local JSON file into a profile, as a background
 * action. Start clears the step list, creates a cancellation source and runs Process on the thread
 * pool. Process reads the file, takes a database configuration name from the session description,
 * and passes both to SaveBuilderConfiguration, which writes under that database's "Documentation"
 * profile node. Each stage appends an ActionStep that starts Running and ends Successfull or
 * Failed. GetState is derived only from the task status, and Stop cancels the token and disposes
 * the cancellation source.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Welletec.Common.Web;
using Welletec.Common.Web.Client;
using Welletec.Common.Web.Profiles;
using Welletec.Vertical.Core;
using Welletec.Vertical.Web.Administration;

namespace Welletec.Vertical.Web.Administration.Actions
{
    internal class RestoreReportBuilderConfigurationAction : IAction, IDisposable
    {
        /// <summary>
        /// Progress list that Process appends to while the action runs; both Start and Stop clear
        /// it.
        /// </summary>
        public List<ActionStep> Steps { get; } = new List<ActionStep>();
        /// <summary>
        /// Relative root, so files are looked up against the process's current working directory.
        /// </summary>
        private readonly string _FilePath;
        private CancellationTokenSource _CancellationTokenSource;
        private Task _Task;

        /// <summary>
        /// Создает объект <see cref="RestoreReportBuilderConfigurationAction"/>.
        /// </summary>
        public RestoreReportBuilderConfigurationAction()
        {
            Id = System.Guid.Parse("9BE5E8A1-600A-4B01-B048-2667AD17B854");
            Name = Resources.RestoreReportBuilderConfigurationAction;
            _FilePath = "./RestoreFiles";
        }

        /// <inheritdoc/>
        public Guid Id { get; }

        /// <inheritdoc/>
        public string Name { get; }
        /// <inheritdoc/>
        public Task Start(ActionExecutionContext context)
        {
            Steps.Clear();
            _CancellationTokenSource = new CancellationTokenSource();
            // The stored task is the one GetState inspects and the one the caller awaits.
            _Task = Task.Run(() => Process(context, _CancellationTokenSource.Token));
            return _Task;
        }

        /// <inheritdoc/>
        public TechProcessState GetState()
        {
            // Order matters: IsCompleted is also true for cancelled and faulted tasks, so those
            // checks must come first. Process wraps every exception, including ones raised by a
            // cancelled token, in InvalidDataException, so a stop during Process shows here as
            // Failed.
            if (_Task == null)
                return TechProcessState.Stopped;
            else if (_Task.IsCanceled)
                return TechProcessState.Cancelled;
            else if (_Task.IsFaulted)
                return TechProcessState.Failed;
            else if (_Task.IsCompleted)
                return TechProcessState.Successfull;
            else
                return TechProcessState.Running;
        }

        /// <inheritdoc/>
        public void Stop()
        {
            // Returns early if the action was never started or was already cancelled, so repeated
            // calls do nothing.
            if (_CancellationTokenSource == null || _CancellationTokenSource.IsCancellationRequested)
                return;
            if (_Task == null)
                return;
            _CancellationTokenSource.Cancel();
            Steps.Clear();
            // Task.Dispose throws on a task that has not completed, hence the guard.
            if (_Task.IsCompleted)
                _Task.Dispose();
            Dispose();
        }
        /// <inheritdoc/>
        public ActionDto ToDto()
        {
            return new ActionDto
            {
                Id = Id,
                Name = Name,
            };
        }


        #region IDisposable
        /// <inheritdoc/>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Высвобождает управляемые и неуправляемые ресурсы, используемые объектом.
        /// </summary>
        /// <param name="disposing"><b>true</b>, если требуется освободить управляемые и неуправляемые 
        /// ресурсы; <b>false</b>, если требуется освободить только неуправляемые ресурсы.</param>
        /// <remarks>Вы должны реализовывать эту функцию или наследовать её от класса предка.</remarks>
        protected virtual void Dispose(bool disposing)
        {
            // Nothing to release when Start was never called.
            if (_CancellationTokenSource == null)
                return;
            if (disposing)
                _CancellationTokenSource.Dispose();
        }
        #endregion


        private static async Task SaveBuilderConfiguration(ActionExecutionContext actionContext, JsonObject configuration,
            string databaseName, CancellationToken cancellationToken)
        {
            // The profile is opened for VerticalEnvironment.ApplicationId.
            var currentUserId = VerticalEnvironment.ApplicationId;
            var profileClient = new ProfilesClient(actionContext.CreateHttpClient(cancellationToken));
            var profile = (await Welletec.Common.Web.Profiles.Profile.OpenAsync(profileClient,
                currentUserId, cancellationToken: cancellationToken));

            if (profile is null)
                throw new InvalidOperationException(Resources.CantRestoreReportBuilderConfiguration);

            // Builds the two-segment node path: the database name first, then the given name.
            async Task<ProfileNode> GetNode(string name) => await profile.EnsureNodeAsync(
                new() { databaseName, name }, cancellationToken);

            try
            {
                var profileNode = await GetNode("Documentation");
                // Writes the file's configuration together with a fixed object of two extra
                // settings.
                await profileNode.WriteReportBuilderConfiguration(configuration, new JsonObject
                {
                    ["reportSavingFileFormat"] = 2,
                    ["documentationPackageNameSource"] = 0
                }, cancellationToken);
            }
            catch
            {
                // Any write failure is replaced by this message, and the original exception is not
                // kept.
                throw new InvalidOperationException(Resources.CantRestoreReportBuilderConfiguration);
            }
        }

        private async Task Process(ActionExecutionContext context, CancellationToken cancellationToken)
        {
            var step = AddStep(Resources.DownloadReportBuilderConfigurationFromFile);
            try
            {
                // For example, with the default root this resolves to
                // ./RestoreFiles/Reports/Configuration.json.
                var filePath = Path.Combine(_FilePath, "Reports", "Configuration.json");
                if (!File.Exists(filePath))
                    throw new FileNotFoundException(Resources.DistributiveReportBuilderConfigurationFileNotFound);
                
                // The pattern rejects a null result (a literal "null") as well as arrays and
                // scalars; malformed JSON throws a JsonException, which the catch below wraps.
                if (JsonNode.Parse(await File.ReadAllTextAsync(filePath, cancellationToken)) is not JsonObject configuration)
                    throw new InvalidDataException(Resources.IncorrectFileFormat);

                step.State = TechProcessState.Successfull;

                // Reassigning step makes the catch mark whichever stage was running when the
                // failure happened.
                step = AddStep(Resources.ReceiveingSessionInfo);

                var sessionDescriptionResult = await SessionHelper.GetSessionDescriptionAsync(context, cancellationToken);
                var userSessionDto = sessionDescriptionResult;
                var loodsmanServicesKitProduct = userSessionDto?.ProductsKit?.Products?.FirstOrDefault(item => item.Id == Globals.LoodsmanId);

                // All three values are required; the database configuration string becomes the
                // first segment of the profile path.
                if (userSessionDto is null
                    || string.IsNullOrEmpty(loodsmanServicesKitProduct?.WebServer?.RemoteAddress)
                    || string.IsNullOrEmpty(loodsmanServicesKitProduct.Database?.Configuration))
                    throw new InvalidDataException(Resources.CantRestoreReportBuilderConfiguration);

                step.State = TechProcessState.Successfull;

                step = AddStep(Resources.SavingReportBuilderConfiguration);

                await SaveBuilderConfiguration(context, configuration, 
                    loodsmanServicesKitProduct.Database.Configuration, cancellationToken);

                step.State = TechProcessState.Successfull;
            }
            catch (Exception ex)
            {
                // Only the current step is marked Failed; earlier steps keep their Successfull
                // state.
                step.State = TechProcessState.Failed;
                throw new InvalidDataException(Resources.CantRestoreReportBuilderConfiguration, ex);
            }
        }

        private ActionStep AddStep(string name)
        {
            // Every new step starts as Running until Process sets its outcome.
            var response = new ActionStep(name);
            response.State = TechProcessState.Running;
            Steps.Add(response);

            return response;
        }

    }
}
