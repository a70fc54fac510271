/*
 * Wraps a technology link so that both its ends are TechObjectFake objects and its attributes are
 * editable in-memory copies. Everything else, including type checks, entries, order and quantity,
 * is forwarded to the source link. The constructor loads the source attributes synchronously and
 * hands them, with this wrapper, to TechObjectsLinkAttributesSourceFake.
 */
using Welletec.Vertical.Core;

namespace Welletec.Vertical.Reports.Builder
{
    internal class TechObjectsLinkFake : ITechObjectsLink
    {
        private readonly ITechObjectsLink _Source;

        public TechObjectsLinkFake(ITechObjectsLink source, TechObjectFake object1, TechObjectFake object2)
        {
            _Source = source;

            Object1 = object1;
            Object2 = object2;
            // Blocks the calling thread until the source attributes are loaded; passing this makes
            // each attribute wrapper point back to this link.
            Attributes = new TechObjectsLinkAttributesSourceFake(this, _Source.Attributes.GetAll(CancellationToken.None).GetAwaiter().GetResult());
        }

        public ITechObjectsTypesLink ObjectsTypesLink => _Source.ObjectsTypesLink;

        public int Id => _Source.Id;

        /// <summary>
        /// Settable, so an end can be swapped for another wrapped object after construction; the
        /// explicit interface member below exposes whichever object is current.
        /// </summary>
        public TechObjectFake Object1 { get; set; }
        ITechObject ITechObjectsLink.Object1 => Object1;

        public TechObjectFake Object2 { get; set; }
        ITechObject ITechObjectsLink.Object2 => Object2;

        public bool IsExternal => _Source.IsExternal;

        public double? Quantity => _Source.Quantity;

        public int? Order => _Source.Order;

        public ITechObjectsLinkAttributesSource Attributes { get; }

        /// <summary>
        /// Entries are not wrapped and reflect the source link directly.
        /// </summary>
        public ITechObjectLinkEntriesSource Entries => _Source.Entries;

        public TechObjectsLinkDto ToDto()
        {
            // Built by the source, so the DTO shows neither replaced ends nor attribute values
            // changed through the Attributes held here.
            return _Source.ToDto();
        }

        public bool IsInstanceOf(string typeName)
        {
            return _Source.IsInstanceOf(typeName);
        }

        public bool IsInstanceOf(ITechLinkType type)
        {
            return _Source.IsInstanceOf(type);
        }

        public bool IsInstanceOfAny(IEnumerable<string> typeNames)
        {
            return _Source.IsInstanceOfAny(typeNames);
        }

        public bool IsInstanceOfAny(IEnumerable<ITechLinkType> types)
        {
            return _Source.IsInstanceOfAny(types);
        }

        public Task CopyAttributesValues(List<ITechObjectsLinkAttribute> attributes, CancellationToken cancellationToken)
        {
            // Forwarded to the source link, not to the attribute copies held in Attributes.
            return _Source.CopyAttributesValues(attributes, cancellationToken);
        }

        public Task<bool> CanCreateCopy(CancellationToken cancellationToken)
        {
            return _Source.CanCreateCopy(cancellationToken);
        }

        public Task ChangeOrder(int? order, CancellationToken cancellationToken)
        {
            return _Source.ChangeOrder(order, cancellationToken);
        }

        public Task ChangeQuantity(double minValue, double maxValue, CancellationToken cancellationToken)
        {
            return _Source.ChangeQuantity(minValue, maxValue, cancellationToken);
        }
    }
}
