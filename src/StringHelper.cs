/*
 * Fills '&' placeholders in a string and returns a dictionary key by its position in enumeration
 * order.
 */
using UnityEngine;
using System.Collections.Generic;

public class StringHelper : MonoBehaviour
{
    public static string ParseKeyString(string key,string replace)
    {
        string rt = string.Empty;

        // Only the first '&' is replaced: ("Gain & gold", "5") gives "Gain 5 gold". Without an
        // '&', key is returned as is.
        int s = key.IndexOf('&');

        if (s == -1)
        {
            rt = key;
        }
        else
        {
            rt += key.Substring(0,s);
            rt += replace;
            rt += key.Substring(s + 1);
        }

        return rt;
    }

    public static string ParseKeyString(string key, string r0,string r1)
    {
        string rt = string.Empty;

        int s = key.IndexOf('&');

        if (s == -1)
        {
            rt = key;
        }
        else
        {
            rt += key.Substring(0, s);
            rt += r0;

            // The search starts after the first '&': ("& of &", "1", "3") gives "1 of 3". If there
            // is no second '&', r1 is dropped.
            int n = key.IndexOf('&',s + 1);

            if (n > 0)
            {
                rt += key.Substring(s + 1,n-s-1);
                rt += r1;
                rt += key.Substring(n + 1);
            }
            else
            {
                rt += key.Substring(s + 1);
            }
        }

        return rt;
    }

    public static string DicAt<T1>(Dictionary<string, T1> dic, int at)
    {
        int ia = 0;
        foreach(var k in dic)
        {
            if (ia == at) return k.Key;
            ia++;
        }
        // Reached when at is negative or not less than the count.
        return string.Empty;
    }
}
