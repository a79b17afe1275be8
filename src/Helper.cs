/*
 * Small shared helpers: grid rounding and pivot rotation for positions, string helpers for level
 * and rank names, a delayed sound play for coroutines, tagged logging, and the split of an
 * actionable ID mask into its single IDs.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class Helper
{
    #region Vectors

    /// <summary>
    /// Rounds each axis to the nearest multiple of 0.5, the spacing of the level grid.
    /// </summary>
    public static Vector3 RoundToHalf(Vector3 position)
    {
        return new Vector3(
            Mathf.Round(position.x * 2f) / 2f,
            Mathf.Round(position.y * 2f) / 2f,
            Mathf.Round(position.z * 2f) / 2f);
    }

    /// <summary>
    /// Rotates point around pivot by the given Euler angles, in degrees.
    /// </summary>
    public static Vector3 RotatePointAroundPivot(Vector3 point, Vector3 pivot, Vector3 angles)
    {
        return Quaternion.Euler(angles) * (point - pivot) + pivot;
    }

    #endregion

    #region Strings

    public static string Reverse(string text)
    {
        char[] characters = text.ToCharArray();
        System.Array.Reverse(characters);
        return new string(characters);
    }

    /// <summary>
    /// Keeps only the digits, so "01_Orion_01" gives "0101".
    /// </summary>
    public static string GetNumbers(string text)
    {
        StringBuilder digits = new StringBuilder();
        foreach (char c in text)
        {
            if (char.IsDigit(c))
            {
                digits.Append(c);
            }
        }
        return digits.ToString();
    }

    /// <summary>
    /// Puts a space before each capital that follows a lower-case letter or a digit, so
    /// "OrionVlootAdmiraal" gives "Orion Vloot Admiraal".
    /// </summary>
    public static string AddSpacesToSentence(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return text;
        }

        StringBuilder sentence = new StringBuilder(text.Length * 2);
        sentence.Append(text[0]);
        for (int i = 1; i < text.Length; i++)
        {
            char previous = text[i - 1];
            if (char.IsUpper(text[i]) && (char.IsLower(previous) || char.IsDigit(previous)))
            {
                sentence.Append(' ');
            }
            sentence.Append(text[i]);
        }
        return sentence.ToString();
    }

    #endregion

    #region Misc

    /// <summary>
    /// Coroutine: waits delay seconds (scaled time), then plays the source if it still exists.
    /// </summary>
    public static IEnumerator WaitAndPlay(AudioSource source, float delay)
    {
        yield return new WaitForSeconds(delay);

        if (source != null)
        {
            source.Play();
        }
    }

    public static void Print(string message, DebugTag tag)
    {
        Debug.Log("[" + tag + "] " + message);
    }

    /// <summary>
    /// Yields each set bit of the mask as its own value, lowest first. The mask is read as
    /// unsigned, so ID_Info05 (bit 31) comes out as 2147483648, which casts back to ID_Info05.
    /// </summary>
    public static IEnumerable<long> SplitIDs(ActionableBehavior.ID mask)
    {
        long bits = (uint)mask;
        for (int i = 0; i < 32; i++)
        {
            long bit = 1L << i;
            if ((bits & bit) != 0)
            {
                yield return bit;
            }
        }
    }

    #endregion
}
