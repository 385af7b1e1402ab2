/// <summary>
/// Editor variant that keeps the base cloud sync behaviour unchanged.
/// </summary>
public class IDCloudManagerEditor : IDCloudManager {

	#region Constructor / Destructor
	#endregion

	#region Runtime
	#endregion
}
