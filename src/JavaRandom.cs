using System;

/// <summary>
/// The pseudo-random generator of java.util.Random, so a seed gives the same mazes as it does in
/// Java: a 48-bit linear congruential generator with a scrambled seed.
/// </summary>
public class JavaRandom
{
    const long Multiplier = 0x5DEECE66DL;
    const long Addend = 0xBL;
    const long Mask = (1L << 48) - 1;

    long seed;

    public JavaRandom(long seed)
    {
        this.seed = (seed ^ Multiplier) & Mask;
    }

    /// <summary>
    /// Advances the state and returns its top bits.
    /// </summary>
    int next(int bits)
    {
        seed = (seed * Multiplier + Addend) & Mask;
        return (int)(seed >> (48 - bits));
    }

    /// <summary>
    /// Uniform in [0, bound). A power of two takes the high bits; any other bound rejects the
    /// draws that would favour small values.
    /// </summary>
    public int nextInt(int bound)
    {
        if (bound <= 0)
            throw new ArgumentException("bound must be positive");

        if ((bound & -bound) == bound)
            return (int)((bound * (long)next(31)) >> 31);

        int bits, val;
        do
        {
            bits = next(31);
            val = bits % bound;
        } while (bits - val + (bound - 1) < 0);
        return val;
    }
}
