using System;

/// <summary>
/// Names where a controller's field is bound in its prefab: a child path (the field's name when
/// none is given) or, with BindRange.InProject, an asset path.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class AutoBindAttribute : Attribute
{
    public readonly string path;
    public readonly BindRange range;

    public AutoBindAttribute(string path = null, BindRange range = BindRange.InChildren)
    {
        this.path = path;
        this.range = range;
    }
}
