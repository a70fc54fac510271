/*
 * Holds the variative technology options of an object type attribute as two parts, prototype and
 * variant, each built from its part of the dto. ToDto rebuilds the combined dto by asking each
 * part for its own dto.
 */
namespace Welletec.Vertical.Core
{
    public class TechObjectTypeAttributeVariativeTechnologyOptions : ITechObjectTypeAttributeVariativeTechnologyOptions
    {
        public TechObjectTypeAttributeVariativeTechnologyOptions(TechObjectTypeAttributeVariativeTechnologyOptionsDto data)
        {
            // The variant part reads CanChange from its dto, so a null data.Variant throws here;
            // the prototype part reads nothing from its dto.
            Prototype = new TechObjectTypeAttributeVariativeTechnologyPrototypeOptions(data.Prototype);
            Variant = new TechObjectTypeAttributeVariativeTechnologyVariantOptions(data.Variant);
        }

        #region Public properties

        public ITechObjectTypeAttributeVariativeTechnologyPrototypeOptions Prototype { get; }

        public ITechObjectTypeAttributeVariativeTechnologyVariantOptions Variant { get; }

        #endregion Public properties

        #region Public methods

        /// <summary>
        /// A new dto is built on each call from the children's current dtos.
        /// </summary>
        public TechObjectTypeAttributeVariativeTechnologyOptionsDto ToDto()
        {
            return new()
            {
                Prototype = Prototype.ToDto(),
                Variant = Variant.ToDto()
            };
        }

        #endregion Public methods
    }
}
