/*
 * Describes a secondary view tied to a tech object: its identity, number, creator and creation
 * metadata, with file content fetched asynchronously and a DTO snapshot.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Welletec.Vertical.Core
{
    /// <summary>
    /// Описание типа дочернего представления
    /// </summary>
    public interface ITechSecondaryView
    {
        ITechObject Object { get; }

        int Id { get; }

        int? ParentId { get; }

        string Number { get; }

        int CreatorId { get; }

        string CreatorName { get; }

        DateTimeOffset CreationDate { get; }

        string FileExtension { get; }

        /// <summary>
        /// Unlike the other members, the content is loaded on demand as a cancellable async call
        /// rather than exposed as a property.
        /// </summary>
        Task<byte[]> GetContent(CancellationToken cancellationToken);

        TechSecondaryViewDto ToDto();
    }
}
