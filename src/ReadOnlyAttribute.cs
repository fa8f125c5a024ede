using UnityEngine;

/// <summary>
/// Shows a serialized field as read-only in the inspector.
/// </summary>
public class ReadOnlyAttribute : PropertyAttribute
{
}
