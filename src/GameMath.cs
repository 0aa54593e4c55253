using System;

public static class GameMath
{
    // Type 1: whole seconds since the Unix epoch; any other type: milliseconds.
    public static long GetCurrTime(int type)
    {
        if (type == 1)
        {
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }
        return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }
}
