/*
 * Runs the host program twice as a separate dotnet process on one fresh data folder, checking its
 * exit code and what it prints. The first start must pass through the intro stages before the
 * selector. The second start, on the same folder, must go straight to the selector.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

public class StartTests
{
	// The start as its users run it: the host program in a process of its own, on a data folder.
	static string Start(string dir, out int exitCode)
	{
		ProcessStartInfo info = new ProcessStartInfo("dotnet");
		info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Host.dll"));
		info.ArgumentList.Add("--data");
		info.ArgumentList.Add(dir);
		info.RedirectStandardOutput = true;
		using (Process process = Process.Start(info))
		{
			// The output is read to its end before WaitForExit, because waiting first could stall
			// if the child fills the redirected pipe.
			string output = process.StandardOutput.ReadToEnd();
			process.WaitForExit();
			exitCode = process.ExitCode;
			return output;
		}
	}

	[Fact]
	public void J01_FirstStartPlaysTheIntroThenTheSelectorAndTheNextStartGoesStraightToIt()
	{
		// A new GUID-named folder gives the first start empty data.
		string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		int exitCode;

		string first = Start(dir, out exitCode);
		Assert.Equal(0, exitCode);
		Assert.Contains("Scenes: Loader -> TitleScreen -> Stage_0_16_9 -> Stage_1_16_9", first);
		Assert.Contains("BillingManager", first);
		Assert.Contains("IDCloudManagerAndroid", first);
		Assert.Contains("Selector: shown", first);

		// The same folder again, so the second start sees what the first one saved.
		string second = Start(dir, out exitCode);
		Assert.Equal(0, exitCode);
		Assert.Contains("Scenes: Loader -> TitleScreen -> SelectStage", second);
		Assert.Contains("Selector: shown", second);
	}
}
