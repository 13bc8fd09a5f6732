// Stands in for the game's server: placeholder until the server stand-in lands.
namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            System.Console.WriteLine("GameServer: not written yet");
            return 0;
        }
    }
}
