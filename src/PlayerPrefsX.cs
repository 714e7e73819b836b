/*
 * Stores arrays and a Vector3 in PlayerPrefs by joining the elements into one string per key.
 * Bool, int and float elements are joined with '|'. String elements use a chosen separator, '\n'
 * by default. Getters split the string and parse each element, and return an empty array when the
 * key is missing. The default-taking overloads instead build an array of defaultSize filled with
 * defaultValue. Setters return false for an empty array or when PlayerPrefs.SetString throws.
 */
using System;
using UnityEngine;
using System.Text;

public static class PlayerPrefsX
{
    public static bool SetVector3(string key, Vector3 vector)
    {
        return SetFloatArray(key, new float[] { vector.x, vector.y, vector.z });
    }

    public static Vector3 GetVector3(string key)
    {
        float[] array = GetFloatArray(key);

        // A missing key yields an empty array, and so Vector3.zero. Elements beyond the third are
        // ignored.
        if (array.Length < 3) return Vector3.zero;

        return new Vector3(array[0], array[1], array[2]);
    }
    
    public static bool SetBoolArray(string key, params bool[] boolArray)
    {
        // Empty arrays are refused, and any value already stored under the key stays.
        if (boolArray.Length == 0) return false;
        StringBuilder builder = new StringBuilder();
        // bool.ToString gives "True" or "False", so [true, false] is stored as "True|False" and
        // Convert.ToBoolean reads it back.
        for (int i = 0; i < boolArray.Length - 1; i++)
            builder.Append(boolArray[i]).Append("|");
        builder.Append(boolArray[boolArray.Length - 1]);
        try
        {
            PlayerPrefs.SetString(key, builder.ToString());
        }
        catch (Exception)
        {
            return false;
        }
        return true;
    }

    public static bool[] GetBoolArray(string key)
    {
        if (PlayerPrefs.HasKey(key))
        {
            // An element that isn't a boolean makes Convert.ToBoolean throw, and nothing here
            // catches it.
            string[] boolArrayString = PlayerPrefs.GetString(key).Split('|');
            bool[] boolArray = new bool[boolArrayString.Length];
            for (int i = 0; i < boolArrayString.Length; i++)
                boolArray[i] = Convert.ToBoolean(boolArrayString[i]);
            return boolArray;
        }
        return new bool[0];
    }

    public static bool[] GetBoolArray(string key, bool defaultValue, int defaultSize)
    {
        // The defaults apply only when the key is absent. A stored array comes back at its own
        // length, whatever defaultSize is.
        if (PlayerPrefs.HasKey(key))
            return GetBoolArray(key);
        else
        {
            bool[] boolArray = new bool[defaultSize];
            for (int i = 0; i < defaultSize; i++)
                boolArray[i] = defaultValue;
            return boolArray;
        }
    }

    public static bool SetIntArray(string key, params int[] intArray)
    {
        if (intArray.Length == 0) return false;
        StringBuilder builder = new StringBuilder();
        for (int i = 0; i < intArray.Length - 1; i++)
            builder.Append(intArray[i]).Append("|");
        builder.Append(intArray[intArray.Length - 1]);
        try
        {
            PlayerPrefs.SetString(key, builder.ToString());
        }
        catch (Exception)
        {
            return false;
        }
        return true;
    }

    public static int[] GetIntArray(string key)
    {
        if (PlayerPrefs.HasKey(key))
        {
            string[] intArrayString = PlayerPrefs.GetString(key).Split('|');
            int[] intArray = new int[intArrayString.Length];
            for (int i = 0; i < intArrayString.Length; i++)
                intArray[i] = Convert.ToInt32(intArrayString[i]);
            return intArray;
        }
        return new int[0];
    }

    public static int[] GetIntArray(string key, int defaultValue, int defaultSize)
    {
        if (PlayerPrefs.HasKey(key))
            return GetIntArray(key);
        else
        {
            int[] intArray = new int[defaultSize];
            for (int i = 0; i < defaultSize; i++)
                intArray[i] = defaultValue;
            return intArray;
        }
    }

    public static bool SetFloatArray(string key, params float[] floatArray)
    {
        if (floatArray.Length == 0) return false;
        StringBuilder builder = new StringBuilder();
        // StringBuilder.Append and Convert.ToSingle both format numbers with the current culture.
        for (int i = 0; i < floatArray.Length - 1; i++)
            builder.Append(floatArray[i]).Append("|");
        builder.Append(floatArray[floatArray.Length - 1]);
        try
        {
            PlayerPrefs.SetString(key, builder.ToString());
        }
        catch (Exception)
        {
            return false;
        }
        return true;
    }

    public static float[] GetFloatArray(string key)
    {
        if (PlayerPrefs.HasKey(key))
        {
            string[] floatArrayString = PlayerPrefs.GetString(key).Split('|');
            float[] floatArray = new float[floatArrayString.Length];
            for (int i = 0; i < floatArrayString.Length; i++)
                floatArray[i] = Convert.ToSingle(floatArrayString[i]);
            return floatArray;
        }
        return new float[0];
    }

    public static float[] GetFloatArray(string key, float defaultValue, int defaultSize)
    {
        if (PlayerPrefs.HasKey(key))
            return GetFloatArray(key);
        else
        {
            float[] floatArray = new float[defaultSize];
            for (int i = 0; i < defaultSize; i++)
                floatArray[i] = defaultValue;
            return floatArray;
        }
    }

    /// <summary>
    /// An element that contains the separator splits into extra elements when it is read back. For
    /// example ["a", "b"] with ',' is stored as "a,b".
    /// </summary>
    public static bool SetStringArray(string key, char separator, params string[] stringArray)
    {
        if (stringArray.Length == 0) return false;
        try
        {
            PlayerPrefs.SetString(key, String.Join(separator.ToString(), stringArray));
        }
        catch (Exception)
        {
            return false;
        }
        return true;
    }

    public static bool SetStringArray(string key, params string[] stringArray)
    {
        if (!SetStringArray(key, '\n', stringArray)) return false;
        return true;
    }

    public static string[] GetStringArray(string key, char separator)
    {
        if (PlayerPrefs.HasKey(key))
            return PlayerPrefs.GetString(key).Split(separator);
        return new string[0];
    }

    /// <summary>
    /// Splits on '\n', so it only matches arrays written by the two-argument SetStringArray.
    /// </summary>
    public static string[] GetStringArray(string key)
    {
        if (PlayerPrefs.HasKey(key))
            return PlayerPrefs.GetString(key).Split('\n');
        return new string[0];
    }

    public static string[] GetStringArray(string key, char separator, string defaultValue, int defaultSize)
    {
        if (PlayerPrefs.HasKey(key))
            return PlayerPrefs.GetString(key).Split(separator);
        else
        {
            string[] stringArray = new string[defaultSize];
            for (int i = 0; i < defaultSize; i++)
                stringArray[i] = defaultValue;
            return stringArray;
        }
    }

    public static string[] GetStringArray(string key, string defaultValue, int defaultSize)
    {
        return GetStringArray(key, '\n', defaultValue, defaultSize);
    }
}
