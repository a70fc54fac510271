/*
 * Variant options for an object type hold three independent flags: CanCreate, CanChange and
 * CanChangeSource. They are copied from the dto and written back unchanged by ToDto.
 */
namespace Welletec.Vertical.Core
{
    public class TechObjectTypeVariativeTechnologyVariantOptions : ITechObjectTypeVariativeTechnologyVariantOptions
    {
        public TechObjectTypeVariativeTechnologyVariantOptions(TechObjectTypeVariativeTechnologyVariantOptionsDto data)
        {
            // No flag is derived from another, so a dto with CanCreate false and CanChange true
            // keeps that combination after a round trip.
            CanCreate = data.CanCreate;
            CanChange = data.CanChange;
            CanChangeSource = data.CanChangeSource;
        }

        #region Public properties

        public bool CanCreate { get; }

        public bool CanChange { get; }

        public bool CanChangeSource { get; }

        #endregion Public properties

        #region Public methods

        public TechObjectTypeVariativeTechnologyVariantOptionsDto ToDto()
        {
            return new()
            {
                CanCreate = CanCreate,
                CanChange = CanChange,
                CanChangeSource = CanChangeSource,
            };
        }

        #endregion Public methods
    }
}
