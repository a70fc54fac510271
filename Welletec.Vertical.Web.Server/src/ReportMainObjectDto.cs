/*
 * Carries a family id and version id, serialized under JSON names familyId and versionId.
 */
using System.Text.Json.Serialization;

namespace Welletec.Vertical.Web.Server
{
    public class ReportMainObjectDto
    {
        [JsonPropertyName("familyId")]
        public int FamilyId { get; set; }

        [JsonPropertyName("versionId")]
        public int VersionId { get; set; }
    }
}
