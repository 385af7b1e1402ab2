// Stands in for the IDFX namespace: src imports it (`using IDFX;`) but calls nothing in it,
// so it holds only a placeholder that makes the namespace exist.
namespace IDFX
{
	internal static class NamespacePlaceholder
	{
	}
}
