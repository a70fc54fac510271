// Stand-in for the maker's outside report engine (namespace Welletec.Reports): pages and their
// elements.

using System.Collections;

namespace Welletec.Reports;

/// <summary>
/// A page: its attributes and elements. A template page may take the elements of a page of a base
/// report (<see cref="TemplateData"/>); a built page has no template data.
/// </summary>
public class Page
{
    public AttributeCollection Attributes { get; } = new();

    public PageTemplateData TemplateData { get; internal set; }

    public ElementCollection Elements { get; } = new();
}

/// <summary>
/// The base report (by name) and the index of its page whose elements a template page takes.
/// </summary>
public class PageTemplateData
{
    public string BaseReport { get; set; } = string.Empty;

    public int BaseReportPageIndex { get; set; }
}

/// <summary>
/// A text element of a page. Its text may hold field references such as {Object.Name},
/// {operation.Number}, {Parent.Name} or {Template.doc_type}, which a build replaces with values.
/// </summary>
public class Element
{
    public Guid Id { get; internal set; } = Guid.NewGuid();

    public string Text { get; set; } = string.Empty;

    internal Element Copy(Guid id)
    {
        var copy = (Element)MemberwiseClone();
        copy.Id = id;
        return copy;
    }
}

/// <summary>
/// An element whose text is a row repeated for each child of the page's object (only the children
/// of the class of the output model that lists the area, where one does).
/// </summary>
public class OutputArea : Element
{
}

/// <summary>
/// The elements of a page in drawing order.
/// </summary>
public class ElementCollection : IEnumerable<Element>
{
    private readonly List<Element> _Items = [];

    public int Count => _Items.Count;

    public Element this[int index] => _Items[index];

    /// <summary>
    /// Inserts a copy of the element, under a new id, at the index and returns the copy.
    /// </summary>
    public Element InsertCopy(int index, Element element)
    {
        var copy = element.Copy(Guid.NewGuid());
        _Items.Insert(index, copy);
        return copy;
    }

    internal void Add(Element element) => _Items.Add(element);

    public IEnumerator<Element> GetEnumerator() => _Items.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
