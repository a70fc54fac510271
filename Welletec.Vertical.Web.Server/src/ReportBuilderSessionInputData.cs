/*
 * Holds the values a report builder session starts from: a bearer token, a server identifier, a
 * presentation model, a builder context and a configuration string, each defaulting to empty.
 */
namespace Welletec.Vertical.Web.Server
{
    internal class ReportBuilderSessionInputData
    {
        public string AccessToken { get; init; } = string.Empty;

        public string ServerIdentifier { get; init; } = string.Empty;

        public PresentationModelDto PresentationModel { get; init; } = new PresentationModelDto();

        public Reports.Builder.ReportBuilderContextExDto ReportBuilderContext { get; init; } = 
            new Reports.Builder.ReportBuilderContextExDto();

        public string Configuration { get; init; } = string.Empty;
    }
}
