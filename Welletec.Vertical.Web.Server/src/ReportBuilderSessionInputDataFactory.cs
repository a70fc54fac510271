/*
 * Builds the input for a report builder session from one documents package: the caller's access
 * token, the server identifier, a presentation model, the builder configuration string and a
 * context describing the package and its linked technology. CreateBuilderInputData first passes
 * this instance to the repository model's constants so its TechConstant fields can be read. It
 * then checks the package type, loads the package parameters and technology, opens the application
 * profile, and reads the presentation model and builder configuration through that profile. Each
 * missing required piece stops the call with an exception, so partial data is never returned.
 */
using Welletec.Common.Web;
using Welletec.Common.Web.Client;
using Welletec.Common.Web.Profiles;
using Welletec.Vertical.Core;
using Welletec.Vertical.Reports.Builder;
using Welletec.Vertical.Web.Server.Configuration;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Welletec.Vertical.Web.Server
{
    internal class ReportBuilderSessionInputDataFactory
    {
        /// <summary>
        /// These TechConstant-marked fields belong to this instance and are handed to
        /// FillConstantFieldsValues together with it before the method reads any of them.
        /// </summary>
        [TechConstant]
        private string _COMMON_TECHNOLOGY_TYPE = string.Empty;
      
        [TechConstant]
        private string _REPORTS_TD_SET_LINK_TYPE = "Комплект ТД";

        [TechConstant]
        private string _REPORTS_PRESENTATION_MODEL = string.Empty;

        [TechConstant]
        private string _REPORTS_TD_SET_TYPE = string.Empty;

        public async Task<ReportBuilderSessionInputData> CreateBuilderInputData(ITechObject documentsPackage,
            HttpContext httpContext,
            ProfilesClient profilesClient,
            CancellationToken cancellationToken)
        {
            if (httpContext == null)
            {
                throw new ArgumentNullException(nameof(httpContext));
            }

            if (profilesClient == null)
            {
                throw new ArgumentNullException(nameof(profilesClient));
            }

            // A null package is reported as not found rather than as an argument error, and it is
            // rejected before its Repository is read.
            if (documentsPackage == null)
            {
                throw new NotFoundException(Resources.NotFoundObjectById);
            }

            var techRepository = documentsPackage.Repository;

            // Must run before the type check and the presentation model load, because both read
            // fields of this instance that are passed here.
            techRepository.Model.Constants.FillConstantFieldsValues(this);

            if (documentsPackage == null || !documentsPackage.IsInstanceOf(_REPORTS_TD_SET_TYPE))
            {
                throw new NotFoundException(Resources.NotFoundObjectById);
            }

            var packageParameters = await techRepository.DocumentationManager.GetDocumentsPackageParameters(documentsPackage, cancellationToken);

            // The technology is required; the parameters are not, and a null result falls back to
            // an empty DTO below.
            var technology = await techRepository.DocumentationManager.GetDocumentsPackageTechnology(documentsPackage, cancellationToken);

            if (technology == null)
            {
                throw new NotFoundException(Resources.LinkedTechnologyNotFound);
            }

            // A missing profile is an InvalidOperationException rather than NotFoundException,
            // since it concerns application settings and not the requested package.
            var profile = await Profile.OpenAsync(profilesClient, VerticalEnvironment.ApplicationId, cancellationToken: cancellationToken);
            if (profile == null)
            {
                throw new InvalidOperationException(Resources.FailedToGetGlobalSettings);
            }

            // The database name comes from the current request, so the same package can resolve to
            // a different model per database.
            var presentationModel = await PresentationModelLoader.GetPresentationModel(
                profile, httpContext.GetDatabaseName(), _REPORTS_PRESENTATION_MODEL, cancellationToken);

            var serverConfig = httpContext.RequestServices.GetRequiredService<IServerConfig>();

            // The builder configuration is kept per database, under the profile path: database
            // name, then Documentation, then BuilderConfiguration.
            var builderConfigurationParameter = await profile.GetParameterAsync(
                new List<string>
                    {
                    httpContext.GetDatabaseName(),
                    "Documentation",
                    "BuilderConfiguration"
                    }, 
                cancellationToken);

            if (builderConfigurationParameter == null)
            {
                throw new InvalidOperationException(Resources.FailedToGetReportBuilderConfiguration);
            }

            var builderConfiguration = builderConfigurationParameter.GetValueAs<string>();

            return new ReportBuilderSessionInputData
            {
                PresentationModel = presentationModel ?? new PresentationModelDto(),
                ReportBuilderContext = new ReportBuilderContextExDto
				{
                    DocumentsPackageId = documentsPackage.Id,
                    DocumentsPackageName = documentsPackage.Name,
					Parameters = packageParameters?.ToDto() ?? new TechDocumentsPackageParametersDto(),
					MainObjectId = technology?.Id,
					TechnologyId = technology!.Id,
					TechnologyName = technology.Name,
				},
                AccessToken = httpContext.GetAuthorization().Replace("Bearer ", string.Empty),
                ServerIdentifier = serverConfig.Identifier,
                Configuration = builderConfiguration
            };
        }
    }
}
