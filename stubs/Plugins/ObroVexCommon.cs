// Stand-in for the ObroVex.Common library namespace (the scripts import it and use nothing from it).
namespace ObroVex.Common
{
    internal static class Placeholder
    {
    }
}
