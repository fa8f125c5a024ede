using System;

/// <summary>
/// Small helpers shared by the engine scripts.
/// </summary>
public static class GameEngineMisc
{
    // True when one of the comma-separated items of list equals value (trimmed, case-insensitive).
    public static bool CommaSeparatedStringMatches(string list, string value)
    {
        if (string.IsNullOrEmpty(list) || value == null) return false;
        foreach (string item in list.Split(','))
            if (string.Equals(item.Trim(), value, StringComparison.OrdinalIgnoreCase)) return true;
        return false;
    }
}
