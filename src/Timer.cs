/*
 * Coroutine helper that calls tick with the elapsed time each frame, then once with maxTime
 * itself, then calls end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class Timer
{
    public static IEnumerator StartTimer(float maxTime, System.Action<float> tick)
    {
        yield return StartTimer(maxTime, tick, () => {});
    }

    public static IEnumerator StartTimer(float maxTime, System.Action<float> tick, System.Action end)
    {
        // A zero or negative length returns at once, calling neither tick nor end.
        if(maxTime <= 0f)
        {
            yield break;
        }

        for(float timer = 0; timer < maxTime; timer += Time.deltaTime)
        {
            tick(timer);
            yield return null;
        }
        tick(maxTime);
        end();
    }
}
