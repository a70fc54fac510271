namespace Welletec.Vertical.Core.IO
{
    /// <summary>
    /// Версии формата хранения модели: с какой версии в файлах есть каждое поле или раздел.
    /// Current – версия, которую пишет ZipFileReaderWriter; в ней есть всё.
    /// </summary>
    internal static class StorageVersions
    {
        public const int ExternalIds = 1;
        public const int Aliases = 2;
        public const int IsTypeVersionedMarker = 3;
        public const int IsStructuralObjectsTypesLink = 4;
        public const int IsOrderedTypesLink = 5;
        public const int GroupItems = 6;
        public const int Constants = 7;
        public const int Numerators = 8;
        public const int NumeratorDescription = 9;
        public const int GlobalFunctions = 10;
        public const int ObjectsTypesLinkMarkers = 11;
        public const int BaseUnits = 12;
        public const int PolinomBinding = 13;
        public const int RolesGuid = 14;
        public const int Current = RolesGuid;
    }
}
