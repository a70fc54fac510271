/*
 * Wraps one technical-documentation template object as a read-only entry by reading its attribute
 * values by name, and writes edited values back to that object. Both constructors follow the same
 * path: they take the repository from the object, call FillConstantFieldsValues on the instance,
 * then fill each property through the GetXxxValue helpers. There is one helper overload for
 * ITechObjectAttribute lists and one for GetAttributeValues2Dto lists. Save takes the object and a
 * DTO, renames the object if asked, and updates only the attributes whose values differ. ToDto and
 * the explicit interface members expose the same snapshot.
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
    internal class TechReportTemplatesRepositoryEntry : ITechReportTemplatesRepositoryEntry
    {
        /// <summary>
        /// Taken from the template object during construction; the methods shown here do not read
        /// it again after that call.
        /// </summary>
        private readonly ILoodsmanRepository _Repository;

        /// <summary>
        /// Protected so the Ex subclass can reuse it; throws on a null attribute list before
        /// touching the object.
        /// </summary>
        protected TechReportTemplatesRepositoryEntry(ITechObject templateObject, IReadOnlyList<ITechObjectAttribute> attributes)
        {
            if (attributes == null)
                throw new ArgumentNullException(nameof(attributes));

            _Repository = templateObject.Repository;
            // The lookups below read the [TechConstant] name fields, so this call on the instance
            // is made before any of them.
            _Repository.Model.Constants.FillConstantFieldsValues(this);

            Id = templateObject.Id;
            Name = templateObject.Name;
            Key = GetGuidValue(attributes, _REPORTS_TEMPLATE_KEY_ATTR);
            // IsApplicable is always true, whatever the attribute values are.
            IsApplicable = true;

            IsOperational = GetBoolValue(attributes, _REPORTS_TEMPLATE_OPERATIONAL_ATTR);
            Code = GetStringValue(attributes, _REPORTS_TEMPLATE_CODE_ATTR);
            Caption = GetStringValue(attributes, _REPORTS_TEMPLATE_CAPTION_ATTR);
            Form = GetStringValue(attributes, _REPORTS_TEMPLATE_FORM_ATTR);
            Standard = GetStringValue(attributes, _REPORTS_TEMPLATE_STANDARD_ATTR);
        }

        /// <summary>
        /// Same steps as the protected constructor, but reads attribute values from DTOs, where
        /// each value is plain text.
        /// </summary>
        private TechReportTemplatesRepositoryEntry(ITechObject templateObject, IReadOnlyList<GetAttributeValues2Dto> attributes)
        {
            if (attributes == null)
                throw new ArgumentNullException(nameof(attributes));

            _Repository = templateObject.Repository;
            _Repository.Model.Constants.FillConstantFieldsValues(this);

            Id = templateObject.Id;
            Name = templateObject.Name;
            Key = GetGuidValue(attributes, _REPORTS_TEMPLATE_KEY_ATTR);
            IsApplicable = true;

            IsOperational = GetBoolValue(attributes, _REPORTS_TEMPLATE_OPERATIONAL_ATTR);
            Code = GetStringValue(attributes, _REPORTS_TEMPLATE_CODE_ATTR);
            Caption = GetStringValue(attributes, _REPORTS_TEMPLATE_CAPTION_ATTR);
            Form = GetStringValue(attributes, _REPORTS_TEMPLATE_FORM_ATTR);
            Standard = GetStringValue(attributes, _REPORTS_TEMPLATE_STANDARD_ATTR);
        }

        /// <summary>
        /// Ключ шаблона ТД
        /// </summary>
        /// <remarks>
        /// The template key of the TD
        /// </remarks>
        [TechConstant]
        private static readonly string _REPORTS_TEMPLATE_KEY_ATTR = "Ключ шаблона ТД";

        /// <summary>
        /// Псевдоним операционного ТД
        /// </summary>
        /// <remarks>
        /// Alias of the operating TD
        /// </remarks>
        [TechConstant]
        private readonly string _REPORTS_TEMPLATE_OPERATIONAL_ATTR = "Операционный ТД";

        /// <summary>
        /// Псевдоним кода вида документации
        /// </summary>
        /// <remarks>
        /// The alias of the document type code
        /// </remarks>
        [TechConstant]
        private readonly string _REPORTS_TEMPLATE_CODE_ATTR = "Код вида документации";

        /// <summary>
        /// Псевдоним вида документации
        /// </summary>
        /// <remarks>
        /// Alias of TD
        /// </remarks>
        [TechConstant]
        private readonly string _REPORTS_TEMPLATE_CAPTION_ATTR = "Вид документации";

        /// <summary>
        /// Псевдоним формы шаблона ТД
        /// </summary>
        /// <remarks>
        /// The alias of the TD template form
        /// </remarks>
        [TechConstant]
        private readonly string _REPORTS_TEMPLATE_FORM_ATTR = "Форма шаблона ТД";

        /// <summary>
        /// Псевдоним ГОСТ или ТУ
        /// </summary>
        /// <remarks>
        /// Alias of GOST or TU
        /// </remarks>
        [TechConstant]
        private readonly string _REPORTS_TEMPLATE_STANDARD_ATTR = "ГОСТ или ТУ";

        /// <summary>
        /// ВидДокументации
        /// </summary>
        public string Caption { get; }

        /// <summary>
        /// КодВидаДокументации
        /// </summary>
        public string Code { get; }

        /// <summary>
        /// ФормаШаблонаТД
        /// </summary>
        public string Form { get; }

        /// <summary>
        /// Идентификатор
        /// </summary>
        public int Id { get; }

        /// <summary>
        /// Признак применимости записи
        /// </summary>
        public bool IsApplicable { get; }

        /// <summary>
        /// Операционный ТД
        /// </summary>
        public bool IsOperational { get; }

        /// <summary>
        /// Ключ шаблона ТД
        /// </summary>
        public Guid Key { get; }

        /// <summary>
        /// Наименование
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// ГОСТилиТУ
        /// </summary>
        public string Standard { get; }

        /// <summary>
        /// Fetches every attribute of the object, then builds the entry from that list; the
        /// overload is chosen by the list's type.
        /// </summary>
        public static async Task<TechReportTemplatesRepositoryEntry> Load(ITechObject templateObject, CancellationToken cancellationToken)
        {
            var attributes = await templateObject.Attributes.GetAll(cancellationToken);
            var entry = new TechReportTemplatesRepositoryEntry(templateObject, attributes);

            return entry;
        }

        /// <summary>
        /// Builds the entry from attribute values the caller has already fetched, so the object is
        /// not queried again.
        /// </summary>
        public static TechReportTemplatesRepositoryEntry Load(ITechObject templateObject, IReadOnlyList<GetAttributeValues2Dto> attributes)
        {
            if (attributes == null)
                throw new ArgumentNullException(nameof(attributes));

            return new TechReportTemplatesRepositoryEntry(templateObject, attributes);
        }

        /// <summary>
        /// Writes the DTO back to the given object; the entry's own properties are not changed, so
        /// reload it to see the new values.
        /// </summary>
        public async Task Save(ITechObject template, TechReportTemplatesRepositoryEntryDto data, CancellationToken cancellationToken)
        {
            if (template is null)
            {
                throw new ArgumentNullException(nameof(template));
            }
            if (data is null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            // Renames the object only when the DTO holds a non-empty name that differs from the
            // current one; a null or empty name leaves the name as it is.
            if (template.Name != data.Name && !string.IsNullOrEmpty(data.Name))
            {
                // The duplicate check is by object type and name, and it runs before ChangeName,
                // so a clash throws without renaming anything.
                var exists = await template.Repository.Objects.Exists(template.Type, data.Name, cancellationToken);
                if (exists)
                    throw new InvalidOperationException(Resources.SimilarObjectAlreadyExistsInDatabase);

                await template.ChangeName(data.Name, cancellationToken);
            }

            var attributes = await template.Attributes.GetAll(cancellationToken);
            // Each pair matches an existing attribute, found by type name, with its new value;
            // FirstOrDefault gives null when the object lacks that attribute.
            var objectAttributeValues = new List<(ITechObjectAttribute? attribute, Welletec.ComplexValues.ComplexValue value)>()
            {
                ( attributes.FirstOrDefault(item => item.ObjectTypeAttribute.AttributeType.Name == _REPORTS_TEMPLATE_KEY_ATTR), new Welletec.ComplexValues.StringValue { Value = data.Key.ToString("n") } ),
                ( attributes.FirstOrDefault(item => item.ObjectTypeAttribute.AttributeType.Name == _REPORTS_TEMPLATE_OPERATIONAL_ATTR), new Welletec.ComplexValues.BooleanValue { Value = data.IsOperational } ),
                ( attributes.FirstOrDefault(item => item.ObjectTypeAttribute.AttributeType.Name == _REPORTS_TEMPLATE_CODE_ATTR), new Welletec.ComplexValues.StringValue { Value = data.Code } ),
                ( attributes.FirstOrDefault(item => item.ObjectTypeAttribute.AttributeType.Name == _REPORTS_TEMPLATE_CAPTION_ATTR), new Welletec.ComplexValues.StringValue { Value = data.Caption } ),
                ( attributes.FirstOrDefault(item => item.ObjectTypeAttribute.AttributeType.Name == _REPORTS_TEMPLATE_FORM_ATTR), new Welletec.ComplexValues.StringValue { Value = data.Form } ),
                ( attributes.FirstOrDefault(item => item.ObjectTypeAttribute.AttributeType.Name == _REPORTS_TEMPLATE_STANDARD_ATTR), new Welletec.ComplexValues.StringValue { Value = data.Standard } ),
            };

            var tasks = new List<Task>();
            // Caps the number of SetValue calls running at once at Globals.BatchSize; the loop
            // waits here once that many are in flight.
            var semaphore = new SemaphoreSlim(Globals.BatchSize, Globals.BatchSize);
            foreach (var objectAttributeValue in objectAttributeValues)
            {
                // Attributes the object does not have are skipped, so they take no semaphore slot.
                if (objectAttributeValue.attribute is null)
                {
                    continue;
                }

                await semaphore.WaitAsync();

                tasks.Add(Task.Run(async () => {
                    // The write is skipped when the current value equals the new one; a null
                    // current value always leads to a write.
                    if (objectAttributeValue.attribute is not null && !(objectAttributeValue.attribute.Value?.Equals(objectAttributeValue.value) ?? false))
                    {
                        await objectAttributeValue.attribute.SetValue(objectAttributeValue.value, cancellationToken);
                    }
                }).ContinueWith(t => { semaphore.Release(); return t; }).Unwrap());
            }

            // Any failed write makes this await throw after all writes have finished; the rename,
            // if done, stays in place.
            await Task.WhenAll(tasks);
        }

        /// <summary>
        /// Copies the current property values into a new DTO, so later changes to the DTO do not
        /// affect the entry.
        /// </summary>
        public TechReportTemplatesRepositoryEntryDto ToDto()
        {
            return new TechReportTemplatesRepositoryEntryDto()
            {
                Id = Id,
                Key = Key,
                Name = Name,
                IsApplicable = IsApplicable,

                IsOperational = IsOperational,
                Code = Code,
                Caption = Caption,
                Form = Form,
                Standard = Standard
            };
        }

        private static bool GetBoolValue(IEnumerable<ITechObjectAttribute> attributes, string attributeName)
        {
            // Gives false when the attribute is missing or its value is not a BooleanValue.
            return (attributes.FirstOrDefault(item => item.ObjectTypeAttribute.AttributeType.Name == attributeName)?.Value as Welletec.ComplexValues.BooleanValue)?.Value ?? false;
        }

        private static bool GetBoolValue(IEnumerable<GetAttributeValues2Dto> attributes, string attributeName)
        {
            var attributeValuesDto = attributes.FirstOrDefault(item => item.Name == attributeName);

            // bool.TryParse accepts "true" or "false" in any letter case; null, empty or any other
            // text gives false.
            return attributeValuesDto is not null && bool.TryParse(attributeValuesDto.Value, out var value) && value;
        }

        private static Guid GetGuidValue(IEnumerable<ITechObjectAttribute> attributes, string attributeName)
        {
            var stringValue = GetStringValue(attributes, attributeName);
            // An empty or unparseable string gives Guid.Empty, so a missing key is not an error.
            if (!string.IsNullOrEmpty(stringValue) && Guid.TryParse(stringValue, out var value))
            {
                return value;
            }

            return Guid.Empty;
        }

        /// <summary>
        /// Same rule as the overload above, but reads the text from the DTO list.
        /// </summary>
        private static Guid GetGuidValue(IEnumerable<GetAttributeValues2Dto> attributes, string attributeName)
        {
            var stringValue = GetStringValue(attributes, attributeName);
            if (!string.IsNullOrEmpty(stringValue) && Guid.TryParse(stringValue, out var value))
            {
                return value;
            }

            return Guid.Empty;
        }

        private static string GetStringValue(IEnumerable<ITechObjectAttribute> attributes, string attributeName)
        {
            var attribute = attributes.FirstOrDefault(item => item.ObjectTypeAttribute.AttributeType.Name == attributeName);

            // A StringValue is tried first, then a TextValue; a missing attribute or any other
            // value type gives an empty string, never null.
            return (attribute?.Value as Welletec.ComplexValues.StringValue)?.Value ?? (attribute?.Value as Welletec.ComplexValues.TextValue)?.Value ?? string.Empty;
        }

        private static string GetStringValue(IEnumerable<GetAttributeValues2Dto> attributes, string attributeName)
        {
            var attributeValuesDto = attributes.FirstOrDefault(item => item.Name == attributeName);

            // A missing name or a null value gives an empty string.
            return attributeValuesDto?.Value ?? string.Empty;
        }

        /// <summary>
        /// The explicit interface members pass through to the public properties and to this class's
        /// ToDto.
        /// </summary>
        string ITechReportTemplatesRepositoryEntry.Caption => Caption;

        string ITechReportTemplatesRepositoryEntry.Code => Code;

        string ITechReportTemplatesRepositoryEntry.Form => Form;

        int ITechReportTemplatesRepositoryEntry.Id => Id;

        bool ITechReportTemplatesRepositoryEntry.IsApplicable => IsApplicable;

        bool ITechReportTemplatesRepositoryEntry.IsOperational => IsOperational;

        Guid ITechReportTemplatesRepositoryEntry.Key => Key;

        string ITechReportTemplatesRepositoryEntry.Name => Name;

        string ITechReportTemplatesRepositoryEntry.Standard => Standard;

        TechReportTemplatesRepositoryEntryDto ITechReportTemplatesRepositoryEntry.ToDto() => ToDto();
    }
}
