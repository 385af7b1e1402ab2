// Stands in for the P31RestKit.MiniJSON namespace: src imports it (`using P31RestKit.MiniJSON;`)
// but calls nothing in it, so it holds only a placeholder that makes the namespace exist.
namespace P31RestKit.MiniJSON
{
	internal static class NamespacePlaceholder
	{
	}
}
