/*
 * Keeps nested values in a string-keyed dictionary and converts them to and from the Claunia
 * property-list objects. LoadFromString parses XML and FromNS turns the tree into engine types;
 * LoadFromFile decrypts with GameEngineCrypt first, while SaveToFile runs ToNS, serialises to XML
 * and encrypts before writing. Every getter and setter reaches its slot through Parent, which
 * walks the '/'-separated path. The typed getters coerce between stored types and fall back to a
 * default when a value is absent or cannot be converted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Claunia.PropertyList;

/// <summary>
/// Dictionary read from and written to XML property lists. Paths use '/' between keys.
/// Values: GameEnginePropertyList, ArrayList, int/long, double, bool, string, DateTime, byte[].
/// </summary>
public class GameEnginePropertyList
{
    /// <summary>
    /// Each load replaces this dictionary. Nested dictionaries are themselves
    /// GameEnginePropertyList instances.
    /// </summary>
    Dictionary<string, object> values = new Dictionary<string, object>();

    public bool LoadFromString(string xml)
    {
        // The reset comes before any check, so empty input, a parse error or a root that is not a
        // dictionary all leave the list empty and return false.
        values = new Dictionary<string, object>();
        if (string.IsNullOrEmpty(xml)) return false;
        try
        {
            // Trimming a leading byte-order mark lets the bytes start with the XML itself. An
            // array root fails the cast and returns false.
            NSDictionary root = PropertyListParser.Parse(Encoding.UTF8.GetBytes(xml.TrimStart('\uFEFF'))) as NSDictionary;
            if (root == null) return false;
            // FromNS turns a dictionary into a GameEnginePropertyList, so the cast holds and its
            // contents are taken over.
            values = ((GameEnginePropertyList)FromNS(root)).values;
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    public bool LoadFromFile(string path, string key)
    {
        values = new Dictionary<string, object>();
        // A missing file returns false without calling the decryptor.
        if (string.IsNullOrEmpty(path) || !File.Exists(path)) return false;
        string xml;
        try
        {
            // Read and decryption exceptions both end in false, and a null decryption result fails
            // at the return below.
            xml = GameEngineSingleton<GameEngineCrypt>.Instance.decrypt(File.ReadAllBytes(path), key);
        }
        catch (Exception)
        {
            return false;
        }
        return xml != null && LoadFromString(xml);
    }

    public bool SaveToFile(string path, string key)
    {
        // Values set to null are left out of the XML, and a failed encryption is logged and
        // returns false.
        byte[] data = GameEngineSingleton<GameEngineCrypt>.Instance.encrypt(ToNS(this).ToXmlPropertyList(), key);
        if (data == null)
        {
            UnityEngine.Debug.Log("GameEnginePropertyList: could not encrypt " + path);
            return false;
        }
        return GameEngineStorage.WriteToFileAtomically(path, data);
    }

    /// <summary>
    /// Converts recursively. Dictionaries become GameEnginePropertyList, arrays become ArrayList,
    /// and numbers become bool, double, int or long.
    /// </summary>
    static object FromNS(NSObject o)
    {
        NSDictionary dict = o as NSDictionary;
        if (dict != null)
        {
            GameEnginePropertyList list = new GameEnginePropertyList();
            foreach (KeyValuePair<string, NSObject> pair in dict) list.values[pair.Key] = FromNS(pair.Value);
            return list;
        }
        NSArray array = o as NSArray;
        if (array != null)
        {
            ArrayList items = new ArrayList();
            foreach (NSObject item in array) items.Add(FromNS(item));
            return items;
        }
        NSNumber n = o as NSNumber;
        if (n != null)
        {
            if (n.isBoolean()) return n.ToBool();
            if (n.isReal()) return n.ToDouble();
            long l = n.ToLong();
            // Whole numbers that fit 32 bits come back as int, and wider ones as long. For
            // example, 3000000000 stays a long, which getInt then reaches only through its double
            // conversion.
            return l >= int.MinValue && l <= int.MaxValue ? (object)(int)l : l;
        }
        NSDate d = o as NSDate;
        if (d != null)
            return d.Date.Kind == DateTimeKind.Local ? d.Date : DateTime.SpecifyKind(d.Date, DateTimeKind.Utc).ToLocalTime();
        if (o is NSString) return ((NSString)o).Content;
        if (o is NSData) return ((NSData)o).Bytes;
        return o == null ? null : o.ToObject();
    }

    /// <summary>
    /// This is the inverse of FromNS, applied recursively from the root list.
    /// </summary>
    static NSObject ToNS(object v)
    {
        GameEnginePropertyList list = v as GameEnginePropertyList;
        if (list != null)
        {
            NSDictionary dict = new NSDictionary();
            foreach (KeyValuePair<string, object> pair in list.values)
                if (pair.Value != null) dict.Add(pair.Key, ToNS(pair.Value));
            return dict;
        }
        ArrayList items = v as ArrayList;
        if (items != null)
        {
            NSArray array = new NSArray(items.Count);
            foreach (object item in items) array.Add(ToNS(item));
            return array;
        }
        if (v is byte[]) return new NSData((byte[])v);
        // Dates are written in UTC and are read back as local time by FromNS.
        if (v is DateTime) return new NSDate(((DateTime)v).ToUniversalTime());
        return NSObject.Wrap(v);
    }

    // Returns the dictionary holding the last key of path (creating missing ones if asked), or null.
    GameEnginePropertyList Parent(string path, bool create, out string key)
    {
        // For "a/b/c" the loop visits "a" and then "b", and it returns the dictionary under "b"
        // with key "c". A path without '/' returns this list with the whole path as the key.
        string[] keys = path.Split('/');
        GameEnginePropertyList list = this;
        for (int i = 0; i < keys.Length - 1 && list != null; i++)
        {
            object next;
            list.values.TryGetValue(keys[i], out next);
            // When create is set, a missing step or a step holding a non-dictionary value is
            // overwritten. Setting "a/b" while "a" holds 5 replaces the 5 with a new dictionary.
            if (create && !(next is GameEnginePropertyList)) list.values[keys[i]] = next = new GameEnginePropertyList();
            // Without create, a missing step or a step that is not a dictionary yields null, which
            // ends the loop and reads as not found.
            list = next as GameEnginePropertyList;
        }
        key = keys[keys.Length - 1];
        return list;
    }

    public object GetValueForPath(string path)
    {
        return GetValueForPath(path, null);
    }

    public object GetValueForPath(string path, object defaultValue)
    {
        if (path == null) return defaultValue;
        string key;
        object value = null;
        GameEnginePropertyList list = Parent(path, false, out key);
        // A stored null counts as missing, so the default is returned.
        return list != null && list.values.TryGetValue(key, out value) && value != null ? value : defaultValue;
    }

    void SetValueForPath(string path, object value)
    {
        string key;
        GameEnginePropertyList list = Parent(path, true, out key);
        // With create set, every step is made a dictionary, so list is not null here.
        list.values[key] = value;
    }

    public bool ContainsKey(string path)
    {
        return GetValueForPath(path) != null;
    }

    /// <summary>
    /// Strings are parsed with the invariant culture, so "1.5" reads the same on every device
    /// locale. A bool converts to 1 or 0, and dates, arrays and dictionaries fail.
    /// </summary>
    static bool TryDouble(object v, out double d)
    {
        d = 0;
        if (v is string) return double.TryParse(((string)v).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out d);
        if (!(v is int || v is long || v is double || v is float || v is bool)) return false;
        d = Convert.ToDouble(v, CultureInfo.InvariantCulture);
        return true;
    }

    public bool getBool(string path)
    {
        return getBool(path, false);
    }

    /// <summary>
    /// The words true, yes, false and no are matched after trimming and in any case. Other strings
    /// go through TryDouble, so "0" is false and "2" is true, and anything unparsable gives the
    /// default.
    /// </summary>
    public bool getBool(string path, bool defaultValue)
    {
        object v = GetValueForPath(path);
        string s = v as string;
        if (s != null)
        {
            s = s.Trim().ToLowerInvariant();
            if (s == "true" || s == "yes") return true;
            if (s == "false" || s == "no") return false;
        }
        double d;
        return TryDouble(v, out d) ? d != 0 : defaultValue;
    }

    public int getInt(string path, int defaultValue)
    {
        object v = GetValueForPath(path);
        if (v is int) return (int)v;
        double d;
        // Values outside int range give the default. Others are rounded with Math.Round, which
        // rounds halves to even: 2.5 becomes 2 and 3.5 becomes 4.
        return TryDouble(v, out d) && d >= int.MinValue && d <= int.MaxValue ? (int)Math.Round(d) : defaultValue;
    }

    public float getFloat(string path, float defaultValue)
    {
        double d;
        return TryDouble(GetValueForPath(path), out d) ? (float)d : defaultValue;
    }

    public string getString(string path, string defaultValue)
    {
        object v = GetValueForPath(path);
        if (v is string) return (string)v;
        if (v is bool) return (bool)v ? "true" : "false";
        // Numbers are formatted with the invariant culture. Dates, arrays and dictionaries give
        // the default.
        if (v is int || v is long || v is double) return Convert.ToString(v, CultureInfo.InvariantCulture);
        return defaultValue;
    }

    public DateTime getDate(string path, DateTime defaultValue)
    {
        object v = GetValueForPath(path);
        if (v is DateTime) return (DateTime)v;
        DateTime date;
        // Only DateTime values and strings that parse as dates in the invariant culture count;
        // anything else gives the default.
        return v is string && DateTime.TryParse((string)v, CultureInfo.InvariantCulture, DateTimeStyles.None, out date) ? date : defaultValue;
    }

    public void setBool(string path, bool value)
    {
        SetValueForPath(path, value);
    }

    public void setInt(string path, int value)
    {
        SetValueForPath(path, value);
    }

    public void setString(string path, string value)
    {
        SetValueForPath(path, value);
    }

    public void setDate(string path, DateTime value)
    {
        SetValueForPath(path, value);
    }

    public int addInt(string path, int delta)
    {
        // A missing or unconvertible value starts from 0, so addInt("x", 2) twice returns 2 and
        // then 4. The change stays in memory until SaveToFile.
        int value = getInt(path, 0) + delta;
        setInt(path, value);
        return value;
    }
}
