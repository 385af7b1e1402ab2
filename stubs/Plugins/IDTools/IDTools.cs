// Stands in for the IDTools namespace: src imports it (`using IDTools;`) but calls nothing in it,
// so it holds only a placeholder that makes the namespace exist.
namespace IDTools
{
	internal static class NamespacePlaceholder
	{
	}
}
