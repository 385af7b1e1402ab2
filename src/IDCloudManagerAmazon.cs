/// <summary>
/// Platform variant that uses the base cloud sync behaviour unchanged.
/// </summary>
public class IDCloudManagerAmazon : IDCloudManager {

	#region Constructor / Destructor
	#endregion

	#region Runtime
	#endregion
}
