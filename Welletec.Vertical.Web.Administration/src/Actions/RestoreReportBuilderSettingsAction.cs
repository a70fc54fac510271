/*
 * Resets the report builder to its distributive state. It writes the builder configuration from a
 * restore file into the Documentation profile parameter, deletes every report template in the tech
 * data repository, and then loads the .vrp templates from the restore folder. Process first opens
 * the repository into _Repository, which the template helper then uses. The repository changes are
 * made inside one checkout, which is applied at the end or rejected on error. Each template file
 * gets its own step, and a failing file does not stop the others.
 */
using Welletec.Common.Web;
using Welletec.Common.Web.DataModels;
using Welletec.Common.Web.Profiles;
using Welletec.Vertical.Core;
using Welletec.Vertical.Web.Administration.Helpers;
using System.Data;
using System.IO;
using CommonNotFoundException = Welletec.NotFoundException;

namespace Welletec.Vertical.Web.Administration.Actions
{
    /// <summary>
    /// Действие "Сброс настроек построителя отчетов".
    /// </summary>
    internal class RestoreReportBuilderSettingsAction : ActionBase
    {
        #region Ctor

        /// <summary>
        /// Инициализирует новый экземпляр типа <see cref="RestoreReportBuilderSettingsAction"/>.
        /// </summary>
        public RestoreReportBuilderSettingsAction() : base()
        {
            Id = new Guid("6e80788b-9ac9-441f-a82a-4038ccdf91b5");
            Group = new RestoreActionGroup();
        }

        #endregion

        #region Fields

        /// <summary>
        /// Set by Process and read by RestoreTemplates with a null-forgiving operator, so
        /// RestoreTemplates may only run after Process has opened the repository; Dispose clears
        /// it.
        /// </summary>
        private ITechDataRepository? _Repository = null;

        #endregion

        #region Properies

        /// <summary>
        /// Получает идентификатор действия.
        /// </summary>
        public override Guid Id { get; }

        /// <summary>
        /// Получает полное имя действия.
        /// </summary>
        public override string Name => Resources.RestoreReportBuilderSettingsAction;

        /// <summary>
        /// Получает группу действий, которой соответствует действие.
        /// </summary>
        public override IActionGroup Group { get; }

        #endregion

        #region Methods

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            _Repository = null;
        }

        /// <summary>
        /// Действие.
        /// </summary>
        /// <returns>Задача, представляющая выполнение действия.</returns>
        protected override async Task Process(CancellationToken cancellationToken)
        {
            var currentStep = AddStep(Resources.RestoreReportBuilderSettingsPreparing);

            // Declared outside the try so the catch block can reject its changes; it is still null
            // if the failure comes before the template clearing stage.
            ITechCheckout? checkout = null;
            try
            {
                _Repository = await OpenTechDataRepository(cancellationToken);
                _Repository.Model.Constants.FillConstantFieldsValues(this);
                currentStep.State = TechProcessState.Success;

                currentStep = AddStep(Resources.RestoreReportBuilderConfiguration);
                // Runs before any checkout exists, so a failure here leaves checkout null and the
                // catch block has nothing to reject.
                await RestoreReportBuilderConfig(cancellationToken);
                currentStep.State = TechProcessState.Success;

                currentStep = AddStep(Resources.ReportTemplatesClearing);
                checkout = await _Repository!.Checkouts.Create(cancellationToken);
                await checkout.Connect(cancellationToken);
                var templateIds = (await _Repository.DocumentationManager.TemplatesRepository.GetAll(cancellationToken))
                    .ToList().Select(entry => entry.Id).ToArray();
                // With no existing templates, the delete and the save are skipped, but the step is
                // still marked Success.
                if (templateIds.Length != 0)
                {
                    await _Repository.Objects.DeleteByIds(templateIds, cancellationToken);
                    await checkout.SaveChanges(cancellationToken);
                }
                currentStep.State = TechProcessState.Success;

                currentStep = AddStep(Resources.DistributiveTemplatesRestoring);
                await RestoreTemplates(cancellationToken);
                // Applied even if some template files failed, because RestoreTemplates records
                // those per file and continues; only cancellation or a missing folder or file list
                // reaches the catch block.
                await checkout.ApplyChanges(cancellationToken);
                currentStep.State = TechProcessState.Success;
            }
            catch (Exception ex)
            {
                if (checkout is not null)
                    await checkout.RejectChanges(CancellationToken.None);
                currentStep.State = TechProcessState.Error;
                // The exception is not rethrown, so the failure is visible only through the step
                // state and its result text.
                currentStep.Result = GetExceptionMessage(ex);
            }
        }

