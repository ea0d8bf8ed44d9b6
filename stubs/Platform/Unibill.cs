// Stands in for the Unibill billing plug-in: only its namespace, which IAPTesting imports and uses nothing from.
namespace Unibill {
	/// <summary>Declares the namespace; nothing calls it.</summary>
	public static class Placeholder {
	}
}
