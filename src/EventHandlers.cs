/// <summary>
/// Declares callbacks for integer event codes, native signed-byte error text and progress values.
/// </summary>
public delegate void EventDelegate(int @event);

public unsafe delegate void MessageDelegate(sbyte* error);

public delegate void ProgressDelegate(int progress);
