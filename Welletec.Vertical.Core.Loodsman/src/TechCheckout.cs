using Welletec.Vertical.Loodsman;

namespace Welletec.Vertical.Core.Loodsman;

/// <summary>
/// A checkout of the PLM; its name in the PLM is its id as text.
/// </summary>
internal class TechCheckout : ITechCheckout
{
    private readonly TechDataRepository _Repository;

    public TechCheckout(TechCheckoutDto data, TechDataRepository repository)
    {
        _Repository = repository;
        Id = data.Id;
        Description = data.Description;
        CreationDate = data.CreationDate;
        ObjectId = data.ObjectId;
    }

    /// <inheritdoc />
    public int Id { get; }

    /// <inheritdoc />
    public string Description { get; private set; }

    /// <inheritdoc />
    public DateTime CreationDate { get; }

    /// <inheritdoc />
    public int ObjectId { get; }

    /// <summary>
    /// Name of the checkout in the PLM.
    /// </summary>
    private string Name => Id.ToString();

    /// <inheritdoc />
    public async Task Connect(CancellationToken cancellationToken)
    {
        await _Repository.LoodsmanClient.CheckOut.ConnectToCheckOutAsync(Name, string.Empty, cancellationToken);
        _Repository.Checkouts.SetCurrentId(Id);
    }

    /// <inheritdoc />
    public Task Disconnect(CancellationToken cancellationToken)
    {
        // The PLM client has no call to leave a checkout: the session only stops taking it as current.
        _Repository.Checkouts.OnDisconnected(this);
        return Task.CompletedTask;
    }

    /// <inheritdoc />
    public Task SaveChanges(CancellationToken cancellationToken)
    {
        // Every change is sent to the PLM as it is made and the PLM client has no separate save
        // call, so saving only tells the checkout's clients.
        _Repository.OnDataChanged(new TechDataChangedEventArgs(new ServerMessageDto(Id, ServerMessageType.CheckoutSaved, ToDto())));
        return Task.CompletedTask;
    }

    /// <inheritdoc />
    public async Task ApplyChanges(CancellationToken cancellationToken)
    {
        // Check-in writes the checkout's changes to the database and frees its objects.
        await End(true, cancellationToken);
        _Repository.OnDataChanged(new TechDataChangedEventArgs(new ServerMessageDto(Id, ServerMessageType.CheckoutSavedReturned, ToDto())));
    }

    /// <inheritdoc />
    public async Task RejectChanges(CancellationToken cancellationToken)
    {
        await End(false, cancellationToken);
        _Repository.OnDataChanged(new TechDataChangedEventArgs(new ServerMessageDto(Id, ServerMessageType.CheckoutRejected, ToDto())));
    }

    /// <inheritdoc />
    public async Task AddObject(int objectId, CancellationToken cancellationToken)
    {
        var obj = await _Repository.Objects.GetById(objectId, cancellationToken);
        if (obj?.CheckoutId == Id)
        {
            return;
        }

        if (obj?.CheckoutId > 0)
        {
            throw new InvalidOperationException(string.Format(Resources.ObjectIsAlreadyLockedInCheckout, obj.CheckoutId));
        }

        await _Repository.LoodsmanClient.CheckOut.AddToCheckOutAsync(Name, obj!.Type.Name, obj.Name, obj.Version, cancellationToken);
    }

    /// <inheritdoc />
    public async Task Rename(string name, CancellationToken cancellationToken)
    {
        await _Repository.LoodsmanClient.CheckOut.RenameCheckOutAsync(Name, name, cancellationToken);
        Description = name;
    }

    /// <inheritdoc />
    public TechCheckoutDto ToDto()
    {
        return new TechCheckoutDto
        {
            Id = Id,
            Description = Description,
            CreationDate = CreationDate,
            ObjectId = ObjectId
        };
    }

    /// <summary>
    /// Ends the checkout in the PLM: checked in (apply) or cancelled.
    /// </summary>
    private async Task End(bool apply, CancellationToken cancellationToken)
    {
        var body = new CheckOutInDbInputDto
        {
            CheckOutName = Name,
            DbName = string.Empty
        };
        await (apply ? _Repository.LoodsmanClient.CheckOut.CheckInAsync(body, cancellationToken) : _Repository.LoodsmanClient.CheckOut.CancelCheckOut2Async(body, cancellationToken));
        _Repository.Checkouts.OnDisconnected(this);
    }
}
