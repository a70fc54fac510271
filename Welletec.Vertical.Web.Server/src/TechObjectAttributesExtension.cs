/*
 * Extension methods that find attribute types and attributes of tech objects by name and read or
 * write their string, text and integer values. The object-based methods resolve an attribute
 * through GetAttributeByName, which also enforces the expected value type; the list-based methods
 * scan an already loaded attribute list by attribute type name and check the value type
 * themselves. Every setter then rejects read-only attributes, clears the value when given null,
 * and otherwise stores a new value wrapper. With required set to false, any exception raised
 * inside a setter's try block is swallowed, so the caller cannot tell whether the write happened.
 */
using Welletec.ComplexValues;
using Welletec.Vertical.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Welletec.Vertical.Web.Server
{
    /// <summary>
    /// Предоставляет методы расширения для работы с объектами и атрибутами технологического репозитория.
    /// </summary>
    internal static class TechObjectAttributesExtension
    {
        /// <summary>
        /// Returns the first type whose Name equals attributeName by ordinal, case-sensitive string
        /// equality; no match throws NotFoundException with the name in the message.
        /// TryFindAttributeType below is the non-throwing form.
        /// </summary>
        public static ITechAttributeType FindAttributeType(this ITechAttributeTypeEnumeration attributes, 
            string attributeName)
        {
            var attributeType = 
                attributes.FirstOrDefault(attr => attr.Name == attributeName) ??
                throw new NotFoundException(string.Format(Resources.AttributeType_NotFound, attributeName));

            return attributeType;
        }

        /// <summary>
        /// Shared by all object-based getters and setters, so their failures originate here: a null
        /// object, an empty name, an attribute the object does not have (NotFoundException), or an
        /// attribute whose declared value type differs from valueType (InvalidOperationException).
        /// </summary>
        public static async Task<ITechObjectAttribute> GetAttributeByName(this ITechObject techObject,
            string attributeName,
            ComplexValueType valueType,
            CancellationToken cancellationToken)
        {
            if (techObject == null)
            {
                throw new ArgumentNullException(nameof(techObject));
            }

            if (string.IsNullOrEmpty(attributeName))
            {
                throw new ArgumentException(Welletec.Resources.Object_AttributeNameEmpty, nameof(attributeName));
            }

            var attribute = await techObject.Attributes.GetByName(attributeName, cancellationToken) ??
                throw new NotFoundException(string.Format(Resources.Object_Attribute_NotFound, attributeName, techObject.Name));

            // The check uses the type declared on the attribute's object type attribute, not the
            // runtime class of its current value.
            if (attribute.ObjectTypeAttribute.AttributeType.ValueType != valueType)
            {
                throw new InvalidOperationException(string.Format(Resources.Attribute_ValueType_Expected, attributeName, valueType));
            }

            return attribute;
        }

        public static async Task<string?> GetStringValue(this ITechObject techObject,
            string attributeName,
            bool required,
            CancellationToken cancellationToken)
        {
            // Any failure, such as a missing attribute or a type mismatch, is rethrown only when
            // required is true; otherwise the method returns null. A read-only attribute is read
            // like any other.
            try
            {
                var attribute = await techObject.GetAttributeByName(attributeName, ComplexValueType.String, cancellationToken);

                // The value is tried as StringValue first and then as TextValue; if neither cast
                // matches, including when Value is null, the result is null.
                var stringValue = attribute.Value as StringValue;
				var textValue = attribute.Value as TextValue;
				return stringValue?.Value ?? textValue?.Value;
            }
            catch (Exception)
            {
                if (required)
                {
                    throw;
                }
            }

            return null;
        }

        /// <summary>
        /// Writes an Integer attribute. Checks run in the order existence, value type, read-only,
        /// then null, so a read-only attribute fails even when asked to clear.
        /// </summary>
        public static async Task SetIntegerValue(this ITechObject techObject, 
            string attributeName, 
            int? attributeValue,
            bool required,
            CancellationToken cancellationToken)
        {
            try
            {
                // Argument validation happens inside GetAttributeByName, so a null object or empty
                // name is also swallowed when required is false.
                var attribute = await techObject.GetAttributeByName(attributeName, ComplexValueType.Integer, cancellationToken);

                if (attribute.IsReadOnly)
                {
                    throw new InvalidOperationException(string.Format(Resources.Attribute_IsReadonly, attributeName));
                }

                if (attributeValue == null)
                {
                    await attribute.ClearValue(cancellationToken);
                    return;
                }

                await attribute.SetValue(new IntegerValue { Value = attributeValue.Value }, cancellationToken);
            }
            catch (Exception)
            {
                if (required)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Matches on the attribute type's Name rather than on the object, and unlike the object
        /// overload a missing attribute raises InvalidOperationException. The null list and empty
        /// name checks sit outside the try block, so they throw whatever required is.
        /// </summary>
        public static async Task SetIntegerValue(this IReadOnlyList<ITechObjectAttribute> attributes, 
            string attributeName, 
            int? attributeValue,
            bool required,
            CancellationToken cancellationToken)
        {
            if (attributes == null)
            {
                throw new ArgumentNullException(nameof(attributes));
            }

            if (string.IsNullOrEmpty(attributeName))
            {
                throw new ArgumentException(Welletec.Resources.Object_AttributeNameEmpty, nameof(attributeName));
            }

            try
            {
                var attribute = attributes.FirstOrDefault(item => item.ObjectTypeAttribute.AttributeType.Name == attributeName) ??
                    throw new InvalidOperationException(string.Format(Resources.AttributeType_NotFound, attributeName));

                // Needed here because this path bypasses GetAttributeByName, which performs the
                // same check for object overloads.
                if (attribute.ObjectTypeAttribute.AttributeType.ValueType != ComplexValueType.Integer)
                {
                    throw new InvalidOperationException(string.Format(Resources.Attribute_ValueType_Expected,
                        attributeName,
                        ComplexValueType.Integer));
                }

                if (attribute.IsReadOnly)
                {
                    throw new InvalidOperationException(string.Format(Resources.Attribute_IsReadonly, attributeName));
                }

                if (attributeValue == null)
                {
                    await attribute.ClearValue(cancellationToken);
                    return;
                }

                await attribute.SetValue(new IntegerValue { Value = attributeValue.Value }, cancellationToken);
            }
            catch (Exception)
            {
                if (required)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Forwards with required set to true, so every failure reaches the caller.
        /// </summary>
        public static async Task SetStringValue(this ITechObject techObject,
            string attributeName,
            string attributeValue,
			CancellationToken cancellationToken)
		{
            await techObject.SetStringValue(attributeName, attributeValue, true, cancellationToken);
		}

        /// <summary>
        /// Same checks and order as the integer list overload, but requires the String value type.
        /// </summary>
        public static async Task SetStringValue(this IReadOnlyList<ITechObjectAttribute> attributes,
            string attributeName,
            string attributeValue,
            bool required,
            CancellationToken cancellationToken)
        {
            if (attributes == null)
            {
                throw new ArgumentNullException(nameof(attributes));
            }

            if (string.IsNullOrEmpty(attributeName))
            {
                throw new ArgumentException(Welletec.Resources.Object_AttributeNameEmpty, nameof(attributeName));
            }

            try
            {
                var attribute = attributes.FirstOrDefault(item => item.ObjectTypeAttribute.AttributeType.Name == attributeName) ??
                    throw new InvalidOperationException(string.Format(Resources.AttributeType_NotFound, attributeName));

                if (attribute.ObjectTypeAttribute.AttributeType.ValueType != ComplexValueType.String)
                {
                    throw new InvalidOperationException(string.Format(Resources.Attribute_ValueType_Expected,
                        attributeName,
                        ComplexValueType.String));
                }

                if (attribute.IsReadOnly)
                {
                    throw new InvalidOperationException(string.Format(Resources.Attribute_IsReadonly, attributeName));
                }

                // Null clears the attribute rather than storing an empty string; passing "" stores
                // a StringValue whose Value is "".
                if (attributeValue == null)
                {
                    await attribute.ClearValue(cancellationToken);
                    return;
                }

                await attribute.SetValue(new StringValue { Value = attributeValue }, cancellationToken);
            }
            catch (Exception)
            {
                if (required)
                {
                    throw;
                }
            }
        }

		/// <summary>
		/// Object-based String writer; String and Text are separate value types, so calling this on
		/// a Text attribute fails the type check in GetAttributeByName.
		/// </summary>
		public static async Task SetStringValue(this ITechObject techObject,
			string attributeName,
			string attributeValue,
			bool required,
			CancellationToken cancellationToken)
		{
			try
			{
				var attribute = await techObject.GetAttributeByName(attributeName, ComplexValueType.String, cancellationToken);

				if (attribute.IsReadOnly)
				{
					throw new InvalidOperationException(string.Format(Resources.Attribute_IsReadonly, attributeName));
				}

				if (attributeValue == null)
				{
					await attribute.ClearValue(cancellationToken);
					return;
				}

				await attribute.SetValue(new StringValue { Value = attributeValue }, cancellationToken);
			}
			catch (Exception)
			{
				if (required)
				{
					throw;
				}
			}
		}

		public static async Task SetTextValue(this ITechObject techObject,
			string attributeName,
			string attributeValue,
			CancellationToken cancellationToken)
		{
			// Forwards with required set to true, so every failure reaches the caller.
			await techObject.SetTextValue(attributeName, attributeValue, true, cancellationToken);
		}

		/// <summary>
		/// Unlike the other list overloads, there are no checks before the try block: a null list
		/// throws inside it and, like an unmatched or empty name, is swallowed when required is
		/// false.
		/// </summary>
		public static async Task SetTextValue(this IReadOnlyList<ITechObjectAttribute> attributes,
			string attributeName,
			string attributeValue,
			bool required,
			CancellationToken cancellationToken)
		{
			try
			{
				var attribute = attributes.FirstOrDefault(item => item.ObjectTypeAttribute.AttributeType.Name == attributeName) ??
					throw new InvalidOperationException(string.Format(Resources.AttributeType_NotFound, attributeName));

				// Requires Text; an attribute declared as String is rejected here even though
				// GetStringValue can read a TextValue.
				if (attribute.ObjectTypeAttribute.AttributeType.ValueType != ComplexValueType.Text)
				{
					throw new InvalidOperationException(string.Format(Resources.Attribute_ValueType_Expected,
						attributeName,
						ComplexValueType.Text));
				}

				if (attribute.IsReadOnly)
				{
					throw new InvalidOperationException(string.Format(Resources.Attribute_IsReadonly, attributeName));
				}

				if (attributeValue == null)
				{
					await attribute.ClearValue(cancellationToken);
					return;
				}

				await attribute.SetValue(new TextValue { Value = attributeValue }, cancellationToken);
			}
			catch (Exception)
			{
				if (required)
				{
					throw;
				}
			}
		}

		/// <summary>
		/// Object-based Text writer, mirroring the String version with TextValue and the Text value
		/// type.
		/// </summary>
		public static async Task SetTextValue(this ITechObject techObject,
			string attributeName,
			string attributeValue,
			bool required,
			CancellationToken cancellationToken)
		{
			try
			{
				var attribute = await techObject.GetAttributeByName(attributeName, ComplexValueType.Text, cancellationToken);

				if (attribute.IsReadOnly)
				{
					throw new InvalidOperationException(string.Format(Resources.Attribute_IsReadonly, attributeName));
				}

				if (attributeValue == null)
				{
					await attribute.ClearValue(cancellationToken);
					return;
				}

				await attribute.SetValue(new TextValue { Value = attributeValue }, cancellationToken);
			}
			catch (Exception)
			{
				if (required)
				{
					throw;
				}
			}
		}

		/// <summary>
		/// Выполняет поиск информации о типе атрибута технологического объекта по наименованию.
		/// </summary>
		/// <param name="attributes">Типы атрибутов <see cref="ITechAttributeTypeEnumeration"/>.</param>
		/// <param name="attributeName">Наименование атрибута.</param>
		/// <param name="attributeType">Информация о типе атрибута технологического объекта <see cref="ITechAttributeType"/>.</param>
		/// <returns>Возвращает значение <c>true</c>, если совпадение найдено, в другом случае возвращает значение <c>false</c>.</returns>
		public static bool TryFindAttributeType(this ITechAttributeTypeEnumeration attributes,
			string attributeName,
			out ITechAttributeType? attributeType)
		{
			// Takes the first type with an exactly equal Name; null means no match.
			attributeType = attributes.FirstOrDefault(attr => attr.Name == attributeName);
			return attributeType != null;
		}

		/// <summary>
		/// Выполняет попытку получения атрибута технологического объекта по имени.
		/// </summary>
		/// <param name="techObject">Технологический объект.</param>
		/// <param name="attributeName">Наименование атрибута.</param>
		/// <param name="valueType">Тип значения атрибута.</param>
		/// <param name="cancellationToken">Токен отмены операции.</param>
		/// <returns>Возвращает объект <see cref="ITechObjectAttribute"/>, в другом случае — <c>null</c>.</returns>
		/// <exception cref="ArgumentNullException">Захваченный технологический объект не может быть <c>null</c>.</exception>
		/// <exception cref="ArgumentException">Наименование атрибута не задано.</exception>
		public static async Task<ITechObjectAttribute?> TryGetAttributeByName(this ITechObject techObject,
			string attributeName,
			ComplexValueType valueType,
			CancellationToken cancellationToken)
		{
			if (techObject == null)
			{
				throw new ArgumentNullException(nameof(techObject));
			}

			if (string.IsNullOrEmpty(attributeName))
			{
				throw new ArgumentException(Welletec.Resources.Object_AttributeNameEmpty, nameof(attributeName));
			}

			// The type is looked up in the repository model rather than on the object, so this
			// avoids asking the object for an attribute name that does not exist.
			var repository = techObject.Repository;

			// Returns null both for an unknown name and for a type whose ValueType differs; after
			// a successful lookup attributeType is non-null, so the null-conditional only guards
			// the failed case.
			if (!repository.Model.AttributesTypes.TryFindAttributeType(attributeName, out var attributeType) ||
				attributeType?.ValueType != valueType)
			{
				return null;
			}

			// The attribute is fetched by the resolved type, and whatever GetByType yields is
			// returned unchanged.
			var attribute = await techObject.Attributes.GetByType(attributeType, cancellationToken);
			return attribute;
		}
    }
}
