/*
 * Loads the start scene additively at startup, then moves the app between the menu and the
 * gameplay scene. The gameplay scene is loaded additively and asynchronously: at low priority when
 * preloaded, and at high priority once a session is requested. StartGameSessionCR waits for that
 * load and hides the menu. It then finds the game scene root through a DisabledGameSceneRef on a
 * tagged object, activates it and shows the game. ActiveGameScene records which of the two scenes
 * is showing.
 */
using UnityEngine;
using System.Collections;

public class GameBasicsManager : MonoBehaviour 
{
	#region Class members
	
	public string startScene;
	
	public static string debugLoadedFromScene = string.Empty;
	
	#endregion
	
	#region Singleton implementation
	
	static GameBasicsManager _current;
	public static GameBasicsManager Current
	{
		get
		{
			return _current;
		}
	}	
	
	void Awake ()
	{
		_current = this;
	}

	void OnDestroy()
	{
		_current = null;	
	}
	
	#endregion
	
	#region MonoBehavior	
	
	void Start () 
	{
		Application.LoadLevelAdditive(startScene);
		_activeGameScene = GameScenes.Menu;
	}
	
	#endregion
	
	#region Class members
		
	private GameScenes _activeGameScene;
	public GameScenes ActiveGameScene
	{
		get
		{
			return _activeGameScene;
		}
	}
		
	private AsyncOperation _loadingGamePlayAsyncOperation;
	
	private GameObject _gameSceneGameObject;

	#endregion 
	
	#region Loading logic
	
	public void LoadGamePlayScene()
	{
		if (_loadingGamePlayAsyncOperation == null)
		{
			// The first call starts a background load at low priority. Any later call only raises
			// the priority, so starting a session while a preload is running speeds it up instead
			// of loading the scene twice.
			Application.backgroundLoadingPriority = ThreadPriority.Low;
			_loadingGamePlayAsyncOperation = Application.LoadLevelAdditiveAsync("GamePlay");
		}
		else
		{
			Application.backgroundLoadingPriority = ThreadPriority.High;
		}
	}
	
	private IEnumerator JumpToGamePlayWhenReady()
	{		
		while (!_loadingGamePlayAsyncOperation.isDone)
		{
			yield return new WaitForEndOfFrame();
		}
		
		yield return new WaitForEndOfFrame();
		
		StartGameSession();
	}
	
	public bool IsGamePlayLoaded()
	{
		// Requires LoadGamePlayScene to have started the load, because the operation is null
		// before that.
		return _loadingGamePlayAsyncOperation.isDone;
	}
	
	public void GameSessionEnded()
	{
		GameManager.Current.HideGame();
		_activeGameScene = GameScenes.Menu;
		MenuManager.Current.ResetAndShowMenu();
	}
	
	#endregion
	
	public void StartGameSession()
	{
		TransactionManager.Current.SyncUnsyncedTransactionsAndCleanup();
		StartCoroutine(StartGameSessionCR());
	}
	
	private IEnumerator StartGameSessionCR()
	{
		// The loading view is shown only when the scene load has not started yet or the game scene
		// root has not been found yet.
		if (_loadingGamePlayAsyncOperation == null || _gameSceneGameObject == null)
		{			
			CutiesActivityView.Current.ShowLoadingActivityView();
			yield return new WaitForEndOfFrame();
		}
		
		LoadGamePlayScene();
		
		while (!_loadingGamePlayAsyncOperation.isDone)
		{
			yield return new WaitForEndOfFrame();
		}
		
		MenuManager.Current.HideMenu(true);
		
		_activeGameScene = GameScenes.Game;
		
		// Polls once a second until the tagged object and its DisabledGameSceneRef exist. Later
		// sessions reuse the cached root and skip this loop.
		while (_gameSceneGameObject == null)
		{
			GameObject disabledGameSceneRefGO = GameObject.FindGameObjectWithTag("DisabledGameSceneRef");		
			if (disabledGameSceneRefGO == null)
			{
				yield return new WaitForSeconds(1);
			}
			else
			{
				DisabledGameSceneRef disabledGameSceneRef = disabledGameSceneRefGO.GetComponent<DisabledGameSceneRef>();
				if (disabledGameSceneRef == null)
				{
					yield return new WaitForSeconds(1);
				}
				else
				{
					_gameSceneGameObject = disabledGameSceneRef.gameScene;
					
					_gameSceneGameObject.SetActiveRecursively(true);
				}
			}
		}
		
		GameManager.Current.ResetAndShowGame();
	}
}
