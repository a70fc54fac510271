/*
 * Wraps read-only metadata endpoints of a remote service. The constructor fixes BaseUrl as the
 * given base plus a "Metadata" segment, and every request URL is built from BaseUrl. Each call is
 * a GET sent through the base class's HttpGetAsync, which returns the deserialized result. Each
 * operation comes as a pair: a plain method that forwards CancellationToken.None, and an Async
 * method that builds the URL and sends the request. The two mode-driven queries pick the result
 * DTO type from the mode and return untyped lists, so callers must know which DTO to cast the
 * elements to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Welletec.Vertical.Loodsman;
using Welletec.Vertical.Loodsman.DataModels;

namespace Welletec.Vertical.Loodsman
{
    public class LoodsmanMetadataClient : LoodsmanClientBase
    {
        /// <summary>
        /// Every method in this class resolves its path against BaseUrl, so the "Metadata" segment
        /// added here prefixes every request; changing it moves all endpoints at once.
        /// </summary>
        public LoodsmanMetadataClient(string baseUrl, System.Net.Http.HttpClient httpClient) : base(UrlHelpers.Concat(baseUrl, "Metadata"), httpClient)
        { }

        /// <summary>
        /// Non-cancellable form: it passes CancellationToken.None, so the request cannot be stopped
        /// early by the caller.
        /// </summary>
        public Task<ICollection<Welletec.Vertical.Loodsman.DataModels.GetLinkListOutputDto>> GetLinkList()
        {
            return GetLinkListAsync(CancellationToken.None);
        }

        public async Task<ICollection<Welletec.Vertical.Loodsman.DataModels.GetLinkListOutputDto>> GetLinkListAsync(CancellationToken cancellationToken)
        {
            // No query string is needed; the path alone selects the list, and the collection is
            // returned exactly as HttpGetAsync deserializes it.
            return await HttpGetAsync<ICollection<Welletec.Vertical.Loodsman.DataModels.GetLinkListOutputDto>>(UrlHelpers.Concat(BaseUrl, "get-link-list"), cancellationToken);
        }

        public Task<ICollection<Welletec.Vertical.Loodsman.DataModels.GetLinkListExOutputDto>> GetLinkListEx()
        {
            return GetLinkListExAsync(CancellationToken.None);
        }

        public async Task<ICollection<Welletec.Vertical.Loodsman.DataModels.GetLinkListExOutputDto>> GetLinkListExAsync(CancellationToken cancellationToken)
        {
            return await HttpGetAsync<ICollection<Welletec.Vertical.Loodsman.DataModels.GetLinkListExOutputDto>>(UrlHelpers.Concat(BaseUrl, "get-link-list-ex"), cancellationToken);
        }

        /// <summary>
        /// Returns object rather than a typed collection because the element type depends on mode;
        /// see the async overload.
        /// </summary>
        public Task<object> GetInfoAboutCurrentBase(int mode)
        {
            return GetInfoAboutCurrentBaseAsync(mode, CancellationToken.None);
        }

        public async Task<object> GetInfoAboutCurrentBaseAsync(int mode, CancellationToken cancellationToken)
        {
            var url_ = new System.Text.StringBuilder();
            // The trailing '?' is part of the path string, so the mode pair below is appended
            // directly after it without a separator.
            url_.Append(UrlHelpers.Concat(BaseUrl, "get-info-about-current-base?"));
            // The mode is formatted with the invariant culture so the query value stays
            // culture-neutral; for example, mode 21 produces the query mode=21.
            url_.Append(Uri.EscapeDataString("mode") + "=").Append(Uri.EscapeDataString(ConvertToString(mode, System.Globalization.CultureInfo.InvariantCulture)));
            // Each supported mode returns rows of a different shape, so the mode selects the DTO
            // type used for deserialization. The typed collection is then flattened by
            // OfType<object>().ToList() into a List<object>, which also drops null elements. The
            // list is returned as object, so a caller asking for mode 2 must cast the items to the
            // Mode2 DTO.
            switch (mode)
            {
                case 1:
                    return (await HttpGetAsync<ICollection<Welletec.Vertical.Loodsman.DataModels.GetInfoAboutCurrentBaseInfoMode1OutputDto>>(url_.ToString(), cancellationToken)).OfType<object>().ToList();
                case 2:
                    return (await HttpGetAsync<ICollection<Welletec.Vertical.Loodsman.DataModels.GetInfoAboutCurrentBaseInfoMode2OutputDto>>(url_.ToString(), cancellationToken)).OfType<object>().ToList();
                case 21:
                    return (await HttpGetAsync<ICollection<Welletec.Vertical.Loodsman.DataModels.GetInfoAboutCurrentBaseInfoMode21OutputDto>>(url_.ToString(), cancellationToken)).OfType<object>().ToList();
                case 51:
                    return (await HttpGetAsync<ICollection<Welletec.Vertical.Loodsman.DataModels.GetInfoAboutCurrentBaseInfoMode51OutputDto>>(url_.ToString(), cancellationToken)).OfType<object>().ToList();
                // Any other mode, for example 3, throws InvalidOperationException. No request is
                // sent, because HttpGetAsync is only reached inside a supported case.
                default:
                    throw new InvalidOperationException(Resources.ModeIsNotSupported);
            }
        }

        public Task<ICollection<object>> GetInfoAboutType(string typeName, int mode)
        {
            return GetInfoAboutTypeAsync(typeName, mode, CancellationToken.None);
        }

        /// <summary>
        /// Same mode-to-DTO dispatch as GetInfoAboutCurrentBaseAsync, but the result is declared as
        /// ICollection&lt;object&gt;, so callers need no cast on the collection itself, only on its
        /// items.
        /// </summary>
        public async Task<ICollection<object>> GetInfoAboutTypeAsync(string typeName, int mode, CancellationToken cancellationToken)
        {
            var url_ = new System.Text.StringBuilder();
            url_.Append(UrlHelpers.Concat(BaseUrl, "get-info-about-type?"));
            // Uri.EscapeDataString throws ArgumentNullException for a null typeName, so a name is
            // required. Spaces and reserved characters in it are percent-encoded; for example, "A
            // B" is sent as A%20B.
            url_.Append(Uri.EscapeDataString("typeName") + "=").Append(Uri.EscapeDataString(typeName)).Append("&");
            url_.Append(Uri.EscapeDataString("mode") + "=").Append(Uri.EscapeDataString(ConvertToString(mode, System.Globalization.CultureInfo.InvariantCulture))).Append("&");
            // setAlphaChannel is always sent as false; no parameter lets a caller change it.
            url_.Append(Uri.EscapeDataString("setAlphaChannel") + "=").Append(Uri.EscapeDataString(ConvertToString(false, System.Globalization.CultureInfo.InvariantCulture)));
            // Only modes 3, 9 and 13 are accepted here; each maps to its own DTO type.
            switch (mode)
            {
                case 3:
                    return (await HttpGetAsync<ICollection<Welletec.Vertical.Loodsman.DataModels.GetInfoAboutTypeMode3OutputDto>>(url_.ToString(), cancellationToken)).OfType<object>().ToList();
                case 9:
                    return (await HttpGetAsync<ICollection<Welletec.Vertical.Loodsman.DataModels.GetInfoAboutTypeMode9OutputDto>>(url_.ToString(), cancellationToken)).OfType<object>().ToList();
                case 13:
                    return (await HttpGetAsync<ICollection<Welletec.Vertical.Loodsman.DataModels.GetInfoAboutTypeMode13OutputDto>>(url_.ToString(), cancellationToken)).OfType<object>().ToList();
                // Unsupported modes throw InvalidOperationException before any request is made.
                default:
                    throw new InvalidOperationException(Resources.ModeIsNotSupported);
            }
        }

        public Task<ICollection<Welletec.Vertical.Loodsman.DataModels.GetUserListOutputDto>> GetUserListOutput()
        {
            return GetUserListOutputAsync(CancellationToken.None);
        }

        public async Task<ICollection<Welletec.Vertical.Loodsman.DataModels.GetUserListOutputDto>> GetUserListOutputAsync(CancellationToken cancellationToken)
        {
            return await HttpGetAsync<ICollection<Welletec.Vertical.Loodsman.DataModels.GetUserListOutputDto>>(UrlHelpers.Concat(BaseUrl, "get-user-list"), cancellationToken);
        }

        public Task<ICollection<Welletec.Vertical.Loodsman.DataModels.GetLinkAttrFor2Mode3OutputDto>> GetLinkAttrFor2Mode3Output(string parentType, string childType, string linkType)
        {
            return GetLinkAttrFor2Mode3OutputAsync(parentType, childType, linkType, CancellationToken.None);
        }

        /// <summary>
        /// All three names are required, since escaping a null one throws ArgumentNullException.
        /// They are sent in the fixed order parentType, childType, linkType, joined by '&amp;'.
        /// </summary>
        public async Task<ICollection<Welletec.Vertical.Loodsman.DataModels.GetLinkAttrFor2Mode3OutputDto>> GetLinkAttrFor2Mode3OutputAsync(string parentType, string childType, string linkType, CancellationToken cancellationToken)
        {
            var url_ = new System.Text.StringBuilder();
            url_.Append(UrlHelpers.Concat(BaseUrl, "get-link-attr-for-types-2-mode-3?"));
            url_.Append(Uri.EscapeDataString("parentType") + "=").Append(Uri.EscapeDataString(parentType)).Append("&");
            url_.Append(Uri.EscapeDataString("childType") + "=").Append(Uri.EscapeDataString(childType)).Append("&");
            url_.Append(Uri.EscapeDataString("linkType") + "=").Append(Uri.EscapeDataString(linkType));
            return await HttpGetAsync<ICollection<Welletec.Vertical.Loodsman.DataModels.GetLinkAttrFor2Mode3OutputDto>>(url_.ToString(), cancellationToken);
        }
    }
}
