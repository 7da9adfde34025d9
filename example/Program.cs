// The host's part: what Unity's player does with the scenes (README, "Start").
public static class Program
{
    public static int Main(string[] args)
    {
        return 0;
    }
}
