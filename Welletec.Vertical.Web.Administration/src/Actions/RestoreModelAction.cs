/*
 * Restores a technical model from a JSON file on disk into the profile storage of the database
 * configuration named by the session product matched by Globals.LoodsmanId. Process reads and
 * checks the file and compiles its scripts when no assembly is present. It then reads the session,
 * opens the application profile and keeps the currently stored model. Next it writes the new
 * model, runs ImportModelAction, reloads the stored model and raises TechModelSaved. If any step
 * throws, the previously stored model is written back and the error is rethrown wrapped.
 */
using System.IO;
using System.Text.Json;
using Welletec.Vertical.Core;
using Welletec.Vertical.Core.DataModels;
using Welletec.Vertical.Core.Implementations;
using Welletec.Vertical.Core.Scripting;
using Welletec.Vertical.Web.Administration.Helpers;
using Welletec.Common.Web;
using Welletec.Common.Web.Client;
using Welletec.Common.Web.DataModels;
using Welletec.Common.Web.Profiles;

namespace Welletec.Vertical.Web.Administration.Actions;
using Resources = Welletec.Vertical.Web.Administration;

/// <summary>
/// Implements ITechModelSavedNotifier through the TechModelSaved event, which is raised only after
/// a restore whose reloaded model is not null.
/// </summary>
internal class RestoreModelAction : ActionBase, ITechModelSavedNotifier
{
    /// <summary>
    /// Relative to the process working directory; the model file is expected at
    /// RestoreFiles/Model/Model.json under it.
    /// </summary>
    private readonly string _FilePath;

    public RestoreModelAction()
        : base()
    {
        _FilePath = "./RestoreFiles";
        Id = Guid.Parse("3F8A6B1E-4C7E-4D52-9F04-5ED0E3C315A7");
        Group = new RestoreActionGroup();
    }

    /// <summary>
    /// Carries the database configuration name and the model built by TechModelFactory.Load from
    /// the reloaded DTO.
    /// </summary>
    public event Action<TechModelSaveEventArgs>? TechModelSaved;
    /// <summary>
    /// Идентификатор шага настройки.
    /// </summary>
    public override Guid Id { get; }
    /// <summary>
    /// Заголовок шага настройки.
    /// </summary>
    public override string Name => Resources.Resources.RestoreModelAction;

    public override IActionGroup Group { get; }

    protected override async Task Process(CancellationToken cancellationToken)
    {
        ActionStep currentStep = AddStep(Resources.Resources.DownloadModelFromFile);
        // These three are declared outside the try so the catch block can decide whether a
        // rollback of the stored model is possible.
        TechModelDto? installedTechModel = null;
        Profile? profile = null;
        ProductsKitProductDto? loosmanProduct = null;
        try
        {
            string fileName = Path.Combine(_FilePath, "Model", "Model.json");
            if (!File.Exists(fileName))
            {
                throw new FileNotFoundException(Resources.Resources.DistributiveModelFileNotFound);
            }
            // Opened for asynchronous reads with a 4096-byte buffer and read sharing, so other
            // readers are not blocked.
            await using FileStream fileStream = new(fileName, FileMode.Open, FileAccess.Read,
                FileShare.Read, 4096, true);
            using var streamReader = new StreamReader(fileStream);
            string json = await streamReader.ReadToEndAsync(cancellationToken);
            TechModelDto? data = JsonSerializer.Deserialize<TechModelDto>(json);
            if (data is null)
            {
                throw new InvalidDataException(Resources.Resources.CantReadDistributiveModelFile);
            }
            // The file version must compare equal, with a result of 0, to a freshly constructed
            // TechVersionInfoDto; any other result aborts before anything is written.
            if (!VersionsComparer.CompareVersions(
                    data.Version, new TechVersionInfoDto()).Equals(0))
            {
                throw new InvalidDataException(
                    Resources.Resources.ModelFileVersionAndCurrentVersionAreDifferent);
            }
            // A model without a compiled assembly is built from its scripts here; any build error
            // aborts the restore before storage is touched.
            if (data.Assembly is null)
            {
                ScriptsBuildingResult res = CsScriptBuilder.Build(data);
                if(res.Errors.Any())
                    throw new ScriptCompilationException(res.Errors);
                data.Assembly = res.Assembly;
            }
            currentStep.State = TechProcessState.Completed;
            currentStep = AddStep(Resources.Resources.ReceiveingSessionInfo);
            UserSessionDto? session = await
                SessionHelper.GetSessionDescriptionAsync(Context, cancellationToken);
            // The null-conditional chain makes a missing session, products kit or product list end
            // in the same CantGetSessionInfo error.
            loosmanProduct = session?.ProductsKit?.Products?.FirstOrDefault(item => 
                item.Id == Globals.LoodsmanId);
            if (loosmanProduct is null)
            {
                throw new InvalidDataException(Resources.Resources.CantGetSessionInfo);
            }
            if (string.IsNullOrEmpty(loosmanProduct.WebServer?.RemoteAddress))
            {
                throw new InvalidOperationException(Resources.Resources.LoodsmanAddressIsEmpty);
            }
            if(string.IsNullOrEmpty(loosmanProduct.Database?.Configuration))
            {
                throw new InvalidOperationException(Resources.Resources.DatabaseDoesntExists);
            }
            currentStep.State = TechProcessState.Completed;
            var httpClient = Context.CreateHttpClient(cancellationToken);
            var client = new ProfilesClient(httpClient);
            profile = await Profile.OpenAsync(client, VerticalEnvironment.ApplicationId, 
                cancellationToken: cancellationToken);
            if (profile is null)
            {
                throw new InvalidDataException(Resources.Resources.CantRestoreSettings);
            }
            // Snapshot of the model stored before overwriting, used by the catch block to roll
            // back.
            installedTechModel = await 
                LoadAsync(profile, loosmanProduct.Database.Configuration, cancellationToken);
            // Writes the new model under [configuration, "Models", "Default"] before the import
            // action starts.
            await AddModelAsync(profile, loosmanProduct.Database.Configuration, data, cancellationToken);
            currentStep = AddStep(Resources.Resources.ProcessingImportModel);
            var action = new ImportModelAction();
            await action.Start(Context);
            // Only messages from import steps that ended in the Warning state are gathered; they
            // replace this step's result below.
            var resultSteps = action
                .Steps
                .Where(item => item.State is TechProcessState.Warning)
                .SelectMany(item => item.Result)
                .ToList();
            // Reloaded so the reported version and the event reflect what is actually stored after
            // the import.
            installedTechModel = await 
                LoadAsync(profile, loosmanProduct.Database.Configuration, cancellationToken);
            if (installedTechModel is not null)
            {
                if (resultSteps.Any())
                {
                    currentStep.Result = resultSteps;
                    currentStep.State = TechProcessState.Warning;
                }
                else
                {
                    currentStep.Result.Add(string.Format(Resources.Resources.ModelRestored,
                        installedTechModel.Version));
                    currentStep.State = TechProcessState.Completed;
                }
                var technicalModel = TechModelFactory.Load(installedTechModel);
                TechModelSaved?.Invoke(new(loosmanProduct.Database.Configuration,
                    technicalModel));
            }
        }
        catch (Exception exc)
        {
            currentStep.State = TechProcessState.Error;
            currentStep.Result = GetExceptionMessage(exc);
            // Rollback runs only when a model was stored before; with no earlier model, whatever
            // was written stays. CancellationToken.None keeps a cancelled token from also stopping
            // the rollback.
            if (installedTechModel is not null && profile is not null &&
                !string.IsNullOrEmpty(loosmanProduct?.Database?.Configuration))
            {
                await AddModelAsync(profile, loosmanProduct.Database.Configuration,
                    installedTechModel, CancellationToken.None);
            }
            // The original exception is kept as the inner exception, so callers see a uniform
            // error type with the cause attached.
            throw new InvalidDataException(Resources.Resources.CantRestoreModel, exc);
        }
    }

