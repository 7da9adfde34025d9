/*
 * General code helpers.
 */
public static class CodeUtils {
    /// <summary>
    /// Exchanges the two referenced variables through a temporary copy.
    /// </summary>
    public static void Swap<T>(ref T a, ref T b) {
        T temp = a;
        a = b;
        b = temp;
    }
}
