/// <summary>
/// Variant that keeps the base cloud sync behaviour unchanged.
/// </summary>
public class IDCloudManagerWP : IDCloudManager {

	#region Constructor / Destructor
	#endregion

	#region Runtime
	#endregion
}
