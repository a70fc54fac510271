using Welletec.Vertical.Loodsman;

namespace Welletec.Vertical.Core.Loodsman;

/// <summary>
/// Checkouts of the PLM. The PLM client can create, connect to, add to, check in and cancel a checkout, but not list them, so the
/// checkouts are known from those calls and from the checkout id that every object version carries.
/// </summary>
internal class TechCheckoutsSource : ITechCheckoutsSource
{
    private readonly TechDataRepository _Repository;

    /// <summary>
    /// Checkouts made through this source, by id.
    /// </summary>
    private readonly Dictionary<int, TechCheckout> _Created = new();

    /// <summary>
    /// The checkout the session was connected to through this source; null until then, and the
    /// context's checkout is current.
    /// </summary>
    private int? _CurrentId;

    public TechCheckoutsSource(TechDataRepository repository)
    {
        _Repository = repository;
    }

    /// <inheritdoc cref="ITechCheckoutsSource.Create(ITechObject, CancellationToken)"/>
    public async Task<TechCheckout> Create(ITechObject obj, CancellationToken cancellationToken)
    {
        var name = await _Repository.LoodsmanClient.CheckOut.CheckOutAsync(obj.Type.Name, obj.Name, obj.Version, null, cancellationToken);
        var checkout = await FromObject(obj, int.Parse(name), cancellationToken);
        return Register(checkout);
    }

    /// <inheritdoc cref="ITechCheckoutsSource.Create(CancellationToken)"/>
    public async Task<TechCheckout> Create(CancellationToken cancellationToken)
    {
        // Empty names make an empty checkout.
        var name = await _Repository.LoodsmanClient.CheckOut.CheckOutAsync(string.Empty, string.Empty, string.Empty, null, cancellationToken);
        var checkout = new TechCheckout(new TechCheckoutDto { Id = int.Parse(name), CreationDate = DateTime.Now }, _Repository);
        return Register(checkout);
    }

    /// <inheritdoc cref="ITechCheckoutsSource.GetAll"/>
    public async Task<IReadOnlyList<TechCheckout>> GetAll(CancellationToken cancellationToken)
    {
        // The PLM client has no call listing checkouts: the known ones are the context's checkout
        // and those made through this source.
        var result = new List<TechCheckout>();
        var current = await GetById(_Repository.Context.CheckoutId, cancellationToken);
        if (current != null)
        {
            result.Add(current);
        }

        result.AddRange(_Created.Values.Where(item => item.Id != _Repository.Context.CheckoutId));
        return result;
    }

    /// <inheritdoc cref="ITechCheckoutsSource.GetById"/>
    public async Task<TechCheckout?> GetById(int id, CancellationToken cancellationToken)
    {
        if (id <= 0)
        {
            return null;
        }

        if (_Created.TryGetValue(id, out var created))
        {
            return created;
        }

        // The PLM client has no call reading a checkout by id; its object and date are read from
        // the context's object when that object is held in it.
        if (_Repository.Context.ObjectId > 0)
        {
            var obj = await _Repository.Objects.GetById(_Repository.Context.ObjectId, cancellationToken);
            if (obj != null && obj.CheckoutId == id)
            {
                return await FromObject(obj, id, cancellationToken);
            }
        }

        return new TechCheckout(new TechCheckoutDto { Id = id }, _Repository);
    }

    /// <inheritdoc cref="ITechCheckoutsSource.GetCurrentId"/>
    public Task<string> GetCurrentId(CancellationToken cancellationToken)
    {
        return Task.FromResult((_CurrentId ?? _Repository.Context.CheckoutId).ToString());
    }

    /// <inheritdoc cref="ITechCheckoutsSource.UnlockObject"/>
    public Task UnlockObject(ITechObject obj, CancellationToken cancellationToken)
    {
        // Clients of the object's checkout are told that the object left it.
        _Repository.OnDataChanged(new TechDataChangedEventArgs(new ServerMessageDto(obj.CheckoutId == 0 ? null : obj.CheckoutId, ServerMessageType.CheckoutRejected, obj.ToDto())));
        return Task.CompletedTask;
    }

    /// <inheritdoc cref="ITechCheckoutsSource.GetByObjectId"/>
    public async Task<TechCheckout?> GetByObjectId(int objId, CancellationToken cancellationToken)
    {
        var obj = await _Repository.Objects.GetById(objId, cancellationToken);
        if (obj == null || obj.CheckoutId == 0)
        {
            return null;
        }

        return _Created.TryGetValue(obj.CheckoutId, out var created) ? created : await FromObject(obj, obj.CheckoutId, cancellationToken);
    }

    /// <summary>
    /// Remembers the checkout the session is connected to.
    /// </summary>
    internal void SetCurrentId(int id)
    {
        _CurrentId = id;
    }

    /// <summary>
    /// Leaves no checkout current when the session left the current one.
    /// </summary>
    internal void OnDisconnected(TechCheckout checkout)
    {
        if ((_CurrentId ?? _Repository.Context.CheckoutId) == checkout.Id)
        {
            _CurrentId = 0;
        }
    }

    /// <summary>
    /// Forgets the checkout once it is ended.
    /// </summary>
    internal void OnEnded(TechCheckout checkout)
    {
        _Created.Remove(checkout.Id);
        OnDisconnected(checkout);
    }

    /// <summary>
    /// A checkout holding the object; its date is when the object was checked out (mode 12).
    /// </summary>
    private async Task<TechCheckout> FromObject(ITechObject obj, int id, CancellationToken cancellationToken)
    {
        var info = await _Repository.LoodsmanClient.ObjectInfo.GetInfoAboutVersionAsync(string.Empty, string.Empty, string.Empty, obj.Id, 12, cancellationToken);
        var lockInfo = info?.FirstOrDefault() as GetInfoAboutVersionMode12OutputDto;
        return new TechCheckout(new TechCheckoutDto
        {
            Id = id,
            Description = obj.Name,
            CreationDate = lockInfo?.Date ?? DateTime.Now,
            ObjectId = obj.Id
        }, _Repository);
    }

    private TechCheckout Register(TechCheckout checkout)
    {
        _Created[checkout.Id] = checkout;
        _Repository.OnDataChanged(new TechDataChangedEventArgs(new ServerMessageDto(checkout.Id, ServerMessageType.CheckoutCreated, checkout.ToDto())));
        return checkout;
    }

    #region ITechCheckoutsSource

    async Task<ITechCheckout> ITechCheckoutsSource.Create(ITechObject obj, CancellationToken cancellationToken) => await Create(obj, cancellationToken);

    async Task<ITechCheckout> ITechCheckoutsSource.Create(CancellationToken cancellationToken) => await Create(cancellationToken);

    async Task<IReadOnlyList<ITechCheckout>> ITechCheckoutsSource.GetAll(CancellationToken cancellationToken) => await GetAll(cancellationToken);

    async Task<ITechCheckout> ITechCheckoutsSource.GetById(int id, CancellationToken cancellationToken) => await GetById(id, cancellationToken);

    async Task<ITechCheckout> ITechCheckoutsSource.GetByObjectId(int objId, CancellationToken cancellationToken) => await GetByObjectId(objId, cancellationToken);

    #endregion
}
