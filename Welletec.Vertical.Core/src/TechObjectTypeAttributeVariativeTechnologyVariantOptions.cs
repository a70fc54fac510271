/*
 * Variant options for an object type attribute hold a single CanChange flag, copied from the dto
 * and written back unchanged by ToDto.
 */
namespace Welletec.Vertical.Core
{
    public class TechObjectTypeAttributeVariativeTechnologyVariantOptions : ITechObjectTypeAttributeVariativeTechnologyVariantOptions
    {
        public TechObjectTypeAttributeVariativeTechnologyVariantOptions(TechObjectTypeAttributeVariativeTechnologyVariantOptionsDto data)
        {
            // The dto argument is read directly, so a null dto throws a NullReferenceException.
            CanChange = data.CanChange;
        }

        #region Public properties

        public bool CanChange { get; }

        #endregion Public properties

        #region Public methods

        public TechObjectTypeAttributeVariativeTechnologyVariantOptionsDto ToDto()
        {
            return new()
            {
                CanChange = CanChange
            };
        }

        #endregion Public methods
    }
}
