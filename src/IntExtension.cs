/// <summary>
/// Counts set bits by clearing the lowest one per pass; 12 gives 2.
/// </summary>
public static class IntExtension
{
    public static int CountBits(this int value)
    {
        int count;

        for (count = 0; value != 0; count++)
        {
            value &= value - 1;
        }

        return count;
    }
}
