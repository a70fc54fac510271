namespace Welletec.Vertical.Web.Server;

using System.Text.Json.Serialization;
using Core;
/// <summary>
/// Description of document what provide in document package.
/// </summary>
class DocumentsPackageDocument
{
	/// <summary>
	/// Инициализация полей класса с константными полями.
	/// </summary>
	/// <remarks>Констаннтые поля - поля, значения которых жестко зафиксировано в приложении и не может меняться без компиляции.
	/// Такие поля предназначются для статических имен, например от имен типов объектов и их атрибутов, которые потребуется в дальнейшем
	/// не узнавать, а сразу образщаться по имени к какой либо сущности.
	/// </remarks>
	public DocumentsPackageDocument(ITechObjectsLink documentLink)
	{
		// Object2 is taken as the document, so the link must be directed from the package to the
		// document.
		DocumentLink = documentLink ?? throw new ArgumentNullException(nameof(documentLink));
		DocumentObject = DocumentLink.Object2;
		// Fills [TechConstant] fields from the model constants of the document's repository.
		TechConstantEnumerationExtensions.FillConstantFieldsValues(DocumentObject.Repository.Model.Constants, this);
	}

	/// <summary>
	/// A link what providing document in documents package.
	/// </summary>
	public ITechObjectsLink DocumentLink { get; }

	/// <summary>
	/// Document object.
	/// </summary>
	public ITechObject DocumentObject { get; }

	/// <summary>
	/// Вписанные в программный код параметры документа комплекта.
	/// </summary>
	public DocumentsPackageDocumentParametersDto Parameters { get; init; } = new();
}

/// <summary>
/// Вписанные в программный код параметры документа комплекта.
/// </summary>
public class DocumentsPackageDocumentParametersDto
{
	/// <summary>
	/// Комплектоваться ли документ или будет немутейбл.
	/// </summary>
	/// <remarks>часть документов соответствают устаревшие структуре и не имеют необходимых параметров комплектации вроде ключа блокировки.</remarks>
	public bool IsComplect { get; set; }

	/// <summary>
	/// Ключ типа комплектации.
	/// </summary>
	[JsonPropertyName("templateKey")]
	public Guid TemplateKey { get; set; }

	/// <summary>
	/// Отображаемое имя типа комплектации.
	/// </summary>
	[JsonPropertyName("templateName")]
	public string TemplateName { get; set; } = string.Empty;

	/// <summary>
	/// Основной объект категории, из которых строилась компоновка комплекта ТД.
	/// </summary>
	[JsonPropertyName("mainObject")]
	public ReportMainObjectDto MainObject { get; set; } = new();

	/// <summary>
	/// Попросту назначенные объекты, потомки по связям основных объектов.
	/// </summary>
	[JsonPropertyName("assignedObjects")]
	public List<ReportMainObjectDto> AssignedObjects { get; set; } = [];

	/// <summary>
	/// Сигнатура, отражающая результирующую компоновку с новым типом шаблона и попросту назначенными объектами.
	/// </summary>
	[JsonPropertyName("hash")]
	public byte[] Hash { get; set; } = [];
}
