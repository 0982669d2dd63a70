/*
 * Runs an action after a scaled-time delay through a singleton component that is created on
 * demand.
 */
using System;
using System.Collections;
using UnityEngine;

public class BDelayInvoker : MonoBehaviour
{
    private static BDelayInvoker instance;

    public static BDelayInvoker Instance
    {
        get
        {
            if (instance == null)
            {
                // Reuses a GameObject named "Static Behaviours" if one exists, or creates it, and
                // adds a fresh component to it. OnDestroy clears the reference so the getter
                // builds a new one next time.
                GameObject intoObj = GameObject.Find("Static Behaviours");

                if (intoObj == null)
                {
                    intoObj = new GameObject("Static Behaviours");
                }

                instance = intoObj.AddComponent<BDelayInvoker>();
            }

            return instance;
        }
    }

    private void OnDestroy()
    {
        instance = null;
    }

    public void InvokeAfterDelay(Action _fn, float _time)
    {
        StartCoroutine(delay(_fn, _time));
    }

    private IEnumerator delay(Action _fn, float _time)
    {
        yield return new WaitForSeconds(_time);

        _fn();
    }
}
