/*
 * Builds a small technical model in memory and compiles its two script functions with
 * CsScriptBuilder. The compiled assembly is put on the model, which is written with
 * TechModelBinarySerializer, read back, and turned into an ITechModel by TechModelFactory.Load.
 * The first test checks lookups by id and name, type derivation, link and state pairings, the
 * numerator match and running both functions. The other tests give one stage a bad input each: a
 * script that fails to compile, a call with too few arguments, a model never compiled, an archive
 * lacking config.xml, and one whose storage version is raised.
 */
using System.IO.Compression;
using System.Text;
using Welletec.ComplexValues;
using Welletec.Vertical.Core;
using Welletec.Vertical.Core.DataModels;
using Welletec.Vertical.Core.Implementations;
using Welletec.Vertical.Core.Scripting;
using Xunit;

namespace Welletec.Vertical.Tests.Core;

/// <summary>
/// The model path the server relies on: script functions compiled, the model written in the binary format,
/// read back and loaded into an ITechModel whose functions run through the script engine.
/// </summary>
public class TechModelTests
{
    /// <summary>
    /// Type 11 derives from type 10 through BaseId and alone carries attribute 2. The numerator has
    /// ParentId 10. Sum takes one int argument and Greeting takes none; the tests below rely on
    /// these facts.
    /// </summary>
    internal static TechModelDto MakeModel()
    {
        var model = new TechModelDto();
        model.Attributes.Add(new TechAttributeTypeDto { Id = 1, Name = "Обозначение", ValueType = ComplexValueType.String });
        model.Attributes.Add(new TechAttributeTypeDto { Id = 2, Name = "Масса", ValueType = ComplexValueType.Double });
        model.Links.Add(new TechLinkTypeDto { Id = 20, Name = "Состоит из", ReverseName = "Входит в" });
        model.Types.Add(new TechObjectTypeDto { Id = 10, Name = "Сборка", IsVersioned = true });
        var part = new TechObjectTypeDto { Id = 11, Name = "Деталь", BaseId = 10 };
        part.Attributes.Add(new TechObjectTypeAttributeDto { AttributeTypeId = 2 });
        model.Types.Add(part);
        model.TypesLinks.Add(new TechObjectsTypesLinkDto { ObjectTypeId1 = 10, ObjectTypeId2 = 11, LinkTypeId = 20, Direction = TechObjectsTypesLinkDirection.Direct });
        model.States.Add(new TechStateTypeDto { Id = 30, Name = "В работе" });
        model.States.Add(new TechStateTypeDto { Id = 31, Name = "Утверждён" });
        model.TypesStates.Add(new TechObjectTypeStateDto { Id = 40, ObjectTypeId = 11, StateTypeId = 31 });
        model.Numerators.Add(new TechNumeratorDto { Id = 50, ParentId = 10, Name = "Позиции", Start = 1, Step = 5, Length = 3 });
        var sum = new TechScriptFunctionDto { Id = 60, Name = "Sum", ReturnType = "int", Body = "return Enumerable.Range(1, n).Sum();" };
        sum.Arguments.Add(new TechScriptFunctionArgumentDto { Name = "n", TypeName = "int" });
        model.Functions.Add(sum);
        model.Functions.Add(new TechScriptFunctionDto { Id = 61, Name = "Greeting", ReturnType = "string", Body = "return \"Hello, \" + DateTime.MinValue.Year;" });
        return model;
    }

    /// <summary>
    /// The compiled assembly is set on the model before Serialize, so it travels through the binary
    /// round trip into Load, which refuses a model without one. Errors are asserted empty first
    /// because a failed build gives a null Assembly.
    /// </summary>
    internal static ITechModel BuildAndLoad(TechModelDto model)
    {
        ScriptsBuildingResult built = CsScriptBuilder.Build(model);
        Assert.Empty(built.Errors);
        model.Assembly = built.Assembly;
        return TechModelFactory.Load(TechModelBinarySerializer.Deserialize(TechModelBinarySerializer.Serialize(model)));
    }

