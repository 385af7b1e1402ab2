/*
 * Lets code outside components start and stop coroutines on the singleton's component, so those
 * coroutines run on that component.
 */
using System.Collections;
using UnityEngine;

public class CoroutineManager : TSingleton<CoroutineManager>
{
    /// <summary>
    /// Keep the IEnumerator passed here so it can be stopped later with the IEnumerator overload.
    /// </summary>
    public void StartChildCoroutine(IEnumerator childCoroutine)
    {
        StartCoroutine(childCoroutine);
    }

    public void StopChildCoroutine(IEnumerator childCoroutine)
    {
        StopCoroutine(childCoroutine);
    }

    public void StopChildCoroutine(string childCoroutine)
    {
        StopCoroutine(childCoroutine);
    }

    public void StopChildCoroutine(Coroutine childCoroutine)
    {
        StopCoroutine(childCoroutine);
    }

    public void StopAllChildCoroutines()
    {
        StopAllCoroutines();
    }
}
