// Stand-in for the Prime31 P31RestKit library: the game only names its namespace with a
// `using P31RestKit;`. A namespace with no type is not kept in the assembly, so it holds one
// internal marker type and nothing else.
namespace P31RestKit {
	internal static class Marker {
	}
}
