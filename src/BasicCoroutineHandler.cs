using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Runs timed callbacks as coroutines of one scene object, for code that is not a MonoBehaviour or
/// that may be hidden meanwhile.
/// </summary>
public class BasicCoroutineHandler : MonoBehaviour
{
    public static BasicCoroutineHandler Instance { get; private set; }

    private void Awake()
    {
        Instance = this;
    }

    public void WaitForEndOfFrame(Action onDone)
    {
        StartCoroutine(Wait(new WaitForEndOfFrame(), onDone));
    }

    public void WaitForSeconds(float seconds, Action onDone)
    {
        StartCoroutine(Wait(new WaitForSeconds(seconds), onDone));
    }

    public void WaitUntil(Func<bool> condition, Action onDone)
    {
        StartCoroutine(WaitUntilRoutine(condition, onDone));
    }

    /// <summary>
    /// Calls elapsedSeconds every frame from 0, last with the full duration, then onDone.
    /// </summary>
    public void UpdateForSeconds(float seconds, Action<float> elapsedSeconds, Action onDone = null)
    {
        StartCoroutine(UpdateRoutine(seconds, elapsedSeconds, onDone));
    }

    private static IEnumerator Wait(object instruction, Action onDone)
    {
        yield return instruction;
        onDone();
    }

    private static IEnumerator WaitUntilRoutine(Func<bool> condition, Action onDone)
    {
        while (!condition())
            yield return null;
        onDone();
    }

    private static IEnumerator UpdateRoutine(float seconds, Action<float> elapsedSeconds, Action onDone)
    {
        for (var time = 0f; time < seconds; time += Time.deltaTime)
        {
            elapsedSeconds(time);
            yield return null;
        }
        elapsedSeconds(seconds);
        onDone?.Invoke();
    }
}
