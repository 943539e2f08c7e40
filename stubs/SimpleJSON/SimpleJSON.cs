// Stand-in for the SimpleJSON library: Menu imports its namespace and uses nothing of it,
// and no package registry serves it, so the namespace alone is declared here.
namespace SimpleJSON
{
	internal static class Namespace
	{
	}
}
