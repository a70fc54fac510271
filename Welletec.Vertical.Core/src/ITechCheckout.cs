/*
 * Describes a checkout tied to one object id, with asynchronous calls that connect or disconnect
 * it, save, apply or reject its changes, add further objects and rename it, each cancellable
 * through a token.
 */
namespace Welletec.Vertical.Core;

using System.Threading;
using System.Threading.Tasks;

public interface ITechCheckout
{
    int Id { get; }

    string Description { get; }

    DateTime CreationDate { get; }

    int ObjectId { get; }

    Task Connect(CancellationToken cancellationToken);

    Task Disconnect(CancellationToken cancellationToken);

    Task SaveChanges(CancellationToken cancellationToken);

    Task ApplyChanges(CancellationToken cancellationToken);

    Task RejectChanges(CancellationToken cancellationToken);

    Task AddObject(int objectId, CancellationToken cancellationToken);

    Task Rename(string name, CancellationToken cancellationToken);

    TechCheckoutDto ToDto();
}
