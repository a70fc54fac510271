using System;
using System.Collections.Generic;
using System.Linq;

namespace Welletec.Vertical.Core
{
    /// <summary>
    /// Link to a report template, built from its transfer record; each attribute value is wrapped.
    /// </summary>
    public class TechReportTemplateLink : ITechReportTemplateLink
    {
        /// <summary>
        /// Null lists in the record become empty lists.
        /// </summary>
        public TechReportTemplateLink(TechReportTemplateLinkDto dto)
        {
            Key = dto.Key;
            Name = dto.Name;
            Reshuffle = dto.Reshuffle;
            Attributes = dto.Attributes?.Select(item => new TechReportTemplateAttributeValue(item)).ToList() ?? [];
            ExcludedOperations = dto.ExcludedOperations ?? [];
            IsReissued = dto.IsReissued;
            ReissuedOperations = dto.ReissueOperations ?? [];
        }

        #region Public properties

        public Guid Key { get; }

        public string Name { get; }

        public bool Reshuffle { get; }

        public List<TechReportTemplateAttributeValue> Attributes { get; }

        public List<int> ExcludedOperations { get; }

        public bool IsReissued { get; }

        public List<int> ReissuedOperations { get; }

        #endregion Public properties

        #region Public methods

        /// <summary>
        /// Builds a fresh record; the operation id lists are passed on as they are.
        /// </summary>
        public TechReportTemplateLinkDto ToDto()
        {
            return new()
            {
                Key = Key,
                Name = Name,
                Reshuffle = Reshuffle,
                Attributes = Attributes.Select(item => item.ToDto()).ToList(),
                ExcludedOperations = ExcludedOperations,
                IsReissued = IsReissued,
                ReissueOperations = ReissuedOperations
            };
        }

        #endregion Public methods

        #region Explicit interface implementations

        IEnumerable<ITechReportTemplateAttributeValue> ITechReportTemplateLink.Attributes => Attributes;

        #endregion Explicit interface implementations
    }
}
