// The start: plays Unity's part for the game. Not written yet: it starts nothing.
namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            System.Console.WriteLine("The host does not start anything yet.");
            return 0;
        }
    }
}
