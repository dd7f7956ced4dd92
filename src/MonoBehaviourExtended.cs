/*
 * Extension helpers. One returns an existing component or adds it when missing. The other pulls
 * signed integers out of a string.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public static class MonoBehaviourExtended
{
    public static T GetOrAddComponent<T>(this Component child) where T : Component
    {
        T result = child.GetComponent<T>();
        if (result == null)
        {
            result = child.gameObject.AddComponent<T>();
        }
        return result;
    }

    public static int[] ExtractNumbersFromString(this string s)
    {
      // Splits on every character that is not a digit or minus. Example: "a12b-3" gives "", "12",
      // "-3" and returns [12, -3]. Pieces such as "" or "-" fail to parse and are dropped, and
      // "5-3" stays one piece and is dropped as well.
      string[] digitsString = Regex.Split(s, @"[^-\d]");

      List<int> digitsInt =  new List<int>();

      int temp = 0;

      for (int i = 0; i < digitsString.Length; ++i)
      {
        if (int.TryParse(digitsString[i], out temp))
        {
          digitsInt.Add(temp);
        }
      }

      return digitsInt.ToArray();
    }
}