    [Fact]
    public async Task ModelIsBuiltStoredReadAndLoaded()
    {
        ITechModel model = BuildAndLoad(MakeModel());

        Assert.Equal("Деталь", model.ObjectsTypes.GetById(11).Name);
        Assert.Equal(11, model.ObjectsTypes.GetByName("Деталь").Id);
        Assert.True(model.ObjectsTypes.GetById(11).IsDerivedFrom(model.ObjectsTypes.GetById(10)));
        Assert.Equal(2, model.AttributesTypes.GetByName("Масса").Id);
        Assert.Equal("Входит в", model.LinksTypes.GetById(20).ReverseName);
        Assert.True(model.ObjectsTypesLinks.Contains(10, 11, 20, TechObjectsTypesLinkDirection.Direct));
        Assert.Equal(30, model.StatesTypes.GetByName("В работе").Id);
        Assert.True(model.ObjectsTypesStates.Contains(11, 31));
        Assert.Equal(50, model.Numerators.GetByName("Позиции").Id);
        // The model's only numerator (50) has ParentId 10, and type 11 derives from 10, so the one
        // suitable numerator can only be that one.
        Assert.Single(model.Numerators.GetSuitableNumerators(model.ObjectsTypes.GetById(11)));

        // Sum runs Enumerable.Range(1, n).Sum(); for n = 10 that is 1 + 2 + ... + 10 = 55.
        Assert.Equal(55, await model.Functions.GetByName("Sum").Execute(10));
        // DateTime.MinValue.Year is 1, so Greeting returns Hello, 1.
        Assert.Equal("Hello, 1", await model.Functions.GetById(61).Execute());
    }

    [Fact]
    public void CompileErrorComesBackAsErrorEntry()
    {
        var model = MakeModel();
        // The body uses an identifier declared nowhere, which C# reports as CS0103.
        model.Functions.Add(new TechScriptFunctionDto { Id = 62, Name = "Broken", ReturnType = "int", Body = "return missing;" });

        ScriptsBuildingResult built = CsScriptBuilder.Build(model);

        // One broken function leaves the whole build without an assembly. The single error names
        // that function, even though the other two functions are valid.
        Assert.Null(built.Assembly);
        ScriptCompilationLogEntry error = Assert.Single(built.Errors);
        Assert.Equal("Broken", error.FunctionName);
        Assert.Equal("CS0103", error.Code);
    }

    [Fact]
    public async Task GlobalFunctionRefusesWrongArgumentsCount()
    {
        ITechModel model = BuildAndLoad(MakeModel());

        // Sum declares one argument, so calling it with none throws InvalidOperationException.
        await Assert.ThrowsAsync<InvalidOperationException>(() => model.Functions.GetByName("Sum").Execute());
    }

    [Fact]
    public void ModelWithoutScriptsAssemblyIsRefused()
    {
        // MakeModel never sets Assembly, so loading it without CsScriptBuilder is refused with
        // ArgumentException.
        Assert.Throws<ArgumentException>(() => TechModelFactory.Load(MakeModel()));
    }

    [Fact]
    public void ArchiveWithoutConfigurationIsRefused()
    {
        using var stream = new MemoryStream();
        // leaveOpen is true, so the MemoryStream stays usable after the archive is disposed, which
        // is when the zip's central directory is written. The archive then holds markers.bin and
        // no config.xml.
        using (var archive = new ZipArchive(stream, ZipArchiveMode.Create, true))
        {
            archive.CreateEntry("markers.bin");
        }

        var error = Assert.Throws<FormatException>(() => TechModelBinarySerializer.Deserialize(stream.ToArray()));
        Assert.Equal(Resources.ConfigurationDataNotFound, error.Message);
    }

    [Fact]
    public void ModelOfNewerStorageVersionIsRefused()
    {
        var model = MakeModel();
        model.Assembly = CsScriptBuilder.Build(model).Assembly;
        using var stream = new MemoryStream();
        stream.Write(TechModelBinarySerializer.Serialize(model));
        using (var archive = new ZipArchive(stream, ZipArchiveMode.Update, true))
        {
            ZipArchiveEntry entry = archive.GetEntry("config.xml");
            string config;
            using (var reader = new StreamReader(entry.Open()))
            {
                config = reader.ReadToEnd();
            }

            // Deleting the entry and creating it again replaces its content as a whole.
            entry.Delete();
            // Setting the storage number to 1000 makes the stored data claim a newer storage
            // version than the reader accepts.
            config = System.Text.RegularExpressions.Regex.Replace(config, "<storage>\\d+</storage>", "<storage>1000</storage>");
            using var writer = new StreamWriter(archive.CreateEntry("config.xml").Open(), Encoding.Unicode);
            writer.Write(config);
        }

        // ToArray runs after the archive's disposal has written the replaced entry back into the
        // stream.
        var error = Assert.Throws<FormatException>(() => TechModelBinarySerializer.Deserialize(stream.ToArray()));
        Assert.Equal(Resources.DataStorageVersionGreaterThanCurrentVersion, error.Message);
    }
}
