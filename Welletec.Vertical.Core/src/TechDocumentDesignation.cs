/*
 * Wraps a TechDocumentDesignationDto in a read-only object: the constructor copies all ten values
 * into get-only properties, and ToDto builds a fresh record from them, so later changes to either
 * record do not reach the other.
 */
using System;

namespace Welletec.Vertical.Core
{
    /// <summary>
    /// Immutable document configuration, copied field by field from its transfer record.
    /// </summary>
    public class TechDocumentDesignation : ITechDocumentDesignation
    {
        /// <summary>
        /// The dto must not be null; its properties are read directly, so a null argument fails on
        /// the first read.
        /// </summary>
        public TechDocumentDesignation(TechDocumentDesignationDto dto)
        {
            MainObjectFamilyId = dto.MainObjectFamilyId;
            MainObjectName = dto.MainObjectName;
            MainObjectTechnologyId = dto.MainObjectTechnologyId;
            MainObjectTechnologyDisplayName = dto.MainObjectTechnologyDisplayName;
            TemplateKey = dto.TemplateKey;
            TemplateName = dto.TemplateName;
            DocumentDesignation = dto.DocumentDesignation;
            RegistrationCardId = dto.RegistrationCardId;
            TitleTemplateKey = dto.TitleTemplateKey;
            TitleTemplateName = dto.TitleTemplateName;
        }

        #region Public properties

        public int MainObjectFamilyId { get; }

        public string MainObjectName { get; }

        public int MainObjectTechnologyId { get; }

        public string MainObjectTechnologyDisplayName { get; }

        /// <summary>
        /// Unlike TitleTemplateKey, this key cannot be null, so a record without a main template
        /// carries the default empty Guid.
        /// </summary>
        public Guid TemplateKey { get; }

        public string TemplateName { get; }

        public string DocumentDesignation { get; }

        public int RegistrationCardId { get; }

        /// <summary>
        /// A missing title template stays null here and through ToDto.
        /// </summary>
        public Guid? TitleTemplateKey { get; }

        public string TitleTemplateName { get; }

        #endregion Public properties

        #region Public methods

        /// <summary>
        /// Returns a new record holding the same values.
        /// </summary>
        public TechDocumentDesignationDto ToDto()
        {
            // Each property is assigned, so the record's empty-string defaults are replaced, by
            // null too when a value here is null.
            return new()
            {
                MainObjectFamilyId = MainObjectFamilyId,
                MainObjectName = MainObjectName,
                MainObjectTechnologyId = MainObjectTechnologyId,
                MainObjectTechnologyDisplayName = MainObjectTechnologyDisplayName,
                TemplateKey = TemplateKey,
                TemplateName = TemplateName,
                DocumentDesignation = DocumentDesignation,
                RegistrationCardId = RegistrationCardId,
                TitleTemplateKey = TitleTemplateKey,
                TitleTemplateName = TitleTemplateName
            };
        }

        #endregion Public methods
    }
}
