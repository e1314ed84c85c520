using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// The game's only access to PlayerPrefs. Ints are stored as PlayerPrefs ints, strings as strings,
/// doubles as round-trip strings ("R") and int arrays as comma-joined strings. An absent key reads
/// as the given default (default(T) without one; an empty array for GetArray).
/// </summary>
public class PrefsObject
{
    private static PrefsObject instance;

    public static PrefsObject GetInstance()
    {
        return instance ?? (instance = new PrefsObject());
    }

    public T GetPref<T>(string key)
    {
        return GetPref(key, default(T));
    }

    /// <summary>
    /// An int or double read from a value stored as a string is parsed from that string, so a
    /// number saved as text (or a double read as int, truncated) still reads as the number.
    /// </summary>
    public T GetPref<T>(string key, T defaultValue)
    {
        if (!PlayerPrefs.HasKey(key))
        {
            return defaultValue;
        }
        if (typeof(T) == typeof(int) || typeof(T) == typeof(double))
        {
            string text = PlayerPrefs.GetString(key, null);
            double number = text != null ? double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture) : PlayerPrefs.GetInt(key);
            return typeof(T) == typeof(int) ? (T)(object)(int)number : (T)(object)number;
        }
        return (T)(object)PlayerPrefs.GetString(key, (string)(object)defaultValue);
    }

    public void SetPref<T>(string key, T value)
    {
        if (value is int)
        {
            PlayerPrefs.SetInt(key, (int)(object)value);
        }
        else if (value is double)
        {
            PlayerPrefs.SetString(key, ((double)(object)value).ToString("R", CultureInfo.InvariantCulture));
        }
        else
        {
            PlayerPrefs.SetString(key, Convert.ToString(value, CultureInfo.InvariantCulture));
        }
    }

    public T[] GetArray<T>(string key)
    {
        string text = PlayerPrefs.GetString(key, string.Empty);
        if (text.Length == 0)
        {
            return new T[0];
        }
        return text.Split(',').Select(part => (T)Convert.ChangeType(part, typeof(T), CultureInfo.InvariantCulture)).ToArray();
    }

    public void SetArray<T>(string key, T[] values)
    {
        PlayerPrefs.SetString(key, string.Join(",", values.Select(value => Convert.ToString(value, CultureInfo.InvariantCulture))));
    }

    public bool IfHas(string key)
    {
        return PlayerPrefs.HasKey(key);
    }

    public void Delete(string key)
    {
        PlayerPrefs.DeleteKey(key);
    }
}