        /// <summary>
        /// Reads Documentation/BuilderConfiguration only to test whether it exists:
        /// NotFoundException means no warnings, a found value gives one ParamValueAlreadySet
        /// warning, and other exceptions propagate.
        /// </summary>
        protected override async Task<List<string>> PreCheckProcess(CancellationToken cancellationToken)
        {
            try
            {
                // Исключение выбрасывается, гарантированно существует (создагтся автоматически) лишь "папка", 
                // значение же не существует, т.к. как раз им оно и будет выставлено при форматировании.
                _ = await GetProfileParameter(new string[] { "Documentation", "BuilderConfiguration" }, cancellationToken);
            }
            catch (CommonNotFoundException)
            {
                return [];
            }

            return [Resources.ParamValueAlreadySet];
        }

        private async Task RestoreReportBuilderConfig(CancellationToken cancellationToken)
        {
            // If the Loodsman product has no database configuration, the stage fails with an error
            // that names the product Id.
            var productInfo = await GetProductInfo(Globals.LoodsmanId, cancellationToken);
            var databaseName = productInfo.Database?.Configuration;
            if(string.IsNullOrEmpty(databaseName))
                throw new InvalidDataException(string.Format(Resources.Product_DatabaseConfugurationMissing, Globals.LoodsmanId));

            // The whole Reports/Configuration.json under Globals.RestoreFilesPath is read as text
            // and stored unchanged as a Text parameter value.
            var configDataFile = Path.Combine(Globals.RestoreFilesPath, "Reports", "Configuration.json");
            var configData = await File.ReadAllTextAsync(configDataFile, cancellationToken);

            var docsNode = await GetProfileNode(["Documentation"], true, cancellationToken);
            if (docsNode is null)
                throw new InvalidOperationException(string.Format(Resources.ProfileNode_NotFound, "Documentation"));
            var parameter = await docsNode.Parameters.EnsureAsync(new ProfileParameterDto
            {
                Name = "BuilderConfiguration",
                ValueType = ProfileParameterValueType.Text
            }, cancellationToken);
            await parameter.SetValueAsync(configData, cancellationToken);
        }

        private async Task RestoreTemplates(CancellationToken cancellationToken)
        {
            var templatesPath = Path.Combine(Globals.RestoreFilesPath, "Reports", "Templates");
            if (!Directory.Exists(templatesPath))
                throw new FileNotFoundException(Resources.DistributivePresentationModelFileNotFound);
            // Only *.vrp files directly inside Templates are used, and subfolders are ignored; if
            // none are found, the stage fails before any template is added.
            var templateFiles = Directory.EnumerateFiles(templatesPath, "*.vrp", SearchOption.TopDirectoryOnly).ToList();
            if (!templateFiles.Any())
                throw new InvalidOperationException(Resources.StandardTemplatesFilesMissing);

            var helper = new ReportTemplatesUpdater(_Repository!);
            foreach (var templateFile in templateFiles)
            {
                // Checked between files; a cancellation raised here is outside the per-file try,
                // so no step is added and it goes straight to the catch block in Process.
                cancellationToken.ThrowIfCancellationRequested();

                var fileStep = AddStep(Path.GetFileName(templateFile));
                try
                {
                    await helper.AddTemplate(templateFile, cancellationToken);

                    fileStep.State = TechProcessState.Success;
                }
                catch (OperationCanceledException)
                {
                    // Cancellation is marked Canceled and rethrown so that Process rejects the
                    // checkout, while any other error only marks this file's step and the loop
                    // moves on.
                    fileStep.State = TechProcessState.Canceled;
                    throw;
                }
                catch(Exception ex)
                {
                    fileStep.State = TechProcessState.Error;
                    fileStep.Result = GetExceptionMessage(ex);
                }
            }

        }
        #endregion
    }
}
