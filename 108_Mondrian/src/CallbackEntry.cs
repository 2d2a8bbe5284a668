/// <summary>
/// Groups source, target and label strings with a callback taking two strings.
/// </summary>
internal struct CallbackEntry
{
    internal string Source;
    internal string Target;
    internal string Label;
    internal StatusCallback Callback;
}

internal delegate void StatusCallback(string p0, string p1);
