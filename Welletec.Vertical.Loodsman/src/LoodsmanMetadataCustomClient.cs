/*
 * Reads type and link metadata by numeric id through path-style routes under a "MetaDataCustom"
 * segment of the base URL. Each Async method formats the id or ids with ConvertToString under the
 * invariant culture and escapes them into path segments rather than a query string. The GET
 * response is deserialized through HttpGetAsync into a single DTO or a collection, and plain
 * overloads forward CancellationToken.None.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Welletec.Vertical.Loodsman;
using Welletec.Vertical.Loodsman.DataModels;

namespace Welletec.Vertical.Loodsman
{
    public class LoodsmanMetadataCustomClient : LoodsmanClientBase
    {
        /// <summary>
        /// The "MetaDataCustom" segment becomes the root of every route below, so each path such as
        /// "types/" is resolved under it.
        /// </summary>
        public LoodsmanMetadataCustomClient(string baseUrl, System.Net.Http.HttpClient httpClient) : base(UrlHelpers.Concat(baseUrl, "MetaDataCustom"), httpClient)
        { }

        public Task<Welletec.Vertical.Loodsman.DataModels.GetTypeListOutputDto> GetTypeById(int typeId)
        {
            return GetTypeByIdAsync(typeId, CancellationToken.None);
        }

        /// <summary>
        /// The id becomes a path segment, so typeId 42 requests types/42. The response is a single
        /// GetTypeListOutputDto, not a list.
        /// </summary>
        public async Task<Welletec.Vertical.Loodsman.DataModels.GetTypeListOutputDto> GetTypeByIdAsync(int typeId, CancellationToken cancellationToken)
        {
            var url_ = new System.Text.StringBuilder();
            url_.Append(UrlHelpers.Concat(BaseUrl, "types/"));
            url_.Append(Uri.EscapeDataString(ConvertToString(typeId, System.Globalization.CultureInfo.InvariantCulture)));
            return await HttpGetAsync<Welletec.Vertical.Loodsman.DataModels.GetTypeListOutputDto>(url_.ToString(), cancellationToken);
        }

        public Task<ICollection<Welletec.Vertical.Loodsman.DataModels.GetInfoAboutTypeMode12OutputDto>> GetTypeAttributesByTypeId(int typeId)
        {
            return GetTypeAttributesByTypeIdAsync(typeId, CancellationToken.None);
        }

        /// <summary>
        /// Same id segment followed by a fixed suffix: typeId 42 requests types/42/attributes and
        /// yields a collection of attribute rows.
        /// </summary>
        public async Task<ICollection<Welletec.Vertical.Loodsman.DataModels.GetInfoAboutTypeMode12OutputDto>> GetTypeAttributesByTypeIdAsync(int typeId, CancellationToken cancellationToken)
        {
            var url_ = new System.Text.StringBuilder();
            url_.Append(UrlHelpers.Concat(BaseUrl, "types/"));
            url_.Append(Uri.EscapeDataString(ConvertToString(typeId, System.Globalization.CultureInfo.InvariantCulture))).Append("/attributes");
            return await HttpGetAsync<ICollection<Welletec.Vertical.Loodsman.DataModels.GetInfoAboutTypeMode12OutputDto>>(url_.ToString(), cancellationToken);
        }

        public Task<ICollection<Welletec.Vertical.Loodsman.DataModels.GetInfoAboutTypeMode11OutputDto>> GetTypeLinksByTypeId(int typeId)
        {
            return GetTypeLinksByTypeIdAsync(typeId, CancellationToken.None);
        }

        /// <summary>
        /// A second token-less overload, named with the Async suffix; it forwards to the same
        /// method as GetTypeLinksByTypeId, so both behave identically.
        /// </summary>
        public Task<ICollection<Welletec.Vertical.Loodsman.DataModels.GetInfoAboutTypeMode11OutputDto>> GetTypeLinksByTypeIdAsync(int typeId)
        {
            return GetTypeLinksByTypeIdAsync(typeId, CancellationToken.None);
        }

        /// <summary>
        /// typeId 42 requests types/42/links; the rows come back as
        /// GetInfoAboutTypeMode11OutputDto.
        /// </summary>
        public async Task<ICollection<Welletec.Vertical.Loodsman.DataModels.GetInfoAboutTypeMode11OutputDto>> GetTypeLinksByTypeIdAsync(int typeId, CancellationToken cancellationToken)
        {
            var url_ = new System.Text.StringBuilder();
            url_.Append(UrlHelpers.Concat(BaseUrl, "types/"));
            url_.Append(Uri.EscapeDataString(ConvertToString(typeId, System.Globalization.CultureInfo.InvariantCulture))).Append("/links");
            return await HttpGetAsync<ICollection<Welletec.Vertical.Loodsman.DataModels.GetInfoAboutTypeMode11OutputDto>>(url_.ToString(), cancellationToken);
        }

        public Task<Welletec.Vertical.Loodsman.DataModels.GetLinkListOutputDto> GetLinkById(int linkId)
        {
            return GetLinkByIdAsync(linkId, CancellationToken.None);
        }

        /// <summary>
        /// Mirrors GetTypeByIdAsync for links: linkId 7 requests links/7 and returns one
        /// GetLinkListOutputDto.
        /// </summary>
        public async Task<Welletec.Vertical.Loodsman.DataModels.GetLinkListOutputDto> GetLinkByIdAsync(int linkId, CancellationToken cancellationToken)
        {
            var url_ = new System.Text.StringBuilder();
            url_.Append(UrlHelpers.Concat(BaseUrl, "links/"));
            url_.Append(Uri.EscapeDataString(ConvertToString(linkId, System.Globalization.CultureInfo.InvariantCulture)));
            return await HttpGetAsync<Welletec.Vertical.Loodsman.DataModels.GetLinkListOutputDto>(url_.ToString(), cancellationToken);
        }

        public Task<ICollection<Welletec.Vertical.Loodsman.DataModels.GetLinkAttrForTypes2OutputDto>> GetTypesLinkAttributesByIds(int parentType, int childType, int linkType)
        {
            return GetTypesLinkAttributesByIdsAsync(parentType, childType, linkType, CancellationToken.None);
        }

        /// <summary>
        /// The three ids are packed into one path segment separated by colons, in the order parent,
        /// child, link. For example, 5, 7 and 9 give types-links-by-id/5:7:9/attributes. The colons
        /// are appended unescaped, and swapping arguments addresses a different link.
        /// </summary>
        public async Task<ICollection<Welletec.Vertical.Loodsman.DataModels.GetLinkAttrForTypes2OutputDto>> GetTypesLinkAttributesByIdsAsync(int parentType, int childType, int linkType, CancellationToken cancellationToken)
        {
            var url_ = new System.Text.StringBuilder();
            url_.Append(UrlHelpers.Concat(BaseUrl, "types-links-by-id/"));
            url_.Append(Uri.EscapeDataString(ConvertToString(parentType, System.Globalization.CultureInfo.InvariantCulture))).Append(":");
            url_.Append(Uri.EscapeDataString(ConvertToString(childType, System.Globalization.CultureInfo.InvariantCulture))).Append(":");
            url_.Append(Uri.EscapeDataString(ConvertToString(linkType, System.Globalization.CultureInfo.InvariantCulture))).Append("/attributes");
            return await HttpGetAsync<ICollection<Welletec.Vertical.Loodsman.DataModels.GetLinkAttrForTypes2OutputDto>>(url_.ToString(), cancellationToken);
        }
    }
}
