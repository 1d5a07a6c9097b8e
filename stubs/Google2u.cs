// Stand-in for the Google2u library, which the scripts only name in `using` lines.
namespace Google2u { }
