/*
 * Extends the template entry with a file name supplied by the caller, not read from the object's
 * attributes. Load fetches the attributes and passes them to the base constructor, which fills all
 * the other properties. ToDto hides the base method to produce the extended DTO that also carries
 * the file name.
 */
using Welletec.Vertical.Loodsman;
using ILoodsmanRepository = Welletec.Vertical.Core.ITechDataRepository;

namespace Welletec.Vertical.Core.Loodsman.Documentation
{
    /// <summary>
    /// Класс, содержащий атрибуты шаблона ТД репозитория ТД
    /// <para>
    /// Class containing the attributes of the TD template from the site of TD
    /// </para>
    /// </summary>
    internal class TechReportTemplatesRepositoryEntryEx : TechReportTemplatesRepositoryEntry, ITechReportTemplatesRepositoryEntryEx
    {
        /// <summary>
        /// Private, so Load is the only way to build one; the base constructor runs first and
        /// throws on a null attribute list.
        /// </summary>
        private TechReportTemplatesRepositoryEntryEx(ITechObject templateObject, string fileName, IReadOnlyList<ITechObjectAttribute> attributes)
            : base(templateObject, attributes)
        {
            FileName = fileName;
        }

        /// <summary>
        /// Имя файла
        /// </summary>
        public string FileName { get; }

        /// <summary>
        /// The file name is stored as given, without checks.
        /// </summary>
        public static async Task<TechReportTemplatesRepositoryEntryEx> Load(ITechObject templateObject, string fileName, CancellationToken cancellationToken)
        {
            var attributes = await templateObject.Attributes.GetAll(cancellationToken);
            var entry = new TechReportTemplatesRepositoryEntryEx(templateObject, fileName, attributes);

            return entry;
        }

        /// <summary>
        /// Hides the base ToDto rather than overriding it, so a call made through a base-class
        /// reference, or through the base interface, returns the base DTO without FileName.
        /// </summary>
        public new TechReportTemplatesRepositoryEntryDtoEx ToDto()
        {
            return new TechReportTemplatesRepositoryEntryDtoEx()
            {
                Id = Id,
                Key = Key,
                Name = Name,

                IsApplicable = IsApplicable,
                IsOperational = IsOperational,
                Code = Code,
                Caption = Caption,
                Form = Form,
                Standard = Standard,
                FileName = FileName,
            };
        }

        string ITechReportTemplatesRepositoryEntryEx.FileName => FileName;

        /// <summary>
        /// Gives ITechReportTemplatesRepositoryEntryEx callers the extended DTO that includes
        /// FileName.
        /// </summary>
        TechReportTemplatesRepositoryEntryDtoEx ITechReportTemplatesRepositoryEntryEx.ToDto() => ToDto();
    }
}
