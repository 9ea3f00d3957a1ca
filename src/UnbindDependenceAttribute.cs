using System;

/// <summary>
/// Marks a field that refers to another prefab, which is not bound as a child.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class UnbindDependenceAttribute : Attribute
{
}
