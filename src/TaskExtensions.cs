/*
 * Lets a coroutine wait on a Task by yielding one frame at a time until it completes, then
 * rethrowing its exception if it failed.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

public static class TaskExtensions
{
    public static IEnumerator AsIEnumerator(this Task task)
    {
        while(!task.IsCompleted)
        {
            yield return null;
        }

        if(task.IsFaulted)
        {
            throw task.Exception;
        }
        
    }
}
