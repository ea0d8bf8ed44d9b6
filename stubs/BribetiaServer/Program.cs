// Stand-in for the game's server: the program that runs it (--port N, --config FILE, --min-version X.Y.Z).
using System;
using System.Threading;

public static class BribetiaServerProgram {
	public static void Main(string[] args) {
		int port = 5080;
		string config = null, minVersion = null;
		for (int i = 0; i + 1 < args.Length; i += 2) {
			switch (args[i]) {
			case "--port": port = int.Parse(args[i + 1]); break;
			case "--config": config = args[i + 1]; break;
			case "--min-version": minVersion = args[i + 1]; break;
			default: Console.Error.WriteLine("unknown option " + args[i]); return;
			}
		}
		BribetiaServer server = new BribetiaServer();
		server.Start(port, config ?? BribetiaServer.FindDefaultConfig(), minVersion);
		Console.WriteLine("Game server stand-in on " + server.BaseUrl + (minVersion != null ? ", minimum version " + minVersion : ""));
		Thread.Sleep(Timeout.Infinite);
	}
}
