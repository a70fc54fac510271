namespace Welletec.Vertical.Web.Server;

/// <summary>
///     Информация о шаблоне отчёта, привязанном к документации
/// </summary>
public class TechReportTemplateLinkExDto : TechReportTemplateLinkDto
{
    /// <summary>
    ///     Признак валидности шаблона
    /// </summary>
    [JsonPropertyName("isOperational")]
    public bool? IsOperational { get; set; }

    /// <summary>
    ///     Состояние шаблона
    /// </summary>
    [JsonPropertyName("state")]
    public TemplateLinkState? State { get; set; }

    /// <summary>
    ///     Id шаблона
    /// </summary>
    [JsonPropertyName("templateId")]
    public int? TemplateId { get; set; }
}
