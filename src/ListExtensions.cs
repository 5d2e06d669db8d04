/*
 * Adds a value only if no existing item Equals it, checking by a linear scan.
 */
using System.Collections.Generic;
using UnityEngine;

public static class ListExtensions
{
    public static void AddWithoutRepeat<T>(this List<T> list, T value)
    {
        foreach(T item in list)
        {
            if(item.Equals(value)) return;
        }
        list.Add(value);
    }
}
