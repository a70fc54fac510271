/*
 * Holds the variative technology options of an object type as a prototype part and a variant part,
 * each built from its part of the dto. ToDto combines the children's dtos into a new dto.
 */
namespace Welletec.Vertical.Core
{
    public class TechObjectTypeVariativeTechnologyOptions : ITechObjectTypeVariativeTechnologyOptions
    {
        public TechObjectTypeVariativeTechnologyOptions(TechObjectTypeVariativeTechnologyOptionsDto data) 
        {
            // Both child constructors read flags from their dto, so a null data.Prototype or
            // data.Variant throws a NullReferenceException.
            Prototype = new TechObjectTypeVariativeTechnologyPrototypeOptions(data.Prototype);
            Variant = new TechObjectTypeVariativeTechnologyVariantOptions(data.Variant);
        }

        #region Public properties

        public ITechObjectTypeVariativeTechnologyPrototypeOptions Prototype { get; }

        public ITechObjectTypeVariativeTechnologyVariantOptions Variant { get; }

        #endregion Public properties

        #region Public methods

        public TechObjectTypeVariativeTechnologyOptionsDto ToDto()
        {
            return new()
            {
                Prototype = Prototype.ToDto(),
                Variant = Variant.ToDto(),
            };
        }

        #endregion Public methods
    }
}
