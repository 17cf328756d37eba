// Stand-in for the Json library's namespace (outside library, not rebuilt): src imports it (Stage, Mission)
// but uses none of its members, so it holds no public type.
namespace Json
{
	static class Unused
	{
	}
}
