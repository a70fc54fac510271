using System.Threading;
using System.Threading.Tasks;

namespace Welletec.Vertical.Core
{
    /// <summary>
    /// Сервис, формирующий строку по тегированной ссылке на техобъект
    /// </summary>
    public interface ITechTaggedTextLinkResolver
    {
        /// <summary>
        /// Возвращает форматированную строку с информацией техобъекта
        /// </summary>
        /// <param name="taggedText"></param>
        /// <param name="source"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<string> Resolve(string taggedText, ITechObject source, CancellationToken cancellationToken);

        /// <summary>
        /// Возвращает форматированную строку с информацией техобъекта
        /// </summary>
        /// <param name="taggedText"></param>
        /// <param name="source"></param>
        /// <param name="format"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<string> Resolve(string taggedText, ITechObject source, string format, CancellationToken cancellationToken);

        /// <summary>
        /// Возвращает форматированную строку с информацией техобъекта
        /// </summary>
        /// <param name="taggedText"></param>
        /// <param name="source"></param>
        /// <param name="format"></param>
        /// <param name="addUnbreakable"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<string> Resolve(string taggedText, ITechObject source, string format, bool addUnbreakable, CancellationToken cancellationToken);
    }
}
