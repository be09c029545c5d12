/*
 * Shows on screen, with timestamps, when Unity calls Start, Update, the focus and pause callbacks,
 * and two Invoke timers. Every event is appended to one growing string displayed in a Text. One
 * timer repeats every second from the start; the other fires after twenty seconds and then
 * reschedules itself.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.Networking;

public class TestApplicationPause : MonoBehaviour
{
    string logStr = "";

    public Text txt;

    // Use this for initialization
    void Start()
    {
        log("Start");
		UnityFramework.DeviceEventHandle.Instance.CallFunction("HideSplash");
        InvokeFunc20();
        InvokeRepptingFunc1();
    }

    // Update is called once per frame
    void Update()
    {
        log("Update");
    }

    private void InvokeRepptingFunc1()
    {
        log("InvokeRepeating(func1, 0, 1)");
        // The timer methods are found by name, so renaming func1 or func20 stops the timers
        // without a compile error.
        InvokeRepeating("func1", 0, 1f);
    }

    private void func1()
    {
        log("func1 be called");
    }

    private void InvokeFunc20()
    {
        log("Invoke(func20,20)");
        Invoke("func20", 20);
    }

    private void func20()
    {
        log("func20 be called");
        // Rescheduling from inside the callback turns the one-shot Invoke into a repeating
        // twenty-second cycle.
        InvokeFunc20();
    }

    void OnApplicationFocus(bool focus)
    {
        log("OnApplicationFocus: focus=" + focus);
    }

    void OnApplicationPause(bool pause)
    {
        log("OnApplicationPause: pause=" + pause);
    }

    private void log(string content)
    {
        logStr = logStr + "\n" + DateTime.Now.ToLongTimeString() + "    " + content;
        txt.text = logStr;
    }

   
}
