// The start: plays the engine's part and no more. It sets the stand-ins' settings (data folder, server
// addresses, local player), starts the game-server stand-in on loopback, builds the first scene's objects,
// runs the frame loop and builds each scene the game loads (Scenes.cs). The engine stand-in prints each
// scene change ("Scene loaded: X") and the game's log.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

namespace Host
{
	public static class Program
	{
		// Frames of a run when the command line names none: 1500 frames of 1/30 s (50 s), enough to reach the
		// selector, also through the intro of a first run.
		public const int DEFAULT_FRAMES = 1500;

		// The game's server hosts (src: NetTransporter, NetConfig, SimpleConfigManager); all go to the one stand-in.
		public static readonly string[] SERVER_HOSTS = { "game-server.example", "game-reload-server.example", "server.example" };

		static int m_nExceptions;
		static List<string> m_vServices = new List<string>();
		static bool m_bSelectorVisible;
		static int m_nServerRequests;

		// Exceptions the game raised during the last run (the engine logs them and goes on).
		public static int Exceptions { get { return m_nExceptions; } }

		// The components of SystemManager's object at the end of the last run (the services it started).
		public static List<string> Services { get { return m_vServices; } }

		// Whether the stage selector was shown at the end of the last run.
		public static bool SelectorVisible { get { return m_bSelectorVisible; } }

		// Requests the game-server stand-in answered during the last run.
		public static int ServerRequests { get { return m_nServerRequests; } }

		// The same folder on every start, so a second start finds the first one's progress.
		public static string DefaultDataDir
		{
			get { return Path.Combine(Path.GetTempPath(), "arcade-shooter-host"); }
		}

		public static int Main(string[] args)
		{
			int nFrames = DEFAULT_FRAMES;
			string strDataDir = DefaultDataDir;
			string strFirstScene = Scenes.FIRST_SCENE;
			for (int i = 0; i < args.Length; i++)
			{
				int n;
				if (args[i] == "--data" && i + 1 < args.Length)
				{
					strDataDir = args[++i];
				}
				else if (args[i] == "--scene" && i + 1 < args.Length)
				{
					// Another build's first scene: the support tool's ("Refund").
					strFirstScene = args[++i];
				}
				else if (int.TryParse(args[i], NumberStyles.None, CultureInfo.InvariantCulture, out n) && n > 0)
				{
					nFrames = n;
				}
				else
				{
					Console.Error.WriteLine("Usage: Host [frames] [--data <folder>] [--scene " + Scenes.SUPPORT_TOOL_SCENE + "]  (default " + DEFAULT_FRAMES + " frames, data in " + DefaultDataDir + ")");
					return 2;
				}
			}

			try
			{
				List<string> vScenes = Run(nFrames, strDataDir, strFirstScene);
				Console.WriteLine("Scenes: " + string.Join(" -> ", vScenes));
				Console.WriteLine("Services: " + string.Join(", ", m_vServices));
				Console.WriteLine("Selector: " + (m_bSelectorVisible ? "shown" : "not shown") + "; server requests: " + m_nServerRequests);
				if (m_nExceptions > 0)
				{
					Console.WriteLine("Exceptions: " + m_nExceptions);
					return 1;
				}
				return 0;
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("Unhandled exception: " + e);
				return 1;
			}
		}

		// One run of the game (or of the build whose first scene is strFirstScene): the first scene, then nFrames
		// frames. Returns the scenes loaded, in order. Progress is kept in strDataDir between runs.
		public static List<string> Run(int nFrames, string strDataDir, string strFirstScene)
		{
			List<string> vScenes = new List<string>();
			m_nExceptions = 0;
			m_vServices = new List<string>();
			m_bSelectorVisible = false;
			m_nServerRequests = 0;
			CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;

			TextWriter coConsole = Console.Out;
			Console.SetOut(new LogWatch(coConsole));

			EngineLoop.Reset();
			PluginSettings.Reset();
			Kit.Reset();
			EngineLoop.PersistentDataPath = strDataDir;
			PluginSettings.LocalPlayerName = "Pilot";

			GameServer.Server coServer = new GameServer.Server();
			coServer.Start();
			EngineLoop.AddressMap.Clear();
			foreach (string strHost in SERVER_HOSTS)
			{
				EngineLoop.AddressMap[strHost] = coServer.BaseAddress;
			}

			EngineLoop.SceneBuilder = strScene =>
			{
				vScenes.Add(strScene);
				Scenes.Build(strScene);
			};

			try
			{
				// The first scene of the build.
				Application.LoadLevel(strFirstScene);
				for (int i = 0; i < nFrames && !EngineLoop.QuitRequested; i++)
				{
					EngineLoop.Step();
					Kit.Tick();
				}
				Look(coServer);
			}
			finally
			{
				EngineLoop.Reset();
				EngineLoop.SceneBuilder = null;
				EngineLoop.AddressMap.Clear();
				coServer.Stop();
				Console.SetOut(coConsole);
			}
			return vScenes;
		}

		// What the run reached: SystemManager's services, the selector, the server's work.
		static void Look(GameServer.Server coServer)
		{
			m_vServices = new List<string>();
			SystemManager coSystem = UnityEngine.Object.FindObjectOfType<SystemManager>();
			if (coSystem != null)
			{
				foreach (MonoBehaviour coService in coSystem.GetComponents<MonoBehaviour>())
				{
					if (coService != coSystem)
					{
						m_vServices.Add(coService.GetType().Name);
					}
				}
			}
			DialogSelectStage coSelector = UnityEngine.Object.FindObjectOfType<DialogSelectStage>();
			m_bSelectorVisible = coSelector != null && coSelector.Visible;
			m_nServerRequests = coServer.Requests.Count;
		}

		// Passes the console output on and counts the exceptions the engine logs.
		class LogWatch : TextWriter
		{
			readonly TextWriter m_coOut;

			public LogWatch(TextWriter coOut)
			{
				m_coOut = coOut;
			}

			public override Encoding Encoding
			{
				get { return m_coOut.Encoding; }
			}

			public override void Write(char c)
			{
				m_coOut.Write(c);
			}

			public override void Write(string strText)
			{
				m_coOut.Write(strText);
			}

			public override void WriteLine(string strLine)
			{
				if (strLine != null && strLine.StartsWith("Exception: ", StringComparison.Ordinal))
				{
					m_nExceptions++;
				}
				m_coOut.WriteLine(strLine);
			}

			public override void Flush()
			{
				m_coOut.Flush();
			}
		}
	}
}
