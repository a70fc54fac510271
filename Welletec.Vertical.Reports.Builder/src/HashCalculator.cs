using System.Security.Cryptography;
using Welletec.Reports;

namespace Welletec.Vertical.Reports.Builder;

/// <summary>
/// Вычисляет хэш построенного документа
/// </summary>
internal class HashCalculator
{
    /// <summary>
    /// Получить хэш сохраненного содержимого документа
    /// </summary>
    public byte[] Calculate(Document document)
    {
        using var stream = new MemoryStream();
        document.Save(stream);
        stream.Position = 0;
        return MD5.HashData(stream);
    }
}
