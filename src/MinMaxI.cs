/*
 * Serializable struct of four integers, a min/max pair and a minLimit/maxLimit pair, with no
 * ordering enforced between them.
 */
using System;

[Serializable]
public struct MinMaxI
{
    public int min;
    public int max;

    public int minLimit;
    public int maxLimit;
}
