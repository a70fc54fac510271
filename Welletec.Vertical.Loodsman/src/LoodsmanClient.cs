/*
 * Groups the Loodsman API sub-clients behind one object that a caller builds from a single
 * HttpClient. The constructor combines "api" and "v5" into one base path with UrlHelpers.Concat.
 * It then passes that path and the same HttpClient instance to each of the twenty-one sub-clients.
 * Each sub-client is exposed through a get-only property, so the set of sub-clients is fixed once
 * construction finishes.
 */
namespace Welletec.Vertical.Loodsman
{
    #nullable enable

    /// <summary>
    /// Holds no state of its own beyond the sub-client references, and defines no Dispose, so
    /// whoever created the HttpClient stays responsible for its lifetime.
    /// </summary>
    public class LoodsmanClient
    {
        /// <summary>
        /// The HttpClient is not checked for null here; the same reference reaches every
        /// sub-client, so headers or handlers configured on it apply to all of them.
        /// </summary>
        public LoodsmanClient(System.Net.Http.HttpClient httpClient)
        {
            // Computed once and reused for every sub-client, so changing the segments here moves
            // all endpoints to the new prefix together.
            string baseUrl = UrlHelpers.Concat("api", "v5");

            // Sub-clients are created in the order listed; if any constructor throws, the
            // exception leaves this constructor and the caller never receives a partly built
            // LoodsmanClient.
            this.Metadata = new Welletec.Vertical.Loodsman.LoodsmanMetadataClient(baseUrl, httpClient);
            this.Pdm = new Welletec.Vertical.Loodsman.LoodsmanPdmClient(baseUrl, httpClient);
            this.Links = new Welletec.Vertical.Loodsman.LoodsmanLinksClient(baseUrl, httpClient);
            this.ObjectInfo = new Welletec.Vertical.Loodsman.LoodsmanObjectInfoClient(baseUrl, httpClient);
            this.ObjectSearch = new Welletec.Vertical.Loodsman.LoodsmanObjectSearchClient(baseUrl, httpClient);
            this.EditObject = new Welletec.Vertical.Loodsman.LoodsmanEditObjectClient(baseUrl, httpClient);
            this.SecondaryView = new Welletec.Vertical.Loodsman.LoodsmanSecondaryViewClient(baseUrl, httpClient);
            this.CheckOut = new Welletec.Vertical.Loodsman.LoodsmanCheckOutClient(baseUrl, httpClient);
            this.MetadataCustom = new Welletec.Vertical.Loodsman.LoodsmanMetadataCustomClient(baseUrl, httpClient);
            this.ExternalObjects = new Welletec.Vertical.Loodsman.LoodsmanExternalObjectsClient(baseUrl, httpClient);
            this.PdmCheckout = new Welletec.Vertical.Loodsman.LoodsmanPdmCheckoutClient(baseUrl, httpClient);
            // Inside this class the simple name File refers to this property rather than
            // System.IO.File.
            this.File = new Welletec.Vertical.Loodsman.LoodsmanFileClient(baseUrl, httpClient);
            this.ConfMetadata = new Welletec.Vertical.Loodsman.LoodsmanConfMetadataClient(baseUrl, httpClient);
            this.Measure = new Welletec.Vertical.Loodsman.LoodsmanMeasureClient(baseUrl, httpClient);
            this.Effectivity = new Welletec.Vertical.Loodsman.LoodsmanEffectivityClient(baseUrl, httpClient);
            this.Auth = new Welletec.Vertical.Loodsman.LoodsmanAuthClient(baseUrl, httpClient);
            this.OrgStructure = new Welletec.Vertical.Loodsman.LoodsmanOrgStructureClient(baseUrl, httpClient);
            this.ObjectPrivileges = new Welletec.Vertical.Loodsman.LoodsmanObjectPrivilegesClient(baseUrl, httpClient);
            this.ObjectConfiguration = new Welletec.Vertical.Loodsman.LoodsmanObjectConfigurationClient(baseUrl, httpClient);
            this.Internal = new Welletec.Vertical.Loodsman.LoodsmanInternalClient(baseUrl, httpClient);
            this.BoReference = new Welletec.Vertical.Loodsman.LoodsmanBoReferenceClient(baseUrl, httpClient);
        }

        /// <summary>
        /// Like every property below, this has only a getter and is assigned once in the
        /// constructor, so it cannot be replaced afterwards.
        /// </summary>
        public Welletec.Vertical.Loodsman.LoodsmanMetadataClient Metadata { get; }

        public Welletec.Vertical.Loodsman.LoodsmanPdmClient Pdm { get; }

        public Welletec.Vertical.Loodsman.LoodsmanLinksClient Links { get; }

        public Welletec.Vertical.Loodsman.LoodsmanObjectInfoClient ObjectInfo { get; }

        public Welletec.Vertical.Loodsman.LoodsmanObjectSearchClient ObjectSearch { get; }

        public Welletec.Vertical.Loodsman.LoodsmanEditObjectClient EditObject { get; }

        public Welletec.Vertical.Loodsman.LoodsmanSecondaryViewClient SecondaryView { get; }

        public Welletec.Vertical.Loodsman.LoodsmanCheckOutClient CheckOut { get; }

        public Welletec.Vertical.Loodsman.LoodsmanMetadataCustomClient MetadataCustom { get; }

        public Welletec.Vertical.Loodsman.LoodsmanExternalObjectsClient ExternalObjects { get; }

        public Welletec.Vertical.Loodsman.LoodsmanPdmCheckoutClient PdmCheckout { get; }

        public Welletec.Vertical.Loodsman.LoodsmanFileClient File { get; }

        public Welletec.Vertical.Loodsman.LoodsmanConfMetadataClient ConfMetadata { get; }

        public Welletec.Vertical.Loodsman.LoodsmanMeasureClient Measure { get; }

        public Welletec.Vertical.Loodsman.LoodsmanEffectivityClient Effectivity { get; }

        public Welletec.Vertical.Loodsman.LoodsmanAuthClient Auth { get; }

        public Welletec.Vertical.Loodsman.LoodsmanOrgStructureClient OrgStructure { get; }

        public Welletec.Vertical.Loodsman.LoodsmanObjectPrivilegesClient ObjectPrivileges { get; }

        public Welletec.Vertical.Loodsman.LoodsmanObjectConfigurationClient ObjectConfiguration { get; }

        public Welletec.Vertical.Loodsman.LoodsmanInternalClient Internal { get; }

        /// <summary>
        /// Assigned last in the constructor; when adding a sub-client, both a property and a
        /// matching constructor assignment are needed, or the property stays null.
        /// </summary>
        public Welletec.Vertical.Loodsman.LoodsmanBoReferenceClient BoReference { get; }
    }
}
