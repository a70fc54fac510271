/*
 * Drives configuration, change-group and change-variant operations of a remote service under an
 * "ObjectConfiguration" segment of the base URL. Reads are GETs whose parameters go into escaped
 * query strings. Creating, setting and adding go through HttpPostAsync, removals through
 * HttpDeleteAsync with the DTO as request body, and updates through HttpPutAsync. Create-style
 * calls return the integer the server sends back, deserialized by HttpPostAsync<int>. Every
 * operation has a token-less overload that forwards CancellationToken.None; here both overloads
 * carry the Async suffix, and they are told apart only by the extra parameter.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Welletec.Vertical.Loodsman.DataModels;

namespace Welletec.Vertical.Loodsman
{
    public class LoodsmanObjectConfigurationClient : LoodsmanClientBase
    {
        /// <summary>
        /// Every route below is resolved against BaseUrl, so the "ObjectConfiguration" segment
        /// added here prefixes all requests of this client.
        /// </summary>
        public LoodsmanObjectConfigurationClient(string baseUrl, System.Net.Http.HttpClient httpClient) : base(UrlHelpers.Concat(baseUrl, "ObjectConfiguration"), httpClient)
        { }

        public Task<bool> IsUseCurrentConfigAsync()
        {
            return IsUseCurrentConfigAsync(CancellationToken.None);
        }

        /// <summary>
        /// A bare GET with no parameters; the server's answer is deserialized directly into a bool.
        /// </summary>
        public async Task<bool> IsUseCurrentConfigAsync(CancellationToken cancellationToken)
        {
            var url_ = new System.Text.StringBuilder();
            url_.Append(UrlHelpers.Concat(BaseUrl, "is-use-current-config"));
            return await HttpGetAsync<bool>(url_.ToString(), cancellationToken);
        }

        public Task UseCurrentConfigAsync(Welletec.Vertical.Loodsman.DataModels.UseCurrentConfigInputDto body)
        {
            return UseCurrentConfigAsync(body, CancellationToken.None);
        }

        /// <summary>
        /// Sends the DTO as the POST body and returns nothing; success or failure is whatever
        /// HttpPostAsync reports, since no result is read here.
        /// </summary>
        public async Task UseCurrentConfigAsync(Welletec.Vertical.Loodsman.DataModels.UseCurrentConfigInputDto body, CancellationToken cancellationToken)
        {
            await HttpPostAsync(UrlHelpers.Concat(BaseUrl, "use-current-config"), body, cancellationToken);
        }

        public Task<IReadOnlyCollection<Welletec.Vertical.Loodsman.DataModels.GetCurrentConfigOutputDto>> GetCurrentConfigAsync()
        {
            return GetCurrentConfigAsync(CancellationToken.None);
        }

        /// <summary>
        /// Unlike the other list calls in this class, the result is typed IReadOnlyCollection, so
        /// callers cannot add or remove items through the returned interface.
        /// </summary>
        public async Task<IReadOnlyCollection<Welletec.Vertical.Loodsman.DataModels.GetCurrentConfigOutputDto>> GetCurrentConfigAsync(CancellationToken cancellationToken)
        {
            var url_ = new System.Text.StringBuilder();
            url_.Append(UrlHelpers.Concat(BaseUrl, "get-current-config"));
            return await HttpGetAsync<IReadOnlyCollection<Welletec.Vertical.Loodsman.DataModels.GetCurrentConfigOutputDto>>(url_.ToString(), cancellationToken);
        }

        public Task<ICollection<Welletec.Vertical.Loodsman.DataModels.GetCurrentConfigObjectsOutputDto>> GetCurrentConfigObjectsAsync()
        {
            return GetCurrentConfigObjectsAsync(CancellationToken.None);
        }

        /// <summary>
        /// Another parameterless GET, returning the objects of the current configuration as a
        /// mutable ICollection.
        /// </summary>
        public async Task<ICollection<Welletec.Vertical.Loodsman.DataModels.GetCurrentConfigObjectsOutputDto>> GetCurrentConfigObjectsAsync(CancellationToken cancellationToken)
        {
            var url_ = new System.Text.StringBuilder();
            url_.Append(UrlHelpers.Concat(BaseUrl, "get-current-config-objects"));
            return await HttpGetAsync<ICollection<Welletec.Vertical.Loodsman.DataModels.GetCurrentConfigObjectsOutputDto>>(url_.ToString(), cancellationToken);
        }

        public Task SetCurrentConfigAsync(Welletec.Vertical.Loodsman.DataModels.SetCurrentConfigInputDto body)
        {
            return SetCurrentConfigAsync(body, CancellationToken.None);
        }

        /// <summary>
        /// Same POST-with-body pattern as UseCurrentConfigAsync, addressed to set-current-config.
        /// </summary>
        public async Task SetCurrentConfigAsync(Welletec.Vertical.Loodsman.DataModels.SetCurrentConfigInputDto body, CancellationToken cancellationToken)
        {
            await HttpPostAsync(UrlHelpers.Concat(BaseUrl, "set-current-config"), body, cancellationToken);
        }

        public Task ClearCurrentConfigAsync()
        {
            return ClearCurrentConfigAsync(CancellationToken.None);
        }

        /// <summary>
        /// The endpoint needs no payload, so string.Empty is passed as the POST body instead of a
        /// DTO.
        /// </summary>
        public async Task ClearCurrentConfigAsync(CancellationToken cancellationToken)
        {
            await HttpPostAsync(UrlHelpers.Concat(BaseUrl, "clear-current-config"), string.Empty, cancellationToken);
        }

        public Task DelConfigVariantAsync(Welletec.Vertical.Loodsman.DataModels.DelConfigVariantInputDto body)
        {
            return DelConfigVariantAsync(body, CancellationToken.None);
        }

        /// <summary>
        /// The DTO travels as the body of a DELETE request rather than in the URL, so all its
        /// fields reach the server without being encoded into a query string.
        /// </summary>
        public async Task DelConfigVariantAsync(Welletec.Vertical.Loodsman.DataModels.DelConfigVariantInputDto body, CancellationToken cancellationToken)
        {
            await HttpDeleteAsync(UrlHelpers.Concat(BaseUrl, "del-config-variant"), body, cancellationToken);
        }

        public Task<ICollection<Welletec.Vertical.Loodsman.DataModels.GetObjectsForChangeGroupOutputDto>> GetObjectsForChangeGroupAsync(int changeGroupId)
        {
            return GetObjectsForChangeGroupAsync(changeGroupId, CancellationToken.None);
        }

        /// <summary>
        /// changeGroupId is formatted with the invariant culture and escaped into the query; for
        /// example, 12 requests get-objects-for-change-group?changeGroupId=12.
        /// </summary>
        public async Task<ICollection<Welletec.Vertical.Loodsman.DataModels.GetObjectsForChangeGroupOutputDto>> GetObjectsForChangeGroupAsync(int changeGroupId, CancellationToken cancellationToken)
        {
            var url_ = new System.Text.StringBuilder();
            url_.Append(UrlHelpers.Concat(BaseUrl, "get-objects-for-change-group?"));
            url_.Append(Uri.EscapeDataString("changeGroupId") + "=").Append(Uri.EscapeDataString(ConvertToString(changeGroupId, System.Globalization.CultureInfo.InvariantCulture)));
            return await HttpGetAsync<ICollection<Welletec.Vertical.Loodsman.DataModels.GetObjectsForChangeGroupOutputDto>>(url_.ToString(), cancellationToken);
        }

        public Task SetChangeGroupForObjAsync(Welletec.Vertical.Loodsman.DataModels.SetChangeGroupForObjInputDto body)
        {
            return SetChangeGroupForObjAsync(body, CancellationToken.None);
        }

        /// <summary>
        /// Attaches an object to a change group by posting the DTO; DropChangeGroupForObjAsync
        /// sends the matching DELETE.
        /// </summary>
        public async Task SetChangeGroupForObjAsync(Welletec.Vertical.Loodsman.DataModels.SetChangeGroupForObjInputDto body, CancellationToken cancellationToken)
        {
            await HttpPostAsync(UrlHelpers.Concat(BaseUrl, "set-change-group-for-obj"), body, cancellationToken);
        }

        public Task DropChangeGroupForObjAsync(Welletec.Vertical.Loodsman.DataModels.DropChangeGroupForObjInputDto body)
        {
            return DropChangeGroupForObjAsync(body, CancellationToken.None);
        }

        /// <summary>
        /// DELETE with a body, the counterpart of SetChangeGroupForObjAsync.
        /// </summary>
        public async Task DropChangeGroupForObjAsync(Welletec.Vertical.Loodsman.DataModels.DropChangeGroupForObjInputDto body, CancellationToken cancellationToken)
        {
            await HttpDeleteAsync(UrlHelpers.Concat(BaseUrl, "drop-change-group-for-obj"), body, cancellationToken);
        }

        public Task<ICollection<Welletec.Vertical.Loodsman.GetVariantsForLinkOutputDto>> GetVariantsForLinkAsync(int linkId)
        {
            return GetVariantsForLinkAsync(linkId, CancellationToken.None);
        }

        /// <summary>
        /// linkId 7 produces get-variants-for-link?linkId=7. The response rows use
        /// GetVariantsForLinkOutputDto from the Welletec.Vertical.Loodsman namespace rather than
        /// DataModels.
        /// </summary>
        public async Task<ICollection<Welletec.Vertical.Loodsman.GetVariantsForLinkOutputDto>> GetVariantsForLinkAsync(int linkId, CancellationToken cancellationToken)
        {
            var url_ = new System.Text.StringBuilder();
            url_.Append(UrlHelpers.Concat(BaseUrl, "get-variants-for-link?"));
            url_.Append(Uri.EscapeDataString("linkId") + "=").Append(Uri.EscapeDataString(ConvertToString(linkId, System.Globalization.CultureInfo.InvariantCulture)));
            return await HttpGetAsync<ICollection<Welletec.Vertical.Loodsman.GetVariantsForLinkOutputDto>>(url_.ToString(), cancellationToken);
        }

        public Task<ICollection<Welletec.Vertical.Loodsman.GetObjectsForVariantsOutputDto>> GetObjectsForVariantsAsync(string variantsIds)
        {
            return GetObjectsForVariantsAsync(variantsIds, CancellationToken.None);
        }

        /// <summary>
        /// variantsIds is sent as one opaque query value, so any separators the caller puts in it
        /// are percent-encoded. For example, "1,2" goes out as 1%2C2. The server, not this client,
        /// decides how to split it.
        /// </summary>
        public async Task<ICollection<Welletec.Vertical.Loodsman.GetObjectsForVariantsOutputDto>> GetObjectsForVariantsAsync(string variantsIds, CancellationToken cancellationToken)
        {
            var url_ = new System.Text.StringBuilder();
            url_.Append(UrlHelpers.Concat(BaseUrl, "get-objects-for-variants?"));
            url_.Append(Uri.EscapeDataString("variantsIds") + "=").Append(Uri.EscapeDataString(ConvertToString(variantsIds, System.Globalization.CultureInfo.InvariantCulture)));
            return await HttpGetAsync<ICollection<Welletec.Vertical.Loodsman.GetObjectsForVariantsOutputDto>>(url_.ToString(), cancellationToken);
        }

        public Task<ICollection<Welletec.Vertical.Loodsman.DataModels.GetObjectConfigListOutputDto>> GetObjectConfigListAsync(int versionId)
        {
            return GetObjectConfigListAsync(versionId, CancellationToken.None);
        }

        /// <summary>
        /// versionId 3 produces get-object-config-list?versionId=3. Like the other query builders,
        /// the invariant-culture formatting keeps the number free of culture-specific characters.
        /// </summary>
        public async Task<ICollection<Welletec.Vertical.Loodsman.DataModels.GetObjectConfigListOutputDto>> GetObjectConfigListAsync(int versionId, CancellationToken cancellationToken)
        {
            var url_ = new System.Text.StringBuilder();
            url_.Append(UrlHelpers.Concat(BaseUrl, "get-object-config-list?"));
            url_.Append(Uri.EscapeDataString("versionId") + "=").Append(Uri.EscapeDataString(ConvertToString(versionId, System.Globalization.CultureInfo.InvariantCulture)));
            return await HttpGetAsync<ICollection<Welletec.Vertical.Loodsman.DataModels.GetObjectConfigListOutputDto>>(url_.ToString(), cancellationToken);
        }

        public Task<int> CreateObjectConfigAsync(CreateObjectConfigInputDto body)
        {
            return CreateObjectConfigAsync(body, CancellationToken.None);
        }

        /// <summary>
        /// The POST response is deserialized as an int, which is handed back to the caller
        /// unchanged.
        /// </summary>
        public async Task<int> CreateObjectConfigAsync(CreateObjectConfigInputDto body, CancellationToken cancellationToken)
        {
            return await HttpPostAsync<int>(UrlHelpers.Concat(BaseUrl, "create-object-config"), body, cancellationToken);
        }

        public Task DropObjectConfigAsync(DropObjectConfigInputDto body)
        {
            return DropObjectConfigAsync(body, CancellationToken.None);
        }

        /// <summary>
        /// Removal uses DELETE with the DTO as body, matching the other drop and cut calls.
        /// </summary>
        public async Task DropObjectConfigAsync(DropObjectConfigInputDto body, CancellationToken cancellationToken)
        {
            await HttpDeleteAsync(UrlHelpers.Concat(BaseUrl, "drop-object-config"), body, cancellationToken);
        }

        public Task<ICollection<Welletec.Vertical.Loodsman.DataModels.GetObjectConfigOutputDto>> GetObjectConfigAsync(int configId)
        {
            return GetObjectConfigAsync(configId, CancellationToken.None);
        }

        /// <summary>
        /// configId 4 produces get-object-config?configId=4. The result is a collection, even
        /// though a single id is requested.
        /// </summary>
        public async Task<ICollection<Welletec.Vertical.Loodsman.DataModels.GetObjectConfigOutputDto>> GetObjectConfigAsync(int configId, CancellationToken cancellationToken)
        {
            var url_ = new System.Text.StringBuilder();
            url_.Append(UrlHelpers.Concat(BaseUrl, "get-object-config?"));
            url_.Append(Uri.EscapeDataString("configId") + "=").Append(Uri.EscapeDataString(ConvertToString(configId, System.Globalization.CultureInfo.InvariantCulture)));
            return await HttpGetAsync<ICollection<Welletec.Vertical.Loodsman.DataModels.GetObjectConfigOutputDto>>(url_.ToString(), cancellationToken);
        }

        public Task<int> NewChangeGroup2Async(NewChangeGroup2InputDto body)
        {
            return NewChangeGroup2Async(body, CancellationToken.None);
        }

        /// <summary>
        /// Posts the DTO and returns the int from the response body, like CreateObjectConfigAsync.
        /// </summary>
        public async Task<int> NewChangeGroup2Async(NewChangeGroup2InputDto body, CancellationToken cancellationToken)
        {
            return await HttpPostAsync<int>(UrlHelpers.Concat(BaseUrl, "new-change-group-2"), body, cancellationToken);
        }

        public Task<int> NewChangeVariant2Async(NewChangeVariant2InputDto body)
        {
            return NewChangeVariant2Async(body, CancellationToken.None);
        }

        /// <summary>
        /// Same POST-and-read-int pattern, addressed to new-change-variant-2.
        /// </summary>
        public async Task<int> NewChangeVariant2Async(NewChangeVariant2InputDto body, CancellationToken cancellationToken)
        {
            return await HttpPostAsync<int>(UrlHelpers.Concat(BaseUrl, "new-change-variant-2"), body, cancellationToken);
        }

        public Task AddMemberToChangeVariantAsync(AddMemberToChangeVariantInputDto body)
        {
            return AddMemberToChangeVariantAsync(body, CancellationToken.None);
        }

        /// <summary>
        /// Posts the member DTO without reading a response; CutMemberFromChangeVariantAsync is the
        /// DELETE counterpart.
        /// </summary>
        public async Task AddMemberToChangeVariantAsync(AddMemberToChangeVariantInputDto body, CancellationToken cancellationToken)
        {
            await HttpPostAsync(UrlHelpers.Concat(BaseUrl, "add-member-to-change-variant"), body, cancellationToken);
        }

        public Task CutMemberFromChangeVariantAsync(CutMemberFromChangeVariantInputDto body)
        {
            return CutMemberFromChangeVariantAsync(body, CancellationToken.None);
        }

        public async Task CutMemberFromChangeVariantAsync(CutMemberFromChangeVariantInputDto body, CancellationToken cancellationToken)
        {
            // Sends the DTO as the body of a DELETE to cut-member-from-change-variant.
            await HttpDeleteAsync(UrlHelpers.Concat(BaseUrl, "cut-member-from-change-variant"), body, cancellationToken);
        }

        public Task UpChangeGroup2Async(UpChangeGroup2InputDto body)
        {
            return UpChangeGroup2Async(body, CancellationToken.None);
        }

        public async Task UpChangeGroup2Async(UpChangeGroup2InputDto body, CancellationToken cancellationToken)
        {
            // Uses PUT, the only verb here for modifying an existing change group; no result is
            // read.
            await HttpPutAsync(UrlHelpers.Concat(BaseUrl, "up-change-group-2"), body, cancellationToken);
        }

        public Task UpChangeVariantAsync(UpChangeVariantInputDto body)
        {
            return UpChangeVariantAsync(body, CancellationToken.None);
        }

        public async Task UpChangeVariantAsync(UpChangeVariantInputDto body, CancellationToken cancellationToken)
        {
            // PUT with the DTO as body, the change-variant counterpart of UpChangeGroup2Async.
            await HttpPutAsync(UrlHelpers.Concat(BaseUrl, "up-change-variant"), body, cancellationToken);
        }
    }
}
