// Stands in for the Parabox namespace: src imports it (`using Parabox;`) but calls nothing in it,
// so it holds only a placeholder that makes the namespace exist.
namespace Parabox
{
	internal static class NamespacePlaceholder
	{
	}
}
