/*
 * Loads and saves a technology model as a zip archive made of one XML configuration entry and a
 * set of binary entries. Each binary entry holds one kind of model element as a count followed by
 * records with a fixed field order. Reading starts with config.xml, because the storage version
 * stored there is passed to every version-aware parser and decides which fields and entries the
 * later bytes contain. The static Read helpers consume a stream strictly in field order, so each
 * must match its Write counterpart byte for byte, or every following record is misread. Writing
 * stamps StorageVersions.Current and writes every version-gated field without checks.
 */
using Welletec.ComplexValues;
using Welletec.Extensions;
using Welletec.IO;
using Welletec.Vertical.Core.DataModels;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace Welletec.Vertical.Core.IO
{
    /// <summary>
    /// Works over a ZipArchive that the base class holds as Repository. Each public entry point
    /// first checks IsDisposed and throws ObjectDisposedException. The usual ZipArchive rules
    /// apply: GetEntry needs an archive opened for Read or Update, and CreateEntry needs Create or
    /// Update. One instance is therefore normally used for reading or for writing, not both.
    /// </summary>
    internal class ZipFileReaderWriter : DataReaderWriter<ZipArchive>
    {
        /// <summary>
        /// The archive is handed to the base unchanged; no entry is opened or checked until a read
        /// or write method runs.
        /// </summary>
        public ZipFileReaderWriter(ZipArchive repository) : base(repository)
        {
        }

        /// <summary>
        /// Builds the model one entry per collection and throws FormatException with an
        /// entry-specific resource message as soon as a required entry is absent. Entries
        /// introduced by later storage versions are required only once the archive's storage
        /// version reaches their threshold. customdata.bin and assembly.bin are optional at every
        /// version. The model is returned only after every required entry has parsed.
        /// </summary>
        public override TechModelDto ReadModel()
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            TechModelDto model = new TechModelDto();

            // ConfigurationData
            ZipArchiveEntry entry = Repository.GetEntry("config.xml");
            if (entry is null)
            {
                throw new FormatException(Resources.ConfigurationDataNotFound);
            }

            // ReadConfiguration returns the product version in Item1 and the integer storage
            // version in Item2. Item2 is then passed to every version-aware parser below to pick
            // which fields each binary record contains.
            Stream stream = entry.OpenBuffered();
            (TechVersionInfoDto, int) configuration = ReadConfiguration(stream);
            model.Version = configuration.Item1;
            // Each entry stream is closed before the next lookup, because the same stream variable
            // is reused for every entry in this method.
            stream.Close();

            // MarkersTypesData
            entry = Repository.GetEntry("markers.bin");
            if (entry is null)
            {
                throw new FormatException(Resources.MarkersDataNotFound);
            }

            stream = entry.OpenBuffered();
            // Marker type records have no version-dependent fields, so ReadMarkers is the one
            // collection parser here called without the storage version.
            model.Markers = ReadMarkers(stream);
            stream.Close();

            // AttributesTypesData
            entry = Repository.GetEntry("attributes.bin");
            if (entry is null)
            {
                throw new FormatException(Resources.AttributesDataNotFound);
            }

            stream = entry.OpenBuffered();
            model.Attributes = ReadAttributes(stream, configuration.Item2);
            stream.Close();

            // LinksTypesData
            entry = Repository.GetEntry("links.bin");
            if (entry is null)
            {
                throw new FormatException(Resources.LinksDataNotFound);
            }

            stream = entry.OpenBuffered();
            model.Links = ReadLinks(stream, configuration.Item2);
            stream.Close();

            // TypesData
            entry = Repository.GetEntry("types.bin");
            if (entry is null)
            {
                throw new FormatException(Resources.ClassesDataNotFound);
            }

            stream = entry.OpenBuffered();
            // Object type records are parsed inline rather than in a helper. Each field is read in
            // the order WriteModel writes it. A field that the archive's storage version lacks is
            // not read at all, and the DTO keeps its initial value for it.
            uint typesCount = stream.ReadUInt32();
            for (int i = 0; i < typesCount; ++i)
            {
                TechObjectTypeDto type = new TechObjectTypeDto();
                type.Id = stream.ReadInt32();
                // ExternalId exists only from StorageVersions.ExternalIds onward. For types, Alias
                // sits between DisplayName and Description, unlike attribute records where it
                // follows Description.
                if (configuration.Item2 >= StorageVersions.ExternalIds)
                {
                    type.ExternalId = stream.ReadInt32();
                }

                type.Name = stream.ReadString();
                type.DisplayName = stream.ReadString();
                if (configuration.Item2 >= StorageVersions.Aliases)
                {
                    type.Alias = stream.ReadString();
                }

                type.Description = stream.ReadString();
                type.BaseId = stream.ReadInt32();
                type.KeyAttributeName = stream.ReadString();
                // Each flag is one byte, and any nonzero value reads as true, so a stored 2 counts
                // the same as 1.
                type.IsSystem = (stream.ReadByte() != 0);
                type.IsAbstract = (stream.ReadByte() != 0);
                type.IsDocument = (stream.ReadByte() != 0);
                type.Binding = new TechObjectTypeBindingDto();
                // Before PolinomBinding the binding was a single byte placed ahead of the
                // versioned flag: zero maps to None, anything else to ConceptGroup. For newer
                // archives this Binding object is replaced after the attribute list.
                if (configuration.Item2 < StorageVersions.PolinomBinding)
                {
                    // TypeBinding
                    type.Binding.Type = (stream.ReadByte() == 0) ? TechObjectTypeBindingType.None : TechObjectTypeBindingType.ConceptGroup;
                }

                // The versioned flag is read only from IsTypeVersionedMarker onward; older
                // archives leave IsVersioned at its initial value.
                if (configuration.Item2 >= StorageVersions.IsTypeVersionedMarker)
                {
                    type.IsVersioned = (stream.ReadByte() != 0);
                }

                // ObjectTypeAttributes
                int attributesCount = stream.ReadInt32();
                // The type's attributes must be filled before the decoration groups are read,
                // because ReadDecoratorGroupAttributesTypesIds uses their attribute type ids to
                // classify old-style group items.
                for (int j = 0; j < attributesCount; ++j)
                {
                    type.Attributes.Add(ReadObjectTypeAttribute(stream, configuration.Item2));
                }

                // Newer archives store the binding after the attributes: two int enum values, then
                // a counted list of group and concept string pairs.
                if (configuration.Item2 >= StorageVersions.PolinomBinding)
                {
                    type.Binding = new TechObjectTypeBindingDto();
                    type.Binding.Type = (TechObjectTypeBindingType)stream.ReadInt32();
                    type.Binding.AssociationType = (TechObjectTypeBindingAssociationType)stream.ReadInt32();
                    int rulesCount = stream.ReadInt32();
                    type.Binding.Rules = new List<TechObjectTypeBindingRuleDto>();
                    for (int i2 = 0; i2 < rulesCount; ++i2)
                    {
                        // Group and concept are read into locals first, so the stream order of the
                        // pair (group, then concept) is fixed independently of how the rule object
                        // is initialized.
                        string group = stream.ReadString();
                        string concept = stream.ReadString();
                        type.Binding.Rules.Add(new TechObjectTypeBindingRuleDto() { Group = group, Сoncept = concept });
                    }
                }
                else
                {
                    // TypeBindingConceptsGroups
                    int groupsCount = stream.ReadInt32();
                    // Older archives keep a counted list of concept group names at this point. The
                    // names are read only to move the stream forward and are not stored on the
                    // type.
                    for (int k = 0; k < groupsCount; ++k)
                    {
                        _ = stream.ReadString();
                    }
                }

                // Type markers use the shared marker layout: an int count, then per marker a type
                // id and a length-prefixed tagged value.
                type.Markers = ReadMarkersValues(stream);

                // Декоратор
                int dataLength = stream.ReadInt32();
                // A zero icon length means no icon; Decoration.Icon is left as initialized and no
                // bytes are consumed.
                if (dataLength != 0)
                {
                    // Иконка
                    type.Decoration.Icon = stream.ReadBytes(dataLength);
                }

                // Цвет шрифта
                type.Decoration.Foreground = stream.ReadString();
                // Жирный шрифт
                type.Decoration.IsBold = (stream.ReadByte() != 0);
                // Курсив
                type.Decoration.IsItalic = (stream.ReadByte() != 0);

                // Each attribute group is a name followed by a counted item list. The object
                // initializer evaluates Name before Items, and that order is the on-disk order.
                int groupsAttrsCount = stream.ReadInt32();
                for (int k = 0; k < groupsAttrsCount; ++k)
                {
                    type.Decoration.AttributesGroups.Add(new TechObjectTypeAttributesGroupDto()
                    {
                        Name = stream.ReadString(),
                        Items = ReadDecoratorGroupAttributesTypesIds(stream, type.Attributes, configuration.Item2)
                    });
                }

                // The four variant-technology flags are single bytes in a fixed order: prototype
                // create, then variant create, change and change-source.
                type.VariativeTechnologyOptions.Prototype.CanCreate = (stream.ReadByte() != 0);
                type.VariativeTechnologyOptions.Variant.CanCreate = (stream.ReadByte() != 0);
                type.VariativeTechnologyOptions.Variant.CanChange = (stream.ReadByte() != 0);
                type.VariativeTechnologyOptions.Variant.CanChangeSource = (stream.ReadByte() != 0);
                // Script function
                type.ToStringFunction = ReadScriptFunction(stream);
                // The to-string and verify functions are always present as full script records,
                // even when empty. A counted list of further script functions follows them.
                type.VerifyFunction = ReadScriptFunction(stream);
                // Script functions
                int funcsCount = stream.ReadInt32();
                for (int k = 0; k < funcsCount; ++k)
                {
                    type.Functions.Add(ReadScriptFunction(stream));
                }

                model.Types.Add(type);
            }
            // The types stream is closed only after the last type record, since all types share
            // one entry.
            stream.Close();

            // TypesLinksData
            entry = Repository.GetEntry("typeslinks.bin");
            if (entry is null)
            {
                throw new FormatException(Resources.TypesLinksDataNotFound);
            }

            stream = entry.OpenBuffered();
            // Type-to-type link records depend on the storage version for several flags and for
            // markers; ReadTypesLinks applies those gates.
            model.TypesLinks = ReadTypesLinks(stream, configuration.Item2);
            stream.Close();

            // StatesTypesData
            entry = Repository.GetEntry("states.bin");
            if (entry is null)
            {
                throw new FormatException(Resources.StatesTypesDataNotFound);
            }

            stream = entry.OpenBuffered();
            // State records carry ExternalId and Alias only from their respective storage
            // versions, as types do.
            model.States = ReadStatesTypes(stream, configuration.Item2);
            stream.Close();

            // ObjectsTypesStatesData
            entry = Repository.GetEntry("typesStates.bin");
            if (entry is null)
            {
                throw new FormatException(Resources.StatesTypesDataNotFound);
            }

            stream = entry.OpenBuffered();
            // Per-type state records include role permissions, whose layout changed at RolesGuid,
            // so the storage version is passed in.
            model.TypesStates = ReadTypesStatesTypes(stream, configuration.Item2);
            stream.Close();

            // FiltersData
            entry = Repository.GetEntry("filters.bin");
            if (entry is null)
            {
                throw new FormatException(Resources.FiltersDataNotFound);
            }

            stream = entry.OpenBuffered();
            // Filter records have no version-dependent fields.
            model.Filters = ReadFilters(stream);
            stream.Close();

            // ConstantsData
            if (configuration.Item2 >= StorageVersions.Constants)
            {
                // Constants, numerators and global functions are expected only when the storage
                // version reaches the matching threshold. Below it these entries are not looked
                // up, and the model keeps its initial collections for them.
                entry = Repository.GetEntry("constants.bin");
                if (entry is null)
                {
                    throw new FormatException(Resources.ConstantsDataNotFound);
                }

                stream = entry.OpenBuffered();
                model.Constants = ReadConstants(stream);
                stream.Close();
            }

            // Нумераторы
            if (configuration.Item2 >= StorageVersions.Numerators)
            {
                entry = Repository.GetEntry("numerators.bin");
                if (entry is null)
                {
                    throw new FormatException(Resources.NumeratorsDataNotFound);
                }

                stream = entry.OpenBuffered();
                // The numerator parser needs the storage version only to decide whether a
                // description field is present.
                model.Numerators = ReadNumerators(stream, configuration.Item2);
                stream.Close();
            }

            // Глобальные функции
            if (configuration.Item2 >= StorageVersions.GlobalFunctions)
            {
                entry = Repository.GetEntry("functions.bin");
                if (entry is null)
                {
                    throw new FormatException(Resources.GlobalFunctionsDataNotFound);
                }

                stream = entry.OpenBuffered();
                model.Functions = ReadGlobalFunctions(stream);
                stream.Close();
            }

            // Пользовательские данные
            entry = Repository.GetEntry("customdata.bin");
            // customdata.bin is optional at every storage version. When it is absent, CustomData
            // keeps its initial value and no error is raised.
            if (entry is not null)
            {
                stream = entry.OpenBuffered();
                model.CustomData = ReadCustomData(stream);
                stream.Close();
            }

            // Сборка
            entry = Repository.GetEntry("assembly.bin");
            // assembly.bin is likewise optional; when it is absent, Assembly stays as initialized.
            if (entry is not null)
            {
                stream = entry.OpenBuffered();
                model.Assembly = ReadAssembly(stream);
                stream.Close();
            }

            return model;
        }

        /// <summary>
        /// Returns only the product version from config.xml, applying the same four attribute
        /// checks as ReadConfiguration. It never reads the storage element, so it also reports the
        /// version of an archive whose storage version is above StorageVersions.Current, which
        /// ReadModel rejects.
        /// </summary>
        public override TechVersionInfo ReadModelVersion()
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            ZipArchiveEntry? entry = Repository.GetEntry("config.xml");
            if (entry is null)
            {
                throw new FormatException(Resources.ConfigurationDataNotFound);
            }

            // The whole configuration XML is loaded; a document without a root element is treated
            // as corrupted.
            XDocument document = XDocument.Load(entry.OpenBuffered());
            if (document.Root is null)
            {
                throw new FormatException(Resources.RecorWithConfigurationIsCorrupted);
            }

            XElement? version = document.Root.Element("version");
            if (version is null)
            {
                throw new FormatException(Resources.RecorWithConfigurationIsCorrupted);
            }

            XAttribute? attrValue = version.Attribute("major");
            // Each of major, minor, patch and build must be present and parse as an unsigned
            // integer with the invariant culture. A missing attribute or a value such as "-1" or
            // "1.5" raises FormatException; "+3" is accepted as 3.
            if (attrValue is null || !uint.TryParse(attrValue.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out uint major))
            {
                throw new FormatException(Resources.RecorWithConfigurationIsCorrupted);
            }

            attrValue = version.Attribute("minor");
            if (attrValue is null || !uint.TryParse(attrValue.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out uint minor))
            {
                throw new FormatException(Resources.RecorWithConfigurationIsCorrupted);
            }

            attrValue = version.Attribute("patch");
            if (attrValue is null || !uint.TryParse(attrValue.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out uint patch))
            {
                throw new FormatException(Resources.RecorWithConfigurationIsCorrupted);
            }

            attrValue = version.Attribute("build");
            if (attrValue is null || !uint.TryParse(attrValue.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out uint build))
            {
                throw new FormatException(Resources.RecorWithConfigurationIsCorrupted);
            }

            // All four parts have been validated at this point, so the version is built directly
            // from them.
            return new TechVersionInfo(major, minor, patch, build);
        }

        /// <summary>
        /// Marker type layout: an unsigned count, then per marker its id, name, display name,
        /// description, a system flag byte and the value type stored as an int.
        /// </summary>
        private static List<TechMarkerTypeDto> ReadMarkers(Stream stream)
        {
            List<TechMarkerTypeDto> items = new List<TechMarkerTypeDto>();
            uint count = stream.ReadUInt32();
            for (int i = 0; i < count; ++i)
            {
                TechMarkerTypeDto item = new TechMarkerTypeDto();
                item.Id = stream.ReadInt32();
                item.Name = stream.ReadString();
                item.DisplayName = stream.ReadString();
                item.Description = stream.ReadString();
                item.IsSystem = (stream.ReadByte() != 0);
                item.ValueType = (TechMarkerValueType)stream.ReadInt32();
                items.Add(item);
            }

            return items;
        }

        /// <summary>
        /// The marker count is read as a signed int, so a zero or negative count yields an empty
        /// list because the loop body never runs.
        /// </summary>
        private static List<TechMarkerDto> ReadMarkersValues(Stream stream)
        {
            List<TechMarkerDto> items = new List<TechMarkerDto>();
            int count = stream.ReadInt32();
            for (int i = 0; i < count; ++i)
            {
                int markerTypeId = stream.ReadInt32();
                object? value = ReadMarkerValue(stream);
                items.Add(new TechMarkerDto()
                {
                    MarkerTypeId = markerTypeId,
                    Value = value
                });
            }

            return items;
        }

        /// <summary>
        /// Reads a length-prefixed blob. A zero length returns null, which is how WriteMarkerValue
        /// stores null and values of unsupported types. The blob is parsed from its own
        /// MemoryStream, so the outer stream always advances by exactly the stored length, even
        /// when the tag is unknown or the payload uses fewer bytes.
        /// </summary>
        private static object? ReadMarkerValue(Stream stream)
        {
            int length = stream.ReadInt32();
            if (length == 0)
            {
                return null;
            }

            byte[] buffer = stream.ReadBytes(length);
            using (MemoryStream memoryStream = new MemoryStream(buffer))
            {
                // The first blob byte is a type tag: 1 bool, 2 int, 3 double, 4 string, 5 byte
                // array with its own int length. Any other tag yields null rather than an error,
                // and the remaining blob bytes are ignored.
                int typeMarker = memoryStream.ReadByte();
                switch (typeMarker)
                {
                    case 1:
                        return (memoryStream.ReadByte() != 0);
                    case 2:
                        return memoryStream.ReadInt32();
                    case 3:
                        return memoryStream.ReadDouble();
                    case 4:
                        return memoryStream.ReadString();
                    case 5:
                        int dataLength = memoryStream.ReadInt32();
                        return memoryStream.ReadBytes(dataLength);
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// Attribute type layout: id, ExternalId from ExternalIds onward, name, display name,
        /// description, Alias from Aliases onward, system flag, value type as int, then the
        /// restriction fields.
        /// </summary>
        private static List<TechAttributeTypeDto> ReadAttributes(Stream stream, int storageVersion)
        {
            List<TechAttributeTypeDto> attributes = new List<TechAttributeTypeDto>();
            uint attributesCount = stream.ReadUInt32();
            for (int i = 0; i < attributesCount; ++i)
            {
                TechAttributeTypeDto attribute = new TechAttributeTypeDto();
                attribute.Id = stream.ReadInt32();
                if (storageVersion >= StorageVersions.ExternalIds)
                {
                    attribute.ExternalId = stream.ReadInt32();
                }

                attribute.Name = stream.ReadString();
                attribute.DisplayName = stream.ReadString();
                attribute.Description = stream.ReadString();
                if (storageVersion >= StorageVersions.Aliases)
                {
                    attribute.Alias = stream.ReadString();
                }

                attribute.IsSystem = (stream.ReadByte() != 0);
                attribute.ValueType = (ComplexValueType)stream.ReadInt32();
                // Default and allowable values are kept as raw strings; nothing here checks them
                // against ValueType.
                attribute.Restrictions.DefaultValue = stream.ReadString();
                attribute.Restrictions.AllowableValues = stream.ReadString();
                attribute.Restrictions.IsStrong = (stream.ReadByte() != 0);
                // For global attribute types the unit list is read at every storage version,
                // whereas per-type and per-link attribute settings carry units only from
                // BaseUnits.
                attribute.Restrictions.MeasurementUnits = ReadAttrMeasurementsUnits(stream);
                attributes.Add(attribute);
            }

            return attributes;
        }

        /// <summary>
        /// An int count followed by that many strings, mirroring WriteAttributeMeasurementsUnits; a
        /// count of zero or less yields an empty list.
        /// </summary>
        private static List<string> ReadAttrMeasurementsUnits(Stream stream)
        {
            List<string> items = new List<string>();
            int count = stream.ReadInt32();
            for (int i = 0; i < count; ++i)
            {
                items.Add(stream.ReadString());
            }

            return items;
        }

        /// <summary>
        /// Link type layout: id, optional ExternalId, name, reverse name, optional Alias,
        /// orientation as one byte cast to the enum, then an icon length and its bytes.
        /// </summary>
        private static List<TechLinkTypeDto> ReadLinks(Stream stream, int storageVersion)
        {
            List<TechLinkTypeDto> links = new List<TechLinkTypeDto>();
            uint linksCount = stream.ReadUInt32();
            for (int i = 0; i < linksCount; ++i)
            {
                TechLinkTypeDto link = new TechLinkTypeDto();
                link.Id = stream.ReadInt32();
                if (storageVersion >= StorageVersions.ExternalIds)
                {
                    link.ExternalId = stream.ReadInt32();
                }

                link.Name = stream.ReadString();
                link.ReverseName = stream.ReadString();
                if (storageVersion >= StorageVersions.Aliases)
                {
                    link.Alias = stream.ReadString();
                }

                link.Orientation = (TechLinkOrientation)stream.ReadByte();
                int iconLength = stream.ReadInt32();
                // With a zero icon length no bytes follow, and Icon stays as initialized.
                if (iconLength != 0)
                {
                    link.Icon = stream.ReadBytes(iconLength);
                }

                links.Add(link);
            }

            return links;
        }

        /// <summary>
        /// Reads one attribute's settings inside an object type record. The layout matches
        /// ReadObjectsTypesLinkAttribute except that here the permissions block is present at every
        /// storage version.
        /// </summary>
        private static TechObjectTypeAttributeDto ReadObjectTypeAttribute(Stream stream, int storageVersion)
        {
            TechObjectTypeAttributeDto attribute = new TechObjectTypeAttributeDto();
            attribute.AttributeTypeId = stream.ReadInt32();
            attribute.IsValueRequired = (stream.ReadByte() != 0);
            attribute.IsSystem = (stream.ReadByte() != 0);
            attribute.Restrictions.DefaultValue = stream.ReadString();
            attribute.Restrictions.AllowableValues = stream.ReadString();
            attribute.Restrictions.IsStrong = (stream.ReadByte() != 0);
            // Measurement units are stored only from BaseUnits onward; for older archives
            // MeasurementUnits keeps its initial value.
            if (storageVersion >= StorageVersions.BaseUnits)
            {
                attribute.Restrictions.MeasurementUnits = attribute.Restrictions.MeasurementUnits = ReadAttrMeasurementsUnits(stream);
            }

            attribute.Binding = new TechObjectTypeAttributeBindingDto();
            // From PolinomBinding the binding is one int enum value. Older archives store a
            // counted list of strings here, which is skipped and leaves Binding.Type at its
            // default.
            if (storageVersion >= StorageVersions.PolinomBinding)
            {
                attribute.Binding.Type = (TechAttributeTypeBindingType)stream.ReadInt32();
            }
            else
            {
                int attributeCount = stream.ReadInt32();
                for (int i = 0; i < attributeCount; ++i)
                {
                    _ = stream.ReadString();
                }
            }

            // The marker list and the variant change flag always follow the binding, in this
            // order.
            attribute.Markers = ReadMarkersValues(stream);

            attribute.VariativeTechnologyOptions.Variant.CanChange = (stream.ReadByte() != 0);

            // The permission count is always read. Before RolesGuid each entry is two ints that
            // are read and dropped, so Permissions stays empty. From RolesGuid each entry is a
            // string key followed by an int cast to uint.
            int permissionsCount = stream.ReadInt32();
            for (int i = 0; i < permissionsCount; ++i)
            {
                if (storageVersion < StorageVersions.RolesGuid)
                {
                    _ = stream.ReadInt32();
                    _ = stream.ReadInt32();
                    continue;
                }

                attribute.Permissions.Add(stream.ReadString(), (uint)stream.ReadInt32());
            }

            return attribute;
        }

        /// <summary>
        /// Builds the set of the type's own attribute type ids once, then brings every group item
        /// into the "prefix:id" form through CalculateAttributeSourceTypePair. Before GroupItems
        /// the items were bare ints, formatted here as decimal text; from GroupItems they are
        /// strings that may already carry a prefix.
        /// </summary>
        private static List<string> ReadDecoratorGroupAttributesTypesIds(Stream stream, List<TechObjectTypeAttributeDto> attributes, int storageVersion)
        {
            HashSet<int> typeAttributesIds = attributes.Select(item => item.AttributeTypeId).ToHashSet();
            int attributesCount = stream.ReadInt32();
            List<string> items = new List<string>();
            for (int i = 0; i < attributesCount; ++i)
            {
                string data;
                if (storageVersion >= StorageVersions.GroupItems)
                {
                    data = stream.ReadString();
                }
                else
                {
                    data = $"{stream.ReadInt32()}";
                }

                items.Add(CalculateAttributeSourceTypePair(data, typeAttributesIds));
            }

            return items;
        }

        /// <summary>
        /// Worked cases: "2:15" has two parts and is returned unchanged without validation. "15"
        /// becomes "0:15" when 15 is one of the type's own attribute type ids, and "1:15"
        /// otherwise. "a:b:c" has three parts and raises FormatException. Only the one-part form is
        /// parsed, so "abc" or an empty string makes int.Parse throw.
        /// </summary>
        private static string CalculateAttributeSourceTypePair(string data, HashSet<int> typeAttributesIds)
        {
            string[] pair = data.Split(':');
            if (pair.Length == 2) // SourcePath+":"+Id
            {
                return data;
            }

            if (pair.Length == 1) // Id
            {
                // Проверяем, находится ли атрибут в атрибутах типа
                if (typeAttributesIds.Contains(int.Parse(pair[0])))
                {
                    return "0:" + pair[0];
                }

                return "1:" + pair[0];
            }
            
            throw new FormatException(Resources.RecorWithGroupAttributesIdsIsCorrupted);
        }

        /// <summary>
        /// Type-to-type link layout: two object type ids, link type id and direction as a short.
        /// IsQuantity and IsStructural follow from IsStructuralObjectsTypesLink, IsOrdered from
        /// IsOrderedTypesLink, then the attribute list, an optional decoration, and markers from
        /// ObjectsTypesLinkMarkers.
        /// </summary>
        private static List<TechObjectsTypesLinkDto> ReadTypesLinks(Stream stream, int storageVersion)
        {
            List<TechObjectsTypesLinkDto> links = new List<TechObjectsTypesLinkDto>();
            uint linksCount = stream.ReadUInt32();
            for (int i = 0; i < linksCount; ++i)
            {
                TechObjectsTypesLinkDto link = new TechObjectsTypesLinkDto();
                link.ObjectTypeId1 = stream.ReadInt32();
                link.ObjectTypeId2 = stream.ReadInt32();
                link.LinkTypeId = stream.ReadInt32();
                link.Direction = (TechObjectsTypesLinkDirection)stream.ReadInt16();
                if (storageVersion >= StorageVersions.IsStructuralObjectsTypesLink)
                {
                    link.IsQuantity = (stream.ReadByte() != 0);
                    link.IsStructural = (stream.ReadByte() != 0);
                }

                if (storageVersion >= StorageVersions.IsOrderedTypesLink)
                {
                    link.IsOrdered = (stream.ReadByte() != 0);
                }

                int attrCount = stream.ReadInt32();
                for (int ii = 0; ii < attrCount; ++ii)
                {
                    link.Attributes.Add(ReadObjectsTypesLinkAttribute(stream, storageVersion));
                }

                // Decoration is optional and announced by a flag byte. Zero leaves link.Decoration
                // unset. Nonzero is followed by the same icon, foreground, bold and italic block
                // that types use, but without attribute groups.
                byte isDecorated = (byte)stream.ReadByte();
                if (isDecorated != 0)
                {
                    TechModelElementDecorationDto decor = new TechModelElementDecorationDto();
                    int dataLength = stream.ReadInt32();
                    if (dataLength != 0)
                    {
                        decor.Icon = stream.ReadBytes(dataLength);
                    }

                    decor.Foreground = stream.ReadString();
                    decor.IsBold = (stream.ReadByte() != 0);
                    decor.IsItalic = (stream.ReadByte() != 0);
                    link.Decoration = decor;
                }

                if (storageVersion >= StorageVersions.ObjectsTypesLinkMarkers)
                {
                    link.Markers = ReadMarkersValues(stream);
                }

                links.Add(link);
            }

            return links;
        }

        /// <summary>
        /// Same record as ReadObjectTypeAttribute, except that the whole permissions block exists
        /// only from PolinomBinding. Within it, entries written before RolesGuid are int pairs that
        /// are read and dropped.
        /// </summary>
        private static TechObjectsTypesLinkAttributeDto ReadObjectsTypesLinkAttribute(Stream stream, int storageVersion)
        {
            TechObjectsTypesLinkAttributeDto prop = new TechObjectsTypesLinkAttributeDto();
            prop.AttributeTypeId = stream.ReadInt32();
            prop.IsValueRequired = (stream.ReadByte() != 0);
            prop.IsSystem = (stream.ReadByte() != 0);
            prop.Restrictions.DefaultValue = stream.ReadString();
            prop.Restrictions.AllowableValues = stream.ReadString();
            prop.Restrictions.IsStrong = (stream.ReadByte() != 0);
            if (storageVersion >= StorageVersions.BaseUnits)
            {
                prop.Restrictions.MeasurementUnits = prop.Restrictions.MeasurementUnits = ReadAttrMeasurementsUnits(stream);
            }

            prop.Binding = new TechObjectsTypesLinkAttributeBindingDto();
            if (storageVersion >= StorageVersions.PolinomBinding)
            {
                prop.Binding.Type = (TechAttributeTypeBindingType)stream.ReadInt32();
            }
            else
            {
                int attributeCount = stream.ReadInt32();
                for (int j = 0; j < attributeCount; ++j)
                {
                    _ = stream.ReadString();
                }
            }

            prop.Markers = ReadMarkersValues(stream);

            // VariativeTechnologyOptions
            prop.VariativeTechnologyOptions.Variant.CanChange = (stream.ReadByte() != 0);

            // Permissions
            if (storageVersion >= StorageVersions.PolinomBinding)
            {
                int permissionsCount = stream.ReadInt32();
                for (int j = 0; j < permissionsCount; ++j)
                {
                    if (storageVersion < StorageVersions.RolesGuid)
                    {
                        _ = stream.ReadInt32();
                        _ = stream.ReadInt32();
                        continue;
                    }

                    prop.Permissions.Add(stream.ReadString(), (uint)stream.ReadInt32());
                }
            }

            return prop;
        }

        /// <summary>
        /// State type layout: id, ExternalId from ExternalIds, name, Alias from Aliases, then an
        /// icon length and bytes. A zero length leaves Icon as initialized.
        /// </summary>
        private static List<TechStateTypeDto> ReadStatesTypes(Stream stream, int storageVersion)
        {
            List<TechStateTypeDto> states = new List<TechStateTypeDto>();
            uint statesCount = stream.ReadUInt32();
            for (int i = 0; i < statesCount; ++i)
            {
                TechStateTypeDto state = new TechStateTypeDto();
                state.Id = stream.ReadInt32();
                if (storageVersion >= StorageVersions.ExternalIds)
                {
                    state.ExternalId = stream.ReadInt32();
                }

                state.Name = stream.ReadString();
                if (storageVersion >= StorageVersions.Aliases)
                {
                    state.Alias = stream.ReadString();
                }

                int iconLength = stream.ReadInt32();
                if (iconLength != 0)
                {
                    state.Icon = stream.ReadBytes(iconLength);
                }

                states.Add(state);
            }

            return states;
        }

        /// <summary>
        /// Per-type state layout: record id, object type id, state type id, then a counted
        /// permission list. That list is dropped before RolesGuid and read as string key plus int
        /// cast to uint from RolesGuid.
        /// </summary>
        private static List<TechObjectTypeStateDto> ReadTypesStatesTypes(Stream stream, int storageVersion)
        {
            List<TechObjectTypeStateDto> typesStates = new List<TechObjectTypeStateDto>();
            uint typesStatesCount = stream.ReadUInt32();
            for (int i = 0; i < typesStatesCount; ++i)
            {
                TechObjectTypeStateDto typeState = new TechObjectTypeStateDto();
                typeState.Id = stream.ReadInt32();
                typeState.ObjectTypeId = stream.ReadInt32();
                typeState.StateTypeId = stream.ReadInt32();

                int permissionsCount = stream.ReadInt32();
                for (int j = 0; j < permissionsCount; ++j)
                {
                    if (storageVersion < StorageVersions.RolesGuid)
                    {
                        _ = stream.ReadInt32();
                        _ = stream.ReadInt32();
                        continue;
                    }

                    typeState.Permissions.Add(stream.ReadString(), (uint)stream.ReadInt32());
                }

                typesStates.Add(typeState);
            }

            return typesStates;
        }

        /// <summary>
        /// Filter layout: id, name, display name, description, system flag, then a counted list of
        /// object type ids.
        /// </summary>
        private static List<TechFilterDto> ReadFilters(Stream stream)
        {
            List<TechFilterDto> filters = new List<TechFilterDto>();
            uint filtersCount = stream.ReadUInt32();
            for (int i = 0; i < filtersCount; ++i)
            {
                TechFilterDto filter = new TechFilterDto();
                filter.Id = stream.ReadInt32();
                filter.Name = stream.ReadString();
                filter.DisplayName = stream.ReadString();
                filter.Description = stream.ReadString();
                filter.IsSystem = (stream.ReadByte() != 0);
                int typesCount = stream.ReadInt32();
                for (int j = 0; j < typesCount; ++j)
                {
                    filter.TypesIds.Add(stream.ReadInt32());
                }

                filters.Add(filter);
            }

            return filters;
        }

        /// <summary>
        /// Each constant is five strings in a fixed order; Value stays text and is not converted to
        /// any type.
        /// </summary>
        private static List<TechConstantDto> ReadConstants(Stream stream)
        {
            List<TechConstantDto> constants = new List<TechConstantDto>();
            uint constantsCount = stream.ReadUInt32();
            for (int i = 0; i < constantsCount; ++i)
            {
                TechConstantDto constant = new TechConstantDto();
                constant.GroupName = stream.ReadString();
                constant.Name = stream.ReadString();
                constant.DisplayName = stream.ReadString();
                constant.Description = stream.ReadString();
                constant.Value = stream.ReadString();
                constants.Add(constant);
            }

            return constants;
        }

        /// <summary>
        /// Each entry is a 16-byte Guid, as Guid.ToByteArray produces in WriteCustomData, then an
        /// int length and that many bytes. Indexer assignment means a repeated id keeps the last
        /// blob instead of throwing.
        /// </summary>
        private static Dictionary<Guid, byte[]> ReadCustomData(Stream stream)
        {
            // Кол-во
            Dictionary<Guid, byte[]> data = new Dictionary<Guid, byte[]>();
            int customDataCount = stream.ReadInt32();
            for (int i = 0; i < customDataCount; ++i)
            {
                // Id
                Guid id = new Guid(stream.ReadBytes(16));
                // Размер
                int customDataLength = stream.ReadInt32();
                // Данные
                var customData = stream.ReadBytes(customDataLength);
                data[id] = customData;
            }

            return data;
        }


        /// <summary>
        /// A zero length returns null. WriteAssembly writes 0 for both null and an empty array, so
        /// an empty array written out reads back as null.
        /// </summary>
        private static byte[]? ReadAssembly(Stream stream)
        {
            int assemblyLength = stream.ReadInt32();
            if (assemblyLength == 0)
            {
                return null;
            }

            return stream.ReadBytes(assemblyLength);
        }

        /// <summary>
        /// Parses config.xml into the product version and the storage version. The four version
        /// attributes and the storage element are all required, and the storage value must be an
        /// invariant-culture integer. A value above StorageVersions.Current raises
        /// DataStorageVersionGreaterThanCurrentVersion. Lower values are accepted and returned, so
        /// each parser then follows the older layout gate by gate.
        /// </summary>
        private (TechVersionInfoDto, int) ReadConfiguration(Stream stream)
        {
            XDocument document = XDocument.Load(stream);
            if (document.Root is null)
            {
                throw new FormatException(Resources.RecorWithConfigurationIsCorrupted);
            }

            XElement? version = document.Root.Element("version");
            if (version is null)
            {
                throw new FormatException(Resources.RecorWithConfigurationIsCorrupted);
            }

            XAttribute? attrValue = version.Attribute("major");
            if (attrValue is null || !uint.TryParse(attrValue.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out uint major))
            {
                throw new FormatException(Resources.RecorWithConfigurationIsCorrupted);
            }

            attrValue = version.Attribute("minor");
            if (attrValue is null || !uint.TryParse(attrValue.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out uint minor))
            {
                throw new FormatException(Resources.RecorWithConfigurationIsCorrupted);
            }

            attrValue = version.Attribute("patch");
            if (attrValue is null || !uint.TryParse(attrValue.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out uint patch))
            {
                throw new FormatException(Resources.RecorWithConfigurationIsCorrupted);
            }

            attrValue = version.Attribute("build");
            if (attrValue is null || !uint.TryParse(attrValue.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out uint build))
            {
                throw new FormatException(Resources.RecorWithConfigurationIsCorrupted);
            }

            TechVersionInfoDto versionInfo = new TechVersionInfoDto()
            {
                Major = major,
                Minor = minor,
                Patch = patch,
                Build = build
            };

            // The storage version is the only value in config.xml that controls the binary layout;
            // the product version is only copied into the model.
            int storage;
            XElement? storageElement = document.Root.Element("storage");
            if (storageElement != null)
            {
                if (!int.TryParse(storageElement.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out storage))
                {
                    throw new FormatException(Resources.RecorWithConfigurationIsCorrupted);
                }

                if (storage > StorageVersions.Current)
                {
                    throw new FormatException(Resources.DataStorageVersionGreaterThanCurrentVersion);
                }
            }
            else
            {
                throw new FormatException(Resources.RecorWithConfigurationIsCorrupted);
            }

            return (versionInfo, storage);
        }

        /// <summary>
        /// Numerator layout: id, name, display name, Description from NumeratorDescription onward,
        /// parent id, start, length, step, a full script function record, then a counted parameter
        /// list. Each parameter holds an attribute id and two counted int lists: link type ids,
        /// then child ids.
        /// </summary>
        private List<TechNumeratorDto> ReadNumerators(Stream stream, int storageVersion)
        {
            List<TechNumeratorDto> items = new List<TechNumeratorDto>();
            uint count = stream.ReadUInt32();
            for (int i = 0; i < count; ++i)
            {
                TechNumeratorDto item = new TechNumeratorDto();
                item.Id = stream.ReadInt32();
                item.Name = stream.ReadString();
                item.DisplayName = stream.ReadString();
                if (storageVersion >= StorageVersions.NumeratorDescription)
                {
                    item.Description = stream.ReadString();
                }

                item.ParentId = stream.ReadInt32();
                item.Start = stream.ReadInt32();
                item.Length = stream.ReadInt32();
                item.Step = stream.ReadInt32();
                item.Function = ReadScriptFunction(stream);

                int parametersCount = stream.ReadInt32();
                for (int ii = 0; ii < parametersCount; ++ii)
                {
                    TechNumeratorParametersDto param = new TechNumeratorParametersDto();
                    param.AttributeId = stream.ReadInt32();

                    int linkCount = stream.ReadInt32();
                    for (int j = 0; j < linkCount; ++j)
                    {
                        param.LinkTypesIds.Add(stream.ReadInt32());
                    }

                    int childrenCount = stream.ReadInt32();
                    for (int j = 0; j < childrenCount; ++j)
                    {
                        param.ChildrenIds.Add(stream.ReadInt32());
                    }

                    item.Parameters.Add(param);
                }

                items.Add(item);
            }

            return items;
        }

        /// <summary>
        /// Script function layout: id, name, display name, description, return type, a counted list
        /// of argument name and type name pairs, then the body. Type functions, numerator functions
        /// and global functions all share it.
        /// </summary>
        private TechScriptFunctionDto ReadScriptFunction(Stream stream)
        {
            TechScriptFunctionDto func = new TechScriptFunctionDto();
            func.Id = stream.ReadInt32();
            func.Name = stream.ReadString();
            func.DisplayName = stream.ReadString();
            func.Description = stream.ReadString();
            func.ReturnType = stream.ReadString();
            int argumentsCount = stream.ReadInt32();
            for (int i = 0; i < argumentsCount; ++i)
            {
                // The initializer reads Name before TypeName, which matches the order
                // WriteScriptFunction writes them.
                func.Arguments.Add(new TechScriptFunctionArgumentDto() { Name = stream.ReadString(), TypeName = stream.ReadString() });
            }

            func.Body = stream.ReadString();
            return func;
        }

        /// <summary>
        /// An unsigned count followed by that many script function records in the shared layout.
        /// </summary>
        private List<TechScriptFunctionDto> ReadGlobalFunctions(Stream stream)
        {
            List<TechScriptFunctionDto> items = new List<TechScriptFunctionDto>();
            uint count = stream.ReadUInt32();
            for (int i = 0; i < count; ++i)
            {
                TechScriptFunctionDto item = ReadScriptFunction(stream);
                items.Add(item);
            }

            return items;
        }

        /// <summary>
        /// Creates every entry and stamps config.xml with StorageVersions.Current. It writes
        /// ExternalId, Alias, units, permissions and the other gated fields without checks, and
        /// creates constants, numerators, functions, customdata and assembly entries even when they
        /// are empty. The entry order differs from ReadModel's, which has no effect because the
        /// reader looks entries up by name.
        /// </summary>
        public override void WriteModel(TechModelDto model)
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            // ConfigurationData
            ZipArchiveEntry entry = Repository.CreateEntry("config.xml");
            // The configuration is a config root with a version element carrying four attributes
            // and a storage element holding the current storage version. It is written as UTF-16,
            // and disposing the XmlTextWriter also closes the entry stream.
            XDocument document = new XDocument(new XElement("config"));
            document.Root!.Add(new XElement("version",
                new XAttribute("major", model.Version.Major),
                new XAttribute("minor", model.Version.Minor),
                new XAttribute("patch", model.Version.Patch),
                new XAttribute("build", model.Version.Build)));
            document.Root.Add(new XElement("storage", StorageVersions.Current));
            using (XmlTextWriter xmlWriter = new XmlTextWriter(entry.Open(), Encoding.Unicode))
            {
                document.WriteTo(xmlWriter);
            }

            // LinksTypesData
            entry = Repository.CreateEntry("links.bin");
            Stream stream = entry.Open();
            // Counts are written from int values, and the reader reads them back as unsigned
            // 32-bit values.
            stream.Write(model.Links.Count); // Количество
            foreach (TechLinkTypeDto link in model.Links)
            {
                stream.Write(link.Id);
                stream.Write(link.ExternalId);
                stream.Write(link.Name);
                stream.Write(link.ReverseName);
                stream.Write(link.Alias);
                stream.Write((byte)link.Orientation);
                // A null icon is written as length 0 with no bytes, matching the reader, which
                // reads icon bytes only for a nonzero length.
                int iconLength = (link.Icon != null) ? link.Icon.Length : 0;
                stream.Write(iconLength);
                if (iconLength > 0)
                {
                    stream.Write(link.Icon);
                }
            }

            stream.Close();
            // TypesData
            entry = Repository.CreateEntry("types.bin");
            stream = entry.Open();
            stream.Write(model.Types.Count); // Количество
            foreach (TechObjectTypeDto type in model.Types)
            {
                stream.Write(type.Id);
                stream.Write(type.ExternalId);
                stream.Write(type.Name);
                stream.Write(type.DisplayName);
                stream.Write(type.Alias);
                stream.Write(type.Description);
                stream.Write(type.BaseId);
                stream.Write(type.KeyAttributeName);
                stream.Write((byte)(type.IsSystem ? 1 : 0));
                stream.Write((byte)(type.IsAbstract ? 1 : 0));
                stream.Write((byte)(type.IsDocument ? 1 : 0));
                // IsVersioned directly follows IsDocument because no legacy binding byte is
                // written. The binding block comes after the attribute list, matching the reader's
                // PolinomBinding path.
                stream.Write((byte)(type.IsVersioned ? 1 : 0));
                // TypeAttributes 
                stream.Write(type.Attributes.Count);
                foreach (TechObjectTypeAttributeDto attr in type.Attributes)
                {
                    WriteObjectTypeAttribute(stream, attr);
                }

                // The binding is written as two int enum values and a counted list of group and
                // concept strings, in the order the reader expects.
                stream.Write((int)type.Binding.Type);
                stream.Write((int)type.Binding.AssociationType);
                stream.Write(type.Binding.Rules.Count);
                foreach (TechObjectTypeBindingRuleDto rule in type.Binding.Rules)
                {
                    stream.Write(rule.Group);
                    stream.Write(rule.Сoncept);
                }

                // Маркеры
                stream.Write(type.Markers.Count);
                // Each marker is a type id followed by a length-prefixed tagged value, the layout
                // ReadMarkersValues expects.
                foreach (TechMarkerDto marker in type.Markers)
                {
                    stream.Write(marker.MarkerTypeId);
                    WriteMarkerValue(stream, marker.Value);
                }

                // Декоратор

                if (type.Decoration.Icon == null || type.Decoration.Icon.Length == 0)
                {
                    // An absent or empty icon is written as a plain zero length, so the reader
                    // consumes no icon bytes.
                    stream.Write(0);
                }
                else
                {
                    stream.Write(type.Decoration.Icon.Length);
                    stream.Write(type.Decoration.Icon);
                }

                // Цвет шрифта
                stream.Write(type.Decoration.Foreground);
                // Жирный шрифт
                stream.Write((byte)(type.Decoration.IsBold ? 1 : 0));
                // Курсив
                stream.Write((byte)(type.Decoration.IsItalic ? 1 : 0));

                // An empty group list writes a zero count, the same value the other branch would
                // produce. Every group item is written as a string, so on reading the GroupItems
                // path applies and CalculateAttributeSourceTypePair normalizes it.
                if (type.Decoration.AttributesGroups.Count == 0)
                {
                    stream.Write(0);
                }
                else
                {
                    stream.Write(type.Decoration.AttributesGroups.Count);
                    foreach (TechObjectTypeAttributesGroupDto attrGroup in type.Decoration.AttributesGroups)
                    {
                        stream.Write(attrGroup.Name);
                        if (attrGroup.Items.Count == 0)
                        {
                            stream.Write(0);
                        }
                        else
                        {
                            stream.Write(attrGroup.Items.Count);
                            foreach (string attrId in attrGroup.Items)
                            {
                                stream.Write(attrId);
                            }
                        }
                    }
                }

                // The four variant flags are written as single bytes in the same order the reader
                // reads them.
                stream.Write((byte)(type.VariativeTechnologyOptions.Prototype.CanCreate ? 1 : 0));
                stream.Write((byte)(type.VariativeTechnologyOptions.Variant.CanCreate ? 1 : 0));
                stream.Write((byte)(type.VariativeTechnologyOptions.Variant.CanChange ? 1 : 0));
                stream.Write((byte)(type.VariativeTechnologyOptions.Variant.CanChangeSource ? 1 : 0));
                // Script функции
                WriteScriptFunction(stream, type.ToStringFunction);
                // The to-string and verify functions are always written in full, before the
                // counted list of further functions.
                WriteScriptFunction(stream, type.VerifyFunction);
                stream.Write(type.Functions.Count);
                foreach (TechScriptFunctionDto func in type.Functions)
                {
                    WriteScriptFunction(stream, func);
                }
            }

            stream.Close();
            // Attributes
            entry = Repository.CreateEntry("attributes.bin");
            stream = entry.Open();
            // Attribute type fields follow the reader's newest layout: Alias after Description,
            // then the system flag, value type, restrictions and unit list.
            stream.Write(model.Attributes.Count);
            foreach (TechAttributeTypeDto attr in model.Attributes)
            {
                stream.Write(attr.Id);
                stream.Write(attr.ExternalId);
                stream.Write(attr.Name);
                stream.Write(attr.DisplayName);
                stream.Write(attr.Description);
                stream.Write(attr.Alias);
                stream.Write((byte)(attr.IsSystem ? 1 : 0));
                stream.Write((int)attr.ValueType);
                stream.Write(attr.Restrictions.DefaultValue);
                stream.Write(attr.Restrictions.AllowableValues);
                stream.Write((byte)(attr.Restrictions.IsStrong ? 1 : 0));
                WriteAttributeMeasurementsUnits(stream, attr.Restrictions.MeasurementUnits);
            }

            stream.Close();
            // TypesLinksData
            entry = Repository.CreateEntry("typeslinks.bin");
            stream = entry.Open();
            stream.Write(model.TypesLinks.Count); // Количество
            foreach (TechObjectsTypesLinkDto link in model.TypesLinks)
            {
                stream.Write(link.ObjectTypeId1);
                stream.Write(link.ObjectTypeId2);
                stream.Write(link.LinkTypeId);
                // Direction is written as a short, matching the reader's ReadInt16.
                stream.Write((short)link.Direction);
                stream.Write((byte)(link.IsQuantity ? 1 : 0));
                stream.Write((byte)(link.IsStructural ? 1 : 0));
                // All three link flags are written unconditionally as single bytes after the
                // direction.
                stream.Write((byte)(link.IsOrdered ? 1 : 0));
                stream.Write(link.Attributes.Count);
                foreach (TechObjectsTypesLinkAttributeDto attr in link.Attributes)
                {
                    WriteObjectsTypesLinkAttribute(stream, attr);
                }

                // A null Decoration is written as a single 0 byte; otherwise a 1 byte precedes the
                // icon, foreground, bold and italic fields.
                if (link.Decoration == null)
                {
                    stream.Write((byte)0);
                }
                else
                {
                    stream.Write((byte)1);
                    if (link.Decoration.Icon == null || link.Decoration.Icon.Length == 0)
                    {
                        stream.Write(0);
                    }
                    else
                    {
                        stream.Write(link.Decoration.Icon.Length);
                        stream.Write(link.Decoration.Icon);
                    }

                    stream.Write(link.Decoration.Foreground);
                    stream.Write((byte)(link.Decoration.IsBold ? 1 : 0));
                    stream.Write((byte)(link.Decoration.IsItalic ? 1 : 0));
                }

                // Link markers are always written, which matches the reader from
                // ObjectsTypesLinkMarkers onward.
                stream.Write(link.Markers.Count);
                foreach (TechMarkerDto marker in link.Markers)
                {
                    stream.Write(marker.MarkerTypeId);
                    WriteMarkerValue(stream, marker.Value);
                }
            }

            stream.Close();
            // StatesTypesData
            entry = Repository.CreateEntry("states.bin");
            stream = entry.Open();
            stream.Write(model.States.Count); // Количество
            foreach (TechStateTypeDto state in model.States)
            {
                stream.Write(state.Id);
                stream.Write(state.ExternalId);
                stream.Write(state.Name);
                stream.Write(state.Alias);
                // A null icon is written as length 0 and no bytes follow.
                int iconLength = (state.Icon != null) ? state.Icon.Length : 0;
                stream.Write(iconLength);
                if (iconLength > 0)
                {
                    stream.Write(state.Icon);
                }
            }

            stream.Close();
            // ObjectTypeStatesData
            entry = Repository.CreateEntry("typesStates.bin");
            stream = entry.Open();
            stream.Write(model.TypesStates.Count); // Количество
            foreach (TechObjectTypeStateDto typeState in model.TypesStates)
            {
                stream.Write(typeState.Id);
                stream.Write(typeState.ObjectTypeId);
                stream.Write(typeState.StateTypeId);
                // Each permission is written as its key string followed by its uint value, which
                // the reader takes back with ReadInt32 and a cast.
                stream.Write(typeState.Permissions.Count);
                foreach (KeyValuePair<string, uint> permission in typeState.Permissions)
                {
                    stream.Write(permission.Key.ToString());
                    stream.Write(permission.Value);
                }
            }

            stream.Close();
            // FiltersData
            entry = Repository.CreateEntry("filters.bin");
            stream = entry.Open();
            stream.Write(model.Filters.Count); // Количество
            foreach (TechFilterDto filter in model.Filters)
            {
                stream.Write(filter.Id);
                stream.Write(filter.Name);
                stream.Write(filter.DisplayName);
                stream.Write(filter.Description);
                stream.Write((byte)(filter.IsSystem ? 1 : 0));
                stream.Write(filter.TypesIds.Count);
                foreach (int typeId in filter.TypesIds)
                {
                    stream.Write(typeId);
                }
            }

            stream.Close();
            // MarkersTypesData
            entry = Repository.CreateEntry("markers.bin");
            stream = entry.Open();
            // Marker type records are written in the exact field order ReadMarkers expects.
            stream.Write(model.Markers.Count); // Количество
            foreach (TechMarkerTypeDto marker in model.Markers)
            {
                stream.Write(marker.Id);
                stream.Write(marker.Name);
                stream.Write(marker.DisplayName);
                stream.Write(marker.Description);
                stream.Write((byte)(marker.IsSystem ? 1 : 0));
                stream.Write((int)marker.ValueType);
            }

            stream.Close();
            // Нумераторы
            entry = Repository.CreateEntry("numerators.bin");
            stream = entry.Open();
            stream.Write(model.Numerators.Count); // Количество
            foreach (TechNumeratorDto item in model.Numerators)
            {
                stream.Write(item.Id);
                stream.Write(item.Name);
                stream.Write(item.DisplayName);
                // The description is always written, which matches the reader from
                // NumeratorDescription onward.
                stream.Write(item.Description);
                stream.Write(item.ParentId);
                stream.Write(item.Start);
                stream.Write(item.Length);
                stream.Write(item.Step);
                WriteScriptFunction(stream, item.Function);
                stream.Write(item.Parameters.Count);
                foreach (TechNumeratorParametersDto param in item.Parameters)
                {
                    stream.Write(param.AttributeId);
                    stream.Write(param.LinkTypesIds.Count);
                    foreach (int linkId in param.LinkTypesIds)
                    {
                        stream.Write(linkId);
                    }

                    stream.Write(param.ChildrenIds.Count);
                    foreach (int childId in param.ChildrenIds)
                    {
                        stream.Write(childId);
                    }
                }
            }

            stream.Close();
            // ConstantsData
            entry = Repository.CreateEntry("constants.bin");
            stream = entry.Open();
            // Each constant is written as five strings in the order ReadConstants reads them.
            stream.Write(model.Constants.Count);
            foreach (TechConstantDto constant in model.Constants)
            {
                stream.Write(constant.GroupName);
                stream.Write(constant.Name);
                stream.Write(constant.DisplayName);
                stream.Write(constant.Description);
                stream.Write(constant.Value);
            }

            stream.Close();
            // Глобальные функции
            entry = Repository.CreateEntry("functions.bin");
            stream = entry.Open();
            // Global functions are a count followed by full script function records.
            stream.Write(model.Functions.Count);
            foreach (TechScriptFunctionDto item in model.Functions)
            {
                WriteScriptFunction(stream, item);
            }

            stream.Close();
            // CustomData
            entry = Repository.CreateEntry("customdata.bin");
            stream = entry.Open();
            // The custom data entry is always created, with a zero count when the dictionary is
            // empty.
            WriteCustomData(stream, model.CustomData);
            stream.Close();
            // Сборка
            entry = Repository.CreateEntry("assembly.bin");
            stream = entry.Open();
            // The assembly entry is always created; a null assembly is written as a zero length.
            WriteAssembly(stream, model.Assembly);
            stream.Close();
        }

        /// <summary>
        /// Mirrors the newest ReadObjectTypeAttribute path: units, the binding as one int and
        /// permissions are always written, and no legacy concept group list is written.
        /// </summary>
        private static void WriteObjectTypeAttribute(Stream stream, TechObjectTypeAttributeDto attr)
        {
            stream.Write(attr.AttributeTypeId);
            stream.Write((byte)(attr.IsValueRequired ? 1 : 0));
            stream.Write((byte)(attr.IsSystem ? 1 : 0));
            stream.Write(attr.Restrictions.DefaultValue);
            stream.Write(attr.Restrictions.AllowableValues);
            stream.Write((byte)(attr.Restrictions.IsStrong ? 1 : 0));
            WriteAttributeMeasurementsUnits(stream, attr.Restrictions.MeasurementUnits);

            stream.Write((int)attr.Binding.Type);

            stream.Write(attr.Markers.Count);
            foreach (var marker in attr.Markers)
            {
                stream.Write(marker.MarkerTypeId);
                WriteMarkerValue(stream, marker.Value);
            }

            // VariativeTechnologyOptions
            stream.Write((byte)(attr.VariativeTechnologyOptions.Variant.CanChange ? 1 : 0));

            // Permissions
            stream.Write(attr.Permissions.Count);
            // Each permission is its key as a string, then its value.
            foreach (var permission in attr.Permissions)
            {
                stream.Write(permission.Key.ToString());
                stream.Write(permission.Value);
            }
        }

        /// <summary>
        /// Same layout as WriteObjectTypeAttribute. The permissions block is written
        /// unconditionally here, while ReadObjectsTypesLinkAttribute expects it only from
        /// PolinomBinding.
        /// </summary>
        private static void WriteObjectsTypesLinkAttribute(Stream stream, TechObjectsTypesLinkAttributeDto attr)
        {
            stream.Write(attr.AttributeTypeId);
            stream.Write((byte)(attr.IsValueRequired ? 1 : 0));
            stream.Write((byte)(attr.IsSystem ? 1 : 0));
            stream.Write(attr.Restrictions.DefaultValue);
            stream.Write(attr.Restrictions.AllowableValues);
            stream.Write((byte)(attr.Restrictions.IsStrong ? 1 : 0));
            WriteAttributeMeasurementsUnits(stream, attr.Restrictions.MeasurementUnits);

            stream.Write((int)attr.Binding.Type);

            stream.Write(attr.Markers.Count);
            foreach (var marker in attr.Markers)
            {
                stream.Write(marker.MarkerTypeId);
                WriteMarkerValue(stream, marker.Value);
            }

            // VariativeTechnologyOptions
            stream.Write((byte)(attr.VariativeTechnologyOptions.Variant.CanChange ? 1 : 0));

            stream.Write(attr.Permissions.Count);
            foreach (var permission in attr.Permissions)
            {
                stream.Write(permission.Key.ToString());
                stream.Write(permission.Value);
            }
        }

        /// <summary>
        /// Writes the shared script function layout that ReadScriptFunction reads: five fields, the
        /// counted argument pairs, then the body.
        /// </summary>
        private static void WriteScriptFunction(Stream stream, TechScriptFunctionDto script)
        {
            stream.Write(script.Id);
            stream.Write(script.Name);
            stream.Write(script.DisplayName);
            stream.Write(script.Description);
            stream.Write(script.ReturnType);
            stream.Write(script.Arguments.Count);
            foreach (TechScriptFunctionArgumentDto argument in script.Arguments)
            {
                stream.Write(argument.Name);
                stream.Write(argument.TypeName);
            }

            stream.Write(script.Body);
        }

        /// <summary>
        /// Stores a marker value as an int length followed by a blob of one type tag and its
        /// payload. Null, and values of a type the switch does not list, come out as length 0,
        /// which ReadMarkerValue turns back into null.
        /// </summary>
        private static void WriteMarkerValue(Stream stream, object? value)
        {
            // A model read from JSON (restore files) carries marker values as JsonElement.
            if (value is System.Text.Json.JsonElement element)
            {
                // Worked cases: JSON 42 becomes int 42 (tag 2), while 2.5 or 3000000000, which
                // does not fit an int, becomes a double (tag 3). JSON strings and booleans map to
                // string and bool. Objects, arrays and JSON null become null.
                value = element.ValueKind switch
                {
                    System.Text.Json.JsonValueKind.String => element.GetString(),
                    System.Text.Json.JsonValueKind.Number => element.TryGetInt32(out int number) ? number : element.GetDouble(),
                    System.Text.Json.JsonValueKind.True or System.Text.Json.JsonValueKind.False => element.GetBoolean(),
                    _ => null,
                };
            }

            // A null value is written as a zero length with no blob, which the reader returns as
            // null.
            if (value is null)
            {
                stream.Write(0);
                return;
            }

            try
            {
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    // A value of an unlisted type, such as long or decimal, matches no case and
                    // leaves the buffer empty, so a zero length is written and the value reads
                    // back as null.
                    switch (value)
                    {
                        case bool v1:
                            memoryStream.Write((byte)1);
                            memoryStream.Write((byte)(v1 ? 1 : 0));
                            break;
                        case int v2:
                            memoryStream.Write((byte)2);
                            memoryStream.Write(v2);
                            break;
                        case double v3:
                            memoryStream.Write((byte)3);
                            memoryStream.Write(v3);
                            break;
                        case string v4:
                            memoryStream.Write((byte)4);
                            memoryStream.Write(v4);
                            break;
                        case byte[] v5:
                            memoryStream.Write((byte)5);
                            memoryStream.Write(v5.Length);
                            memoryStream.Write(v5);
                            break;
                    }

                    // The blob holds the tag plus the payload. Its length prefix lets the reader
                    // parse the blob in isolation and advance the outer stream by exactly that
                    // many bytes.
                    byte[] data = memoryStream.ToArray();
                    stream.Write(data.Length);
                    stream.Write(data);
                }
            }
            catch (Exception)
            {
                // An exception raised inside the try block is not propagated; a zero length is
                // written in its place.
                stream.Write(0);
            }
        }

        /// <summary>
        /// Custom data layout: an int count, then per entry the 16 bytes of Guid.ToByteArray, the
        /// blob length and the blob itself. ReadCustomData reads exactly this.
        /// </summary>
        private static void WriteCustomData(Stream stream, Dictionary<Guid, byte[]> data)
        {
            // Кол-во
            stream.Write(data.Count);
            foreach (var item in data)
            {
                // Id
                stream.Write(item.Key.ToByteArray());
                // Размер
                stream.Write(item.Value.Length);
                // Данные
                stream.Write(item.Value);
            }
        }

        /// <summary>
        /// An int count followed by each unit string, matching ReadAttrMeasurementsUnits.
        /// </summary>
        private static void WriteAttributeMeasurementsUnits(Stream stream, List<string> data)
        {
            // Кол-во
            stream.Write(data.Count);
            foreach (var item in data)
            {
                // Строка
                stream.Write(item);
            }
        }


        /// <summary>
        /// Writes the assembly length, with 0 for null, then the bytes only when data is not null.
        /// An empty array writes just 0, so it reads back as null.
        /// </summary>
        private static void WriteAssembly(Stream stream, byte[]? data)
        {
            // Assembly length
            stream.Write(data?.Length ?? 0);
            // Assembly
            if (data != null)
            {
                stream.Write(data);
            }
        }
    }
}
