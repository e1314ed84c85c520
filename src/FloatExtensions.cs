using UnityEngine;

public static class FloatExtensions
{
    // Floor a float value to an amount of decimal points
    // Call example: var nf:float = someValue.Floor(2);
    public static float Floor(this float value, int range = 0)
    {
        // Rounds toward negative infinity: 3.14159f.Floor(2) gives 3.14, and -1.234f.Floor(1)
        // gives -1.3.
        int multiplicator = (int)System.Math.Pow(10, range);
        return (float)(System.Math.Floor(value * multiplicator) / multiplicator);
    }
}
