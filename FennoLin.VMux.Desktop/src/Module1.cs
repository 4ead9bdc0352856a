/// <summary>
/// Declares an internal type with a static flag and an Initialize method whose body is empty.
/// </summary>
internal class Module1
{
    private static bool s_initialized;
    internal static void Initialize()
    {
    }
}
