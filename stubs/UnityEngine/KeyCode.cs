// Stand-in for UnityEngine.KeyCode: the keys the game reads (values as in the engine).
namespace UnityEngine
{
    public enum KeyCode
    {
        Backspace = 8,
        Escape = 27,
        LeftShift = 304
    }
}
