/*
 * Serves a report builder everything it asks for, taken from one ReportBuilderContext:
 * configuration, numbering and package parameters, templates, data source and extensions context.
 * GetTemplates also records each template it returns in the Templates collection, which outlives
 * the call. GetDataSource goes through GetConfiguration, so it gets the same fallback to default
 * settings when the stored configuration cannot be parsed. Logger arguments are passed on only
 * where a helper takes one.
 */
using System.Collections.ObjectModel;
using Welletec.Reports.Builder;
using Welletec.Reports.Environment;

namespace Welletec.Vertical.Reports.Builder
{
    internal class ReportBuilderDataProvider : IReportBuilderDataProviderAsync
    {
        #region Конструкторы

        public ReportBuilderDataProvider(ReportBuilderContext context)
        {
            Context = context;
            Templates = new();
        }

        #endregion

        #region Внутренние свойства

        internal ReportBuilderContext Context { get; }

        /// <summary>
        /// Accumulates across calls: calling GetTemplates twice adds each template twice, as
        /// nothing here clears it.
        /// </summary>
        internal Collection<Welletec.Reports.Document> Templates { get; }

        #endregion

        #region Публичные методы

        /// <summary>
        /// The factory receives this provider, so it can reach Context and the Templates collected
        /// so far.
        /// </summary>
        public async Task<ExtensionsContext> GetExtensionsContext(Welletec.Reports.Logger logger, CancellationToken cancellationToken)
        {
            var factory = new ExtensionsContextFactory(this);
            return await factory.Create(cancellationToken);
        }

        public Task<ReportBuilderConfiguration> GetConfiguration(Welletec.Reports.Logger logger, CancellationToken cancellationToken)
        {
            try
            {
                // Any exception while parsing Context.Configuration is swallowed and a default
                // configuration is returned instead, so callers never see a parse failure.
                return Task.FromResult(ReportBuilderConfiguration.FromJson(Context.Configuration));
            }
            catch
            {
                return Task.FromResult(new ReportBuilderConfiguration());
            }
        }

        public Task<ReportBuilderParameters> GetParameters(Welletec.Reports.Logger logger, CancellationToken cancellationToken)
        {
            var result = new ReportBuilderParameters();
            FillParameters(result);

            return Task.FromResult(result);
        }

        /// <summary>
        /// Templates are merged in the order of Context.Parameters.Templates, and links the library
        /// returns null for are skipped without error.
        /// </summary>
        public async Task<List<Welletec.Reports.Document>> GetTemplates(Welletec.Reports.Logger logger, CancellationToken cancellationToken)
        {
            var result = new List<Welletec.Reports.Document>();

            var library = new TemplatesLibrary(Context.Repository.DocumentationManager.TemplatesRepository);
            foreach (var link in Context.Parameters.Templates)
            {
                var template = await library.GetMergedTemplate(link, logger, cancellationToken);
                if (template == null) continue;

                result.Add(template);
                Templates.Add(template);
            }

            return result;
        }

        public async Task<DataSource> GetDataSource(Welletec.Reports.Logger logger, CancellationToken cancellationToken)
        {
            return await DataSourceBuilder.Build(await GetConfiguration(logger, cancellationToken), Context, logger, cancellationToken);
        }

        #endregion

        #region Закрытые методы

        /// <summary>
        /// Copies parameters one by one; note the renamed pairs, such as OperationalPagesNumeration
        /// from CombineOperationalDocuments and EndToEndNumbering from UseEndToEndNumbering.
        /// </summary>
        private void FillParameters(ReportBuilderParameters parameters)
        {
            parameters.GeneratePackage = Context.Parameters.GeneratePackage;
            parameters.OperationalPagesNumeration = Context.Parameters.CombineOperationalDocuments;
            parameters.EndToEndNumbering = Context.Parameters.UseEndToEndNumbering;
            parameters.EndToEndNumberingStart = Context.Parameters.EndToEndNumberingStart;
            parameters.FillChangesBlocks = Context.Parameters.FillChangesBlocks;
            parameters.CreateEndToEndDocument = Context.Parameters.CreateEndToEndDocument;
            parameters.RenumberEndToEndDocument = Context.Parameters.RenumberEndToEndDocument;
        }

        #endregion
    }
}
