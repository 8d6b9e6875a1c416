/// <summary>
/// A parameterless callback returning bool that callers can store and later invoke as a completion
/// check.
/// </summary>
public delegate bool IsFinished();
