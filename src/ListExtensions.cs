using System;
using System.Collections.Generic;

public static class ListExtensions
{
    /// <summary>
    /// A single shared System.Random, so consecutive calls do not reuse the same seed.
    /// </summary>
    static readonly Random RandomGen = new Random();

    // [State: Verified][Title: Shuffle][Description: Shuffles a List of given type of object]
    public static void Shuffle<T>(this IList<T> list)
    {
        int n = list.Count;
        while (n > 1)
        {
            n--;
            int k = RandomGen.Next(n + 1);
            T value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
    }
}
