// Stand-in for the maker's outside report engine (namespace Welletec.Reports.Builder): the data
// objects of a build, their attributes and children.

using System.Collections;
using Welletec.ComplexValues;
using Welletec.Reports.Environment;

namespace Welletec.Reports.Builder;

/// <summary>
/// A data object of a tree: class, name, source id, attributes and children. Attributes and children
/// may be added from several threads.
/// </summary>
public class ProcessableObject
{
    public ProcessableObject(string @class, ProcessableObjectTree tree)
    {
        Class = @class;
        Tree = tree;
        Children = new ProcessableObjectCollection(this);
    }

    public Guid Id { get; } = Guid.NewGuid();

    public string Class { get; }

    public string Name { get; set; }

    public string SourceId { get; set; }

    public ProcessableObject Parent { get; internal set; }

    public ProcessableObjectTree Tree { get; }

    public ProcessableObjectAttributeCollection Attributes { get; } = new();

    public ProcessableObjectCollection Children { get; }

    /// <summary>
    /// Tells whether the object's class is the class, derives from it, or is taken by a filter of
    /// that name (as the tree's metadata says).
    /// </summary>
    public bool IsInstanceOf(string className) => Tree.Metadata.IsInstanceOf(Class, className);
}

/// <summary>
/// A named value of a data object.
/// </summary>
public class ProcessableObjectAttribute
{
    public ProcessableObjectAttribute(string name)
    {
        Name = name;
    }

    public ProcessableObjectAttribute(string name, ComplexValue value) : this(name)
    {
        Value = value;
    }

    public string Name { get; }

    public ComplexValue Value { get; set; }
}

/// <summary>
/// The attributes of a data object; by name, the first one added wins.
/// </summary>
public class ProcessableObjectAttributeCollection : IEnumerable<ProcessableObjectAttribute>
{
    private readonly List<ProcessableObjectAttribute> _Items = [];

    public ProcessableObjectAttribute this[string name]
    {
        get
        {
            lock (_Items)
                return _Items.FirstOrDefault(item => item.Name == name);
        }
    }

    public void Add(ProcessableObjectAttribute attribute)
    {
        lock (_Items)
            _Items.Add(attribute);
    }

    public bool Contains(string name) => this[name] != null;

    public IEnumerator<ProcessableObjectAttribute> GetEnumerator()
    {
        lock (_Items)
            return _Items.ToList().GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}

/// <summary>
/// The children of a data object; adding one makes the object its parent.
/// </summary>
public class ProcessableObjectCollection : IEnumerable<ProcessableObject>
{
    private readonly ProcessableObject _Owner;
    private readonly List<ProcessableObject> _Items = [];

    internal ProcessableObjectCollection(ProcessableObject owner)
    {
        _Owner = owner;
    }

    public void Add(ProcessableObject item)
    {
        item.Parent = _Owner;
        lock (_Items)
            _Items.Add(item);
    }

    /// <summary>
    /// Finds the children that are instances of a class or of a filter.
    /// </summary>
    public IEnumerable<ProcessableObject> FindInstancesOf(string className) => this.Where(item => item.IsInstanceOf(className));

    public IEnumerator<ProcessableObject> GetEnumerator()
    {
        lock (_Items)
            return _Items.ToList().GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
