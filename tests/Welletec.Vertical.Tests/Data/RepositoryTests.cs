using Welletec.Vertical.Core;
using Welletec.Vertical.Core.DataModels;
using Welletec.Vertical.Core.Implementations;
using Welletec.Vertical.Core.Loodsman;
using Welletec.Vertical.Core.Scripting;
using Xunit;

namespace Welletec.Vertical.Tests.Data;

/// <summary>
/// The data layer over the PLM: a repository opened through the factory on the stand-in PLM server.
/// </summary>
[Collection(nameof(StandIn))]
public class RepositoryTests(StandIn standIn)
{
    /// <summary>
    /// A model of two object types of the stand-in's seed, bound to them by their PLM ids.
    /// </summary>
    internal static ITechModel TwoTypesModel()
    {
        var model = new TechModelDto();
        model.States.Add(new TechStateTypeDto { Id = 1, ExternalId = 1, Name = "Проектирование" });
        model.Links.Add(new TechLinkTypeDto { Id = 2, ExternalId = 200, Name = "Состоит из ...", ReverseName = "Входит в ..." });
        model.Types.Add(new TechObjectTypeDto { Id = 3, ExternalId = 104, Name = "Сборочная единица", IsVersioned = true });
        model.Types.Add(new TechObjectTypeDto { Id = 4, ExternalId = 103, Name = "Деталь", IsVersioned = true });
        model.TypesLinks.Add(new TechObjectsTypesLinkDto { ObjectTypeId1 = 3, ObjectTypeId2 = 4, LinkTypeId = 2, Direction = TechObjectsTypesLinkDirection.Direct, IsStructural = true });
        model.Assembly = CsScriptBuilder.Build(model).Assembly;
        return TechModelFactory.Load(model);
    }

    [Fact]
    public async Task ObjectAndChildAreCreatedAndReadBack()
    {
        ITechModel model = TwoTypesModel();
        // No polynomClient is given, and the data context and user info are empty DTOs.
        ITechDataRepository repository = TechDataRepositoryFactory.Open(await standIn.Plm("ivanov"), polynomClient: null, model, new TechDataContextDto(), new TechUserInfoDto());

        ITechObject assembly = await repository.Objects.Create(model.ObjectsTypes.GetByName("Сборочная единица"), "ВТ.900.000", default);
        ITechObject part = await repository.Objects.Create(model.ObjectsTypes.GetByName("Деталь"), "ВТ.900.001", default);
        ITechObjectsLink link = await assembly.Links.Create(part, model.LinksTypes.GetByName("Состоит из ..."), default);

        Assert.Equal("ВТ.900.000", (await repository.Objects.GetById(assembly.Id, default)).Name);
        // The assembly's direct links give exactly the link created above, with the part as
        // Object2.
        ITechObjectsLink read = Assert.Single(await repository.ObjectsLinks.GetObjectLinks(assembly, TechObjectsTypesLinkDirection.Direct, default));
        Assert.Equal(link.Id, read.Id);
        Assert.Equal("ВТ.900.001", read.Object2.Name);
        Assert.Equal("Деталь", read.Object2.Type.Name);
    }

    [Fact]
    public async Task DuplicateObjectIsRefused()
    {
        ITechModel model = TwoTypesModel();
        ITechDataRepository repository = TechDataRepositoryFactory.Open(await standIn.Plm("ivanov"), polynomClient: null, model, new TechDataContextDto(), new TechUserInfoDto());
        ITechObjectType type = model.ObjectsTypes.GetByName("Деталь");
        // The StandIn fixture is shared by the collection, so objects stay between tests. Using
        // the 901 names, apart from the 900 ones of the first test, keeps the two tests from
        // colliding.
        await repository.Objects.Create(type, "ВТ.901.001", default);

        // A second object of the same type and name throws InvalidOperationException.
        await Assert.ThrowsAsync<InvalidOperationException>(() => repository.Objects.Create(type, "ВТ.901.001", default));
    }
}
