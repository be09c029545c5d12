/*
 * Logs Start, OnEnable, OnDisable and OnDestroy as Unity calls them, showing a component's
 * lifecycle order.
 */
using UnityEngine;

public class Test1 : MonoBehaviour
{

    void Start()
    {
        Debug.Log("Start");
    }

    void OnEnable()
    {
        Debug.Log("OnEnable");
    }

    void OnDisable()
    {
        Debug.Log("OnDisable");
    }

    void OnDestroy()
    {
        Debug.Log("OnDestroy");
    }
}
