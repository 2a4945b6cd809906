/*
 * Declares an empty internal class with no members or behavior.
 */
namespace ZeroClientApp
{
    internal class Insatll
    {
    }
}
