// Stand-in for the engine's (Unity) WWW: reads a file:// or http:// URL on a task; a coroutine yielding it waits until it is done.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine {
	public class WWW : CustomYieldInstruction {
		static readonly HttpClient client = new HttpClient();
		bool done;
		byte[] data;
		string err;

		public WWW(string url) {
			Task.Run(async () => {
				byte[] d = null;
				string e = null;
				try {
					Uri uri = new Uri(url);
					if (uri.IsFile) {
						d = File.ReadAllBytes(uri.LocalPath);
					} else {
						using (HttpResponseMessage response = await client.GetAsync(uri)) {
							d = await response.Content.ReadAsByteArrayAsync();
							if (!response.IsSuccessStatusCode) e = (int)response.StatusCode + " " + response.ReasonPhrase;
						}
					}
				} catch (Exception ex) {
					e = ex.Message;
				}
				// The answer lands at the start of a frame, on the main thread.
				Player.Post(() => { data = d; err = e; done = true; });
			});
		}

		public override bool keepWaiting { get { return !done; } }

		// Replaces the texture with the downloaded PNG or JPEG image.
		public void LoadImageIntoTexture(Texture2D tex) {
			if (err != null || data == null || !tex.LoadImage(data)) Debug.LogError("WWW: no image to load" + (err != null ? ": " + err : ""));
		}
	}
}
