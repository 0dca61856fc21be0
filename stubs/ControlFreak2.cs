// Stand-in for the ControlFreak2 touch-controls asset: SpawEnemy names its namespace and calls nothing in it,
// so the namespace holds one empty type, which is what makes it exist for the compiler.
namespace ControlFreak2
{
    public static class TouchControls { }
}
