// The host: registers the scenes of src/Scenes by name, loads the one named on the command line
// (GameBasics by default, as the build would) and runs the engine stand-in's player on typed commands.
using System;
using UnityEngine;

public static class Program {
	public static void RegisterScenes() {
		Player.RegisterScene("GameBasics", GameBasicsScene.Build);
		Player.RegisterScene("Menu", MenuScene.Build);
		Player.RegisterScene("PhotoFilter", PhotoFilterScene.Build);
		Player.RegisterScene("GamePlay", GamePlayScene.Build);
	}

	public static int Main(string[] args) {
		RegisterScenes();
		string scene = args.Length > 0 ? args[0] : "GameBasics";
		if (!Player.HasScene(scene)) {
			Console.Error.WriteLine("no scene named " + scene);
			return 1;
		}
		Player.LoadScene(scene);
		Player.Say("loaded " + scene);
		Player.Run(Console.In);
		return 0;
	}
}
