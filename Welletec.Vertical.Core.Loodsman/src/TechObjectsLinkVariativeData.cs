using System.Text.Json;

namespace Welletec.Vertical.Core.Loodsman
{
    /// <summary>
    /// Вариативная информация связи объектов: связь оригинальной вариации технологии, которую она представляет.
    /// </summary>
    internal class TechObjectsLinkVariativeData : ITechObjectsLinkVariativeData
    {
        public TechObjectsLinkVariativeData(TechObjectsLinkVariativeDataDto data)
        {
            OriginalLinkId = data.OriginalLinkId;
        }

        /// <inheritdoc />
        public int OriginalLinkId { get; }

        /// <summary>
        /// Сохраняет информацию как JSON DTO-модели в UTF-8.
        /// </summary>
        public byte[] Save()
        {
            return JsonSerializer.SerializeToUtf8Bytes(ToDto());
        }

        /// <inheritdoc />
        public TechObjectsLinkVariativeDataDto ToDto()
        {
            return new TechObjectsLinkVariativeDataDto { OriginalLinkId = OriginalLinkId };
        }
    }
}
