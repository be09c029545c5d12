using System;

/// <summary>
/// Stands in for Umeng analytics: nothing is sent anywhere. Each call prints what it was asked,
/// on one line, and never affects the game flow.
/// </summary>
public class UmengHandle
{
    private static UmengHandle _instance;

    public static UmengHandle Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new UmengHandle();
            }
            return _instance;
        }
    }

    public void Event(UmengEvent e, string label = null)
    {
        if (label == null)
        {
            Console.WriteLine("Umeng Event " + e);
        }
        else
        {
            Console.WriteLine("Umeng Event " + e + " " + label);
        }
    }

    public void StartLevel(string levelId)
    {
        Console.WriteLine("Umeng StartLevel " + levelId);
    }

    public void FinishLevel(string levelId)
    {
        Console.WriteLine("Umeng FinishLevel " + levelId);
    }
}
