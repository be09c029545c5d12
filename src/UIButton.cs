/*
 * Wires the Button to the callback list lazily, on the first SetClickCallback or Btn access, so a
 * callback can be added before or after Awake.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A button whose clicks arrive through its UnityEngine.UI.Button and go to the registered
/// callbacks.
/// </summary>
public class UIButton : MonoBehaviour
{
    private Button _btn;
    private readonly List<Callback> _clickCallbacks = new List<Callback>();

    public Button Btn
    {
        get
        {
            // Hooking here means a caller reaching the Button directly still gets one wired to the
            // callbacks.
            Hook();
            return _btn;
        }
    }

    public void SetClickCallback(Callback onClick)
    {
        Hook();
        _clickCallbacks.Add(onClick);
    }

    public void RemoveClickCallback(Callback onClick)
    {
        // List.Remove drops only the first match, so a callback added twice still runs once more.
        _clickCallbacks.Remove(onClick);
    }

    public void RemoveAllClickCallback()
    {
        _clickCallbacks.Clear();
    }

    private void Hook()
    {
        if (_btn == null)
        {
            // Hook is the only place a Button is taken or added, and the null check makes the
            // listener go on it just once.
            _btn = GetComponent<Button>() ?? gameObject.AddComponent<Button>();
            _btn.onClick.AddListener(OnClick);
        }
    }

    private void OnClick()
    {
        // Iterating a copy lets a callback add or remove callbacks during the click without
        // breaking the loop.
        foreach (Callback callback in _clickCallbacks.ToArray())
        {
            callback();
        }
    }
}
