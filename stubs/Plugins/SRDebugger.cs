// Stand-in for the two SRDebugger types that src's copy of its service interfaces (src/NorvaLix/Enums.cs) names
// and does not define. Nothing in src reads their members.
namespace SRDebugger
{
    /// <summary>A bug report to send.</summary>
    public class BugReport
    {
    }
}

namespace SRDebugger.Services
{
    /// <summary>A line of the debug console.</summary>
    public class ConsoleEntry
    {
    }
}
