/*
 * Prototype options for an object type attribute carry no values. The constructor keeps nothing
 * from its dto, and ToDto returns a fresh dto with default contents.
 */
namespace Welletec.Vertical.Core
{
    public class TechObjectTypeAttributeVariativeTechnologyPrototypeOptions : ITechObjectTypeAttributeVariativeTechnologyPrototypeOptions
    {
        public TechObjectTypeAttributeVariativeTechnologyPrototypeOptions(TechObjectTypeAttributeVariativeTechnologyPrototypeOptionsDto data)
        {
        }

        #region Public methods

        public TechObjectTypeAttributeVariativeTechnologyPrototypeOptionsDto ToDto()
        {
            // Because no state is kept, a round trip through this class gives a default dto
            // whatever came in.
            return new();
        }

        #endregion Public methods
    }
}
