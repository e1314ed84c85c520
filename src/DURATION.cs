/// <summary>
/// Durations in the seconds that CALRALIO_Timer.Wait takes.
/// </summary>
public static class DURATION
{
    public const float SECOND = 1f;
}
