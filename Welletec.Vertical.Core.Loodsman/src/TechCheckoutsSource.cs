using Welletec.Vertical.Loodsman;

namespace Welletec.Vertical.Core.Loodsman;

/// <summary>
/// Checkouts of the PLM, read from it by name (the id as text); every object version carries the id of its checkout.
/// </summary>
internal class TechCheckoutsSource : ITechCheckoutsSource
{
    private readonly TechDataRepository _Repository;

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
        return Register((await GetById(int.Parse(name), cancellationToken))!);
    }

    /// <inheritdoc cref="ITechCheckoutsSource.Create(CancellationToken)"/>
    public async Task<TechCheckout> Create(CancellationToken cancellationToken)
    {
        // Empty names make an empty checkout.
        var name = await _Repository.LoodsmanClient.CheckOut.CheckOutAsync(string.Empty, string.Empty, string.Empty, null, cancellationToken);
        return Register((await GetById(int.Parse(name), cancellationToken))!);
    }

    /// <inheritdoc cref="ITechCheckoutsSource.GetAll"/>
    public async Task<IReadOnlyList<TechCheckout>> GetAll(CancellationToken cancellationToken)
    {
        var checkouts = await _Repository.LoodsmanClient.CheckOut.GetCheckOutsAsync(cancellationToken);
        return checkouts.Select(FromInfo).ToList();
    }

    /// <inheritdoc cref="ITechCheckoutsSource.GetById"/>
    public async Task<TechCheckout?> GetById(int id, CancellationToken cancellationToken)
    {
        if (id <= 0)
        {
            return null;
        }

        try
        {
            return FromInfo(await _Repository.LoodsmanClient.CheckOut.GetCheckOutInfoAsync(id.ToString(), string.Empty, cancellationToken));
        }
        catch (LoodsmanClientException exception) when (exception.StatusCode == 404)
        {
            return null;
        }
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

        return await GetById(obj.CheckoutId, cancellationToken);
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
    /// The checkout as the PLM gives it; its name is its id as text.
    /// </summary>
    private TechCheckout FromInfo(CheckOutInfoOutputDto info)
    {
        return new TechCheckout(new TechCheckoutDto
        {
            Id = int.Parse(info.Name),
            Description = info.Description,
            CreationDate = info.Date,
            ObjectId = info.ObjectId
        }, _Repository);
    }

    private TechCheckout Register(TechCheckout checkout)
    {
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
