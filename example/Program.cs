// The start (issue 3 fills it).
public static class Program
{
    public static void Main(string[] args) { }
}
