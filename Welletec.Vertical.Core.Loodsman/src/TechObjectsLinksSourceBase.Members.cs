namespace Welletec.Vertical.Core.Loodsman
{
	internal abstract partial class TechObjectsLinksSourceBase
	{
		/// <summary>
		/// Связи объекта в заданном направлении.
		/// </summary>
		public abstract Task<IReadOnlyList<ITechObjectsLink>> GetObjectLinks(ITechObject techObject, TechObjectsTypesLinkDirection direction,
			CancellationToken cancellationToken);

		/// <summary>
		/// Связи между двумя объектами в заданном направлении.
		/// </summary>
		public abstract Task<IReadOnlyList<ITechObjectsLink>> GetObjectsLinks(ITechObject object1, ITechObject object2,
			TechObjectsTypesLinkDirection direction, CancellationToken cancellationToken);

		/// <summary>
		/// Связи объектов с заданными типами связей.
		/// </summary>
		public abstract Task<IReadOnlyList<ITechObjectsLink>> Find(List<ITechObject> objects, IEnumerable<string> linkNames,
			TechObjectsTypesLinkDirection direction, CancellationToken cancellationToken);

		/// <summary>
		/// Связи объекта с заданным типом связи и, если задан, типом связанных объектов.
		/// </summary>
		public abstract Task<IReadOnlyList<ITechObjectsLink>> Find(ITechObject techObject, string linkName, string? linkedObjectsTypeNameFilter,
			TechObjectsTypesLinkDirection direction, CancellationToken cancellationToken);

		/// <summary>
		/// Есть ли у объекта связи с заданным типом связи.
		/// </summary>
		public abstract Task<bool> Any(ITechObject techObject, string linkName, TechObjectsTypesLinkDirection direction,
			CancellationToken cancellationToken);

		/// <summary>
		/// Есть ли у объекта связи с заданным типом связи и типом связанных объектов.
		/// </summary>
		public abstract Task<bool> Any(ITechObject techObject, string linkName, TechObjectsTypesLinkDirection direction, string? typeName,
			CancellationToken cancellationToken);

		/// <summary>
		/// Пути от одного объекта к другому.
		/// </summary>
		public abstract Task<IReadOnlyList<TechObjectFindPathResult>> FindObjectsPath(int objectId1, int objectId2, CancellationToken cancellationToken);

		/// <summary>
		/// Все связи состава объекта на всех уровнях.
		/// </summary>
		public abstract Task<IReadOnlyList<ITechObjectsLink>> GetAllRecursive(ITechObject techObject, CancellationToken cancellationToken);

		/// <summary>
		/// Путь связей от корневого объекта до связи.
		/// </summary>
		public abstract Task<IReadOnlyList<ITechObjectsLink>> FindLinksPath(int rootObjectId, ITechObjectsLink link, CancellationToken cancellationToken);

		/// <summary>
		/// Все пути связей от одного объекта к другому.
		/// </summary>
		public abstract Task<IReadOnlyList<IReadOnlyList<ITechObjectsLink>>> FindAllLinksPaths(int objectId1, int objectId2,
			CancellationToken cancellationToken);
	}
}
