/// <summary>
/// Plain record of news fields with no behaviour of its own.
/// </summary>
public class cNewsData
{
	public string uid;
	public int typ;
	public int s;
	public int d;
	public int n;
}
