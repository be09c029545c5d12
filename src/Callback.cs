/// <summary>
/// The project's void delegate family, used for click handlers, broadcasts and async results.
/// Global, because files without <c>using UnityFramework;</c> name these types unqualified.
/// </summary>
public delegate void Callback();

public delegate void Callback<T>(T arg);

public delegate void Callback<T1, T2>(T1 arg1, T2 arg2);

public delegate void Callback<T1, T2, T3>(T1 arg1, T2 arg2, T3 arg3);
