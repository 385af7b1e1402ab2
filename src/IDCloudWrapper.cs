// The cloud wrapper the game calls: the editor's wrapper (IDClouder.cs), whose binding on the device keeps
// the player's cloud data on the game's server.
public class IDCloudWrapper : IDCloudWrapperEditor
{
}
