/*
 * Gives x modulo m as non-negative for positive m: mod(-1, 3) is -1 plus 3, so 2.
 */
using UnityEngine;

public class MathsFunctions
{
    public static int mod(int x, int m)
    {
        int r = x % m;
        return r < 0 ? r + m : r;
    }
}
