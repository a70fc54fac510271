/*
 * Keeps a fixed, in-memory list of attribute wrappers for one link, built once from the source
 * attributes in the constructor. Every lookup filters that list and returns a completed task
 * without calling the source again. External data filling is answered with an empty result.
 */
using Welletec.Vertical.Core;

namespace Welletec.Vertical.Reports.Builder
{
    internal class TechObjectsLinkAttributesSourceFake : ITechObjectsLinkAttributesSource
    {
        private readonly List<TechObjectsLinkAttributeFake> _Attributes;


        public TechObjectsLinkAttributesSourceFake(ITechObjectsLink link, IReadOnlyList<ITechObjectsLinkAttribute> attributes)
        {
            // Each wrapper is given the passed link, so its Link property points to the wrapping
            // link rather than to the original.
            _Attributes = attributes.Select(item => new TechObjectsLinkAttributeFake(item, link)).ToList();
        }


        public Task<ITechObjectsLinkAttribute?> GetByName(string name, CancellationToken cancellationToken)
        {
            // Case-sensitive exact name match; when several attributes share a name the first in
            // source order wins, and none gives null.
            return Task.FromResult((ITechObjectsLinkAttribute?)_Attributes.FirstOrDefault(item => item.ObjectsTypesLinkAttribute.AttributeType.Name == name));
        }

        public Task<ITechObjectsLinkAttribute?> GetByType(ITechAttributeType type, CancellationToken cancellationToken)
        {
            // Compares types by reference, since == on an interface type is reference equality, so
            // an equal but distinct type object finds nothing.
            return Task.FromResult((ITechObjectsLinkAttribute?)_Attributes.FirstOrDefault(item => item.ObjectsTypesLinkAttribute.AttributeType == type));
        }

        public Task<IReadOnlyList<ITechObjectsLinkAttribute>> GetAll(CancellationToken cancellationToken)
        {
            // Returns the internal list itself through the read-only interface, not a snapshot.
            return Task.FromResult((IReadOnlyList<ITechObjectsLinkAttribute>)_Attributes);
        }

        public Task<IReadOnlyList<ITechObjectsLinkAttribute>> GetByNames(ICollection<string> attributesNames, CancellationToken cancellationToken)
        {
            // Results keep the list's order, not the order of attributesNames, and a name given
            // twice does not duplicate its attribute.
            return Task.FromResult((IReadOnlyList<ITechObjectsLinkAttribute>)_Attributes.Where(item => attributesNames.Contains(item.ObjectsTypesLinkAttribute.AttributeType.Name)).ToList());
        }

        #region Внешние данные

        public Task<IReadOnlyList<TechObjectLinkAttributeFillExternalDataResultDto>> FillExternalData(ICollection<string> attributesNames, string location, CancellationToken cancellationToken)
        {
            // No data is fetched or written; the result is always empty regardless of the names or
            // location given.
            return Task.FromResult((IReadOnlyList<TechObjectLinkAttributeFillExternalDataResultDto>)Array.Empty<TechObjectLinkAttributeFillExternalDataResultDto>());
        }

        #endregion
    }
}
