// Stand-in for the JsTween library, which the scripts only name in `using` lines.
namespace JsTween { }
