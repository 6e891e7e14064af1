// Stand-in for GALRENO.UniformAppServices (the maker's library, not available): namespaces that src/ names only in a using.
namespace GALRENO.UniformAppServices.ApplicationHosting
{
	internal static class NamespacePlaceholder { }
}

namespace GALRENO.UniformAppServices.HelperServices
{
	internal static class NamespacePlaceholder { }
}
