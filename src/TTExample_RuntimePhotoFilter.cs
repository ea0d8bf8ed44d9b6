/*
 * Runtime demo that downloads an image into a texture, shows it beside a second texture, and
 * applies a chosen photo filter in the background. The worker's Begin runs on the main thread
 * inside OnGUI, its Update loop runs on a separate thread, and End runs back on the main thread
 * once Update sees that thread has finished, since Unity texture calls belong on the main thread.
 * A non-null currentWorker marks a job in progress and hides the buttons.
 */
using UnityEngine;
using System.Collections;
using System.Threading;

using BRIVIMEX.TextureTools;
using BRIVIMEX.TextureTools.Workers;

public class TTExample_RuntimePhotoFilter : MonoBehaviour {
	
	Texture2D loadedTexture;
	Texture2D effectTexture;
	
	/// <summary>
	/// Bound to the text field; LoadImage reads it each time it starts.
	/// </summary>
	string lastLoadURL = "http://i.imgur.com/cjkKP.jpg";
	
	Thread workerThread;
	TextureWorker currentWorker;
	TextureInfo tinfo;
	
	void Start () {
		this.loadedTexture = new Texture2D(1024, 1024, TextureFormat.ARGB32, false);
		this.effectTexture = new Texture2D(1024, 1024, TextureFormat.ARGB32, false);
		
		this.tinfo = new TextureInfo(1024, 1024);
		
		StartCoroutine("LoadImage");
	}
	
	void Update() {
		WorkerUpdate();
	}
	
	void OnGUI() {
		GUI.Label(new Rect(10, 10, 100, 20), "Image to Load");
		this.lastLoadURL = GUI.TextField(new Rect(110, 10, 300, 20), this.lastLoadURL);
		
		bool load = false;
		if(this.currentWorker == null) {
			load = GUI.Button(new Rect(410, 10, 70, 20), "LOAD");
		}
		
		Rect originalRect = new Rect(0, 40, 512, 512);
		GUI.DrawTexture(originalRect, this.loadedTexture);
		
		bool instaretro = false;
		bool sepia = false;
		bool warm70s = false;
		bool gray = false;
		
		if(this.currentWorker == null) {
			instaretro = GUI.Button(new Rect(522, 40, 100, 20), "InstaRetro");
			sepia = GUI.Button(new Rect(632, 40, 100, 20), "Sepia");
			warm70s = GUI.Button(new Rect(742, 40, 100, 20), "Warm 70s");
			gray = GUI.Button(new Rect(852, 40, 100, 20), "Grayscale");
		}
		
		Rect effectRect = new Rect(512, 70, 512, 512);
		GUI.DrawTexture(effectRect, this.effectTexture);
		
		if(load) {
			StartCoroutine("LoadImage");
		}
		
		if(instaretro || sepia || warm70s || gray) {
			if(instaretro) {
				this.currentWorker = new InstaRetroPhotoFilter();
			} else if(sepia) {
				this.currentWorker = new SepiaPhotoFilter();
			} else if(warm70s) {
				this.currentWorker = new Warm70PhotoFilter();
			} else {
				this.currentWorker = new GrayscaleTextureWorker();
			}
			// Begin must run before the thread starts, because the thread only calls Update.
			this.currentWorker.Begin(this.loadedTexture, this.tinfo);
		
			this.workerThread = new Thread(new ThreadStart(this.WorkerThread));
			this.workerThread.Priority = System.Threading.ThreadPriority.Normal;
			this.workerThread.Start();
		}
	}

	IEnumerator LoadImage()
	{
		WWW www = new WWW(this.lastLoadURL);
		yield return www;
		
		www.LoadImageIntoTexture(this.loadedTexture);
	}

	void WorkerThread() {
		bool done = false;
		while(!done) {
			done = this.currentWorker.Update();
		}
	}
	
	void WorkerUpdate() {
		if(this.currentWorker == null) {
			return;
		}
		
		// Polled each frame; End is called here rather than on the worker thread, and clearing
		// currentWorker brings the buttons back.
		if(!this.workerThread.IsAlive) {
			this.effectTexture = this.currentWorker.End();
			this.currentWorker = null;
			this.workerThread = null;
		}
	}
}
