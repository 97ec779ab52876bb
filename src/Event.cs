/// <summary>
/// Declares a shared parameterless delegate type for callbacks that return nothing.
/// </summary>
public static class Event
{
    public delegate void Void();
}
