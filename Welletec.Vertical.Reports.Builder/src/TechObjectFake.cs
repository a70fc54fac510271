/*
 * Wraps an ITechObject and replaces its links with an editable in-memory copy, while the other
 * members are read from the source. Most members forward to the wrapped object. Links is a
 * TechObjectLinksSourceFake snapshot taken in the constructor. ToStringAsync does not forward: it
 * runs the type's script with this wrapper as the argument, so the script sees the substituted
 * links rather than the source's.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using Welletec.Vertical.Core;

namespace Welletec.Vertical.Reports.Builder
{
  internal class TechObjectFake : ITechObject
  {
    private readonly ITechObject _Source;
    public TechObjectFake(ITechObject source)
    {
      _Source = source;

      // The snapshot is taken once here, so later changes to the source's links are not seen
      // through this wrapper.
      Links = new TechObjectLinksSourceFake(source.Links);
    }

    public ITechDataRepository Repository => _Source.Repository;
    public ITechObjectType Type => _Source.Type;
    public int Id => _Source.Id;
    public string DisplayName => _Source.DisplayName;
    public string Name => _Source.Name;
    public ITechStateType State => _Source.State;
    public TechObjectAccessLevel AccessLevel => _Source.AccessLevel;
    public int CheckoutId => _Source.CheckoutId;
    public string Version => _Source.Version;
    public string ExternalId => _Source.ExternalId;
    public bool IsReadOnly => _Source.IsReadOnly;
    public int FamilyId => _Source.FamilyId;
    public int? LinkId => _Source.LinkId;

    public ITechObjectAttributesSource Attributes => _Source.Attributes;
    /// <summary>
    /// Typed as the concrete fake so callers can reach Replace; the explicit implementation below
    /// satisfies the interface.
    /// </summary>
    public TechObjectLinksSourceFake Links { get; }

    ITechObjectLinksSource ITechObject.Links => Links;

    public ITechObjectFunctionSource Functions => _Source.Functions;
    public ITechObjectFilesSource Files => _Source.Files;

    public ITechSecondaryViewsSource SecondaryViews => _Source.SecondaryViews;
    public ITechObjectPermissionsSource Permissions => _Source.Permissions;
    public ITechNumeratorSource Numerators => _Source.Numerators;
    public Task<IReadOnlyList<ITechStateType>> GetStates(CancellationToken cancellationToken)
    {
      return _Source.GetStates(cancellationToken);
    }

    public Task<IReadOnlyList<ITechObject>> GetAllVersions(CancellationToken cancellationToken)
    {
      return _Source.GetAllVersions(cancellationToken);
    }

    public Task<IReadOnlyList<ITechObject>> GetAllParentVersions(CancellationToken cancellationToken)
    {
      return _Source.GetAllParentVersions(cancellationToken);
    }

    public Task<ITechObject?> GetParentVersion(CancellationToken cancellationToken)
    {
      return _Source.GetParentVersion(cancellationToken);
    }

    public Task<ITechObjectInfo> GetInfo(CancellationToken cancellationToken)
    {
      return _Source.GetInfo(cancellationToken);
    }

    public Task<bool> ChangeName(string newName, CancellationToken cancellationToken)
    {
      return _Source.ChangeName(newName, cancellationToken);
    }

    public Task<bool> ChangeState(ITechStateType newState, CancellationToken cancellationToken)
    {
      return _Source.ChangeState(newState, cancellationToken);
    }

    public TechObjectDto ToDto()
    {
      return _Source.ToDto();
    }

    public async Task<string> ToStringAsync()
    {
      return await ToStringAsync(string.Empty);
    }

    /// <summary>
    /// Runs the script against this wrapper instead of calling the source's ToStringAsync, so any
    /// replaced links affect the text.
    /// </summary>
    public async Task<string> ToStringAsync(string format)
    {
      return await ToStringScript(format);
    }

    public Task<List<TechVerificationMessage>> VerifyAsync()
    {
      return _Source.VerifyAsync();
    }

    public bool IsInstanceOf(string typeName)
    {
      return _Source.IsInstanceOf(typeName);
    }
    public bool IsInstanceOf(ITechObjectType type)
    {
      return _Source.IsInstanceOf(type);
    }

    public bool IsInstanceOfAny(IEnumerable<string> typeNames)
    {
      return _Source.IsInstanceOfAny(typeNames);
    }

    public bool IsInstanceOfAny(IEnumerable<ITechObjectType> types)
    {
      return _Source.IsInstanceOfAny(types);
    }

    public Task<ITechObject?> CreateVersion(int versionSegmentIndexToIncrease, CancellationToken cancellationToken)
    {
      throw new NotImplementedException();
    }

    public Task<List<TechObjectsLinksRenumerateResult>> RenumerateChildren(string filter, CancellationToken cancellationToken)
    {
      throw new NotImplementedException();
    }

    /// <summary>
    /// Finds the formatting script by walking up base types, invokes it with this object and the
    /// format, and returns its text or an empty string.
    /// </summary>
    private async Task<string> ToStringScript(string format)
    {
      var type = Type;

      try
      {
        // For example, if the object's type has an empty ToStringFunction body and its base type
        // has one, the base type's function is used; if GetById yields null first, the result is
        // empty.
        while (type is not null && string.IsNullOrEmpty(type.ToStringFunction.Body))
        {
          type = Repository.Model.ObjectsTypes.GetById(type.BaseId);
        }
        if (type is null)
          return string.Empty;

        // The script engine's result is cast to Task<object?> and awaited; any other result type
        // throws an InvalidCastException, which is caught below.
        var returnValue = await (Task<object?>)Repository.Model.ScriptEngine.Invoke(type.ToStringFunction, new object[] { this, format });

        if (returnValue is not null)
          return returnValue.ToString() ?? string.Empty;
      }
      catch (Exception ex)
      {
        // A failure is logged under the type's name and returns an empty string instead of being
        // rethrown.
        Logger.Current.Error(type?.Name + ".ToStringFunction.", ex.Message);
      }
      return string.Empty;
    }
  }
}
