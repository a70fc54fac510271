/*
 * Prototype options for an object type hold one CanCreate flag. The class is internal, but it is
 * created by the public combined options and reached through its interface.
 */
namespace Welletec.Vertical.Core
{
    internal class TechObjectTypeVariativeTechnologyPrototypeOptions : ITechObjectTypeVariativeTechnologyPrototypeOptions
    {
        public TechObjectTypeVariativeTechnologyPrototypeOptions(TechObjectTypeVariativeTechnologyPrototypeOptionsDto data)
        {
            CanCreate = data.CanCreate;
        }

        #region Public properties

        public bool CanCreate { get; }

        #endregion Public properties

        #region Public methods

        public TechObjectTypeVariativeTechnologyPrototypeOptionsDto ToDto()
        {
            // A new dto is returned on each call, so changes to it do not reach this object.
            var dto = new TechObjectTypeVariativeTechnologyPrototypeOptionsDto()
            {
                CanCreate = CanCreate
            };
            return dto;
        }

        #endregion Public methods
    }
}