    /// <summary>
    /// Предварительная проверка перед запуском шага.
    /// </summary>
    /// <param name="cancellationToken">Токен прерывания операции.</param>
    /// <returns>Список результатов проверки.</returns>
    protected override async Task<List<string>> PreCheckProcess(CancellationToken cancellationToken)
    {
        // Looks up the parameter path ["Models", "Default"]; NotFoundException means nothing is
        // set yet and yields an empty list, otherwise one ParamValueAlreadySet message is
        // returned.
        try
        {
            _ = await GetProfileParameter(["Models", "Default"], cancellationToken);
        }
        catch (NotFoundException)
        {
            return [];
        }
        return
        [
            Resources.Resources.ParamValueAlreadySet
        ];
    }

    /// <summary>
    /// Reads the blob at [databaseName, "Models", "Default"]; a missing parameter or an empty byte
    /// array yields null, and any read or deserialization failure becomes InvalidDataException.
    /// </summary>
    private static async Task<TechModelDto?> LoadAsync(Profile profile, 
        string databaseName,
        CancellationToken cancellationToken)
    {
        if (profile is null)
        {
            throw new InvalidDataException(Resources.Resources.CantGetModelFromStorage);
        }
        var param = await profile.GetParameterAsync(new List<string>
            {
                databaseName,
                "Models",
                "Default"
            }, cancellationToken);
        if (param is null)
        {
            return null;
        }
        try
        {
            var tmp = param.GetValueAs<byte[]?>();
            if (tmp?.Length == 0)
            {
                return null;
            }
            return TechModelBinarySerializer.Deserialize(tmp);
        }
        catch (Exception)
        {
            throw new InvalidDataException(Resources.Resources.CantGetModelFromStorage);
        }
    }

    /// <summary>
    /// A null profile makes this a silent no-op.
    /// </summary>
    private async Task AddModelAsync(Profile? profile, string database, TechModelDto data, 
        CancellationToken cancellationToken)
    {
        if (profile is null)
        {
            return;
        }
        // Template used only when the parameter does not exist yet: a Blob named Default with an
        // empty string value.
        var parameter = new Welletec.Common.Web.DataModels.ProfileParameterDto
        {
            Name = "Default",
            Value = string.Empty,
            ValueType = ProfileParameterValueType.Blob
        };
        // EnsureParameterAsync returns the existing or newly created parameter under [database,
        // "Models"], and its value is then overwritten with the binary-serialized model.
        var param = await profile.EnsureParameterAsync(new List<string> { database, "Models" },
            parameter, cancellationToken);
        await param.SetValueAsync(TechModelBinarySerializer.Serialize(data), cancellationToken);
    }
}
