/// <summary>
/// Garbage kinds; Null comes first, so default(GarbageType) is Null.
/// </summary>
public enum GarbageType
{
    Null,
    Garbage,
    Bottle,
}
