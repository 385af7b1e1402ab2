// Stands in for the TWCore namespace: src imports it (`using TWCore;`) but calls nothing in it,
// so it holds only a placeholder that makes the namespace exist.
namespace TWCore
{
	internal static class NamespacePlaceholder
	{
	}
}
