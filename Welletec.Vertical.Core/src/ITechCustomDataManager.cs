/*
 * Reads and writes custom binary data keyed by Guid: per-object-version dictionaries fetched by
 * id, writes for an object, and model-level data returned as type T.
 */
namespace Welletec.Vertical.Core;

using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System;

public interface ITechCustomDataManager
{
    Task<Dictionary<Guid, byte[]>> GetObjectVersionCustomDataDictionaries(int id, CancellationToken cancellationToken);

    Task SetObjectVersionCustomData(ITechObject obj, Guid guid, byte[] data, CancellationToken cancellationToken);

    Task<T> GetModelCustomDataDictionary<T>(Guid guid, CancellationToken cancellationToken);
}
