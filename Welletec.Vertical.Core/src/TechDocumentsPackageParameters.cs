/*
 * Holds the settings for generating a technical documents package, built from a dto and turned
 * back into a new dto by ToDto. The constructor copies the flag and numbering values as they are.
 * It wraps each template link and document designation in its own model object. ToDto reverses
 * this by calling each child's ToDto. The interface view reads the same properties through
 * explicit members, so both views always agree.
 */
using System.Collections.Generic;
using System.Linq;

namespace Welletec.Vertical.Core
{
    public class TechDocumentsPackageParameters : ITechDocumentsPackageParameters
    {
        public TechDocumentsPackageParameters(TechDocumentsPackageParametersDto dto)
        {
            GeneratePackage = dto.GeneratePackage;
            CombineOperationalDocuments = dto.CombineOperationalDocuments;
            FillChangesBlocks = dto.FillChangesBlocks;
            CreateEndToEndDocument = dto.CreateEndToEndDocument;
            EndToEndNumberingStart = dto.EndToEndNumberingStart;
            RenumberEndToEndDocument = dto.RenumberEndToEndDocument;
            UseEndToEndNumbering = dto.UseEndToEndNumbering;
            IncludeBaseOperationsContent = dto.IncludeBaseOperationsContent;

            // A null list in the dto becomes an empty list here, so Templates and Designations are
            // never null after construction; an empty dto list also gives an empty list.
            Templates = dto.Templates?.Select(item => new TechReportTemplateLink(item)).ToList() ?? [];
            Designations = dto.Designations?.Select(item => new TechDocumentDesignation(item)).ToList() ?? [];
        }

        #region Public properties

        public bool CombineOperationalDocuments { get; }

        public bool CreateEndToEndDocument { get; }

        public int EndToEndNumberingStart { get; }

        public bool FillChangesBlocks { get; }

        public bool GeneratePackage { get; }

        public bool RenumberEndToEndDocument { get; }

        /// <summary>
        /// The list is created once in the constructor and has no setter, but it can still be
        /// changed in place, and those changes show up in a later ToDto.
        /// </summary>
        public List<TechReportTemplateLink> Templates { get; }

        public bool UseEndToEndNumbering { get; }

        public bool IncludeBaseOperationsContent { get; }

        public List<TechDocumentDesignation> Designations { get; }

        #endregion Public properties

        #region Public methods

        /// <summary>
        /// Each call builds a fresh dto whose lists hold new child dtos, so changing the result
        /// does not affect this object; for example, two templates become two new template dtos in
        /// the same order.
        /// </summary>
        public TechDocumentsPackageParametersDto ToDto()
        {
            return new()
            {
                GeneratePackage = GeneratePackage,
                CombineOperationalDocuments = CombineOperationalDocuments,
                FillChangesBlocks = FillChangesBlocks,
                CreateEndToEndDocument = CreateEndToEndDocument,
                EndToEndNumberingStart = EndToEndNumberingStart,
                RenumberEndToEndDocument = RenumberEndToEndDocument,
                UseEndToEndNumbering = UseEndToEndNumbering,
                IncludeBaseOperationsContent = IncludeBaseOperationsContent,
                Templates = Templates?.Select(item => item.ToDto()).ToList() ?? [],
                Designations = Designations?.Select(item => item.ToDto()).ToList() ?? [],
            };
        }

        #endregion Public methods

        #region Explicit interface implementations

        /// <summary>
        /// The explicit members only forward to the public properties, so values read through the
        /// interface match those read on the class.
        /// </summary>
        bool ITechDocumentsPackageParameters.CombineOperationalDocuments => CombineOperationalDocuments;

        bool ITechDocumentsPackageParameters.CreateEndToEndDocument => CreateEndToEndDocument;

        int ITechDocumentsPackageParameters.EndToEndNumberingStart => EndToEndNumberingStart;

        bool ITechDocumentsPackageParameters.FillChangesBlocks => FillChangesBlocks;

        bool ITechDocumentsPackageParameters.GeneratePackage => GeneratePackage;

        bool ITechDocumentsPackageParameters.RenumberEndToEndDocument => RenumberEndToEndDocument;

        /// <summary>
        /// The interface returns the same list instance as Templates, typed as a sequence of
        /// interface items, not a copy.
        /// </summary>
        IEnumerable<ITechReportTemplateLink> ITechDocumentsPackageParameters.Templates => Templates;

        bool ITechDocumentsPackageParameters.UseEndToEndNumbering => UseEndToEndNumbering;

        bool ITechDocumentsPackageParameters.IncludeBaseOperationsContent => IncludeBaseOperationsContent;

        IEnumerable<ITechDocumentDesignation> ITechDocumentsPackageParameters.Designations => Designations;

        /// <summary>
        /// Forwards to the public ToDto, so both paths give equal dtos.
        /// </summary>
        TechDocumentsPackageParametersDto ITechDocumentsPackageParameters.ToDto()
        {
            return ToDto();
        }

        #endregion Explicit interface implementations

    }
}
