// The start: builds the scene that the game's scene file would hold.
namespace Host
{
    public static class MainScene
    {
        public static void Build()
        {
        }
    }
}
