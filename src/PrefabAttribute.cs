using System;

/// <summary>
/// Names the prefab a singleton is created from: null means the prefab named after the class, "" means none.
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = true)]
public class PrefabAttribute : Attribute
{
    public string Name { get; private set; }

    public PrefabAttribute()
    {
    }

    public PrefabAttribute(string name)
    {
        Name = name;
    }
}
