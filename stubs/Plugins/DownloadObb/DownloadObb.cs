// Stands in for the Android expansion file (OBB) downloader (DownloadObb): the data is in place,
// so a listener hears that the transfer completed on the next frame after it joins.
using System;

public static class DownloadObb
{
	static Action s_Completed;
	static bool s_bPending;

	public static event Action EventObbTransferCompleted
	{
		add
		{
			s_Completed += value;
			if (s_bPending)
				return;
			s_bPending = true;
			PluginFrame.Post(() =>
			{
				s_bPending = false;
				if (s_Completed != null)
					s_Completed();
			});
		}
		remove
		{
			s_Completed -= value;
		}
	}
}
