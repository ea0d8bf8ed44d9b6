/*
 * Runs one timed session of a grid-matching game. It resets and shows the board, reads pointer
 * input each frame to build a chain of connected blocks, and on release scores the chain, destroys
 * it with any blocks caught in bomb blasts, and refills the grid from the top. The selected-block
 * list, the set of bomb-highlighted blocks, the score, the global multiplier and two power bars
 * are reset in ResetAndShowGame and shared by Update, the match attempt and the end-of-time
 * coroutine. The countdown timer's callbacks, registered in Start, drive the time label, the
 * ending warning and the final sequence, which may fire booster matches before stats, rewards and
 * the game-over screen. A static Current reference, set in Awake and cleared in OnDestroy, gives
 * other code the live instance.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SelectState = ColorBlock.SelectState;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Cap for the global multiplier. Once _globalScoreMultiplier reaches 9, the multiplier bar is
    /// held at zero and no further multiplier blocks are queued into refills. A multiplier block
    /// already on the board still adds one when it is destroyed.
    /// </summary>
    private const int MAX_MULTIPLIER = 9;
    /// <summary>
    /// Chooses what destroying a multiplier block does. SingeMoveMultiplier sets _scoreMultiplier
    /// to 2, while every other mode raises the global multiplier by one for the rest of the
    /// session.
    /// </summary>
    public MultiplierMode multiplierMode = MultiplierMode.GlobalMultiplier;
	
	public Transform gameSceneParentObject;
	public Transform gameSceneParentHidePosition;
	/// <summary>
	/// Filled in Awake from where the scene places the game root, before the root is moved to the
	/// hide position; ResetAndShowGame moves the root back here.
	/// </summary>
	private Vector3 _gameSceneParentShowPosition;
	
	public bool showDebugInfoAfterGame = false;
	/// <summary>
	/// Passed to GenerateLevel on each reset, where its character codes are summed into the level
	/// number handed to the grid; the empty default gives 0.
	/// </summary>
	private string _inputLevelCode = string.Empty;
	private bool _inputShowLevelInput = true;
	
	public PowerBar timeLeftBar;
	public PowerBar powerBarClock;
	public PowerBar multiplier2XClock;
	public SpriteText globalScoreMultiplierLabel;
	public SpriteText scoreLabel;
	public SpriteText timeRemainingLabel;
	public GameEndingWarning gameEndingWarning;
	public BlocksGrid blocksGrid;
	public PackedSprite gameBg;
	public CountdownTimer countDownTimer;
	public GameOverModal gameOverModal;
	public GameObject topMenuBar;
	public Transform pauseModal;
	public GetReadyCountdown getReadyCountdown;
	public Transform blackDimOverlayBlocker;
	/// <summary>
	/// Captured in Awake and restored on reset and resume. Its z is also the depth used when the
	/// pause modal is brought in, and the base for the dim blocker's depth.
	/// </summary>
	private Vector3 _pauseModalOriginalLocalPosition;
	private Vector3 _timeBarOriginalLocalPosition;
	private Vector3 _topMenuBarOriginalLocalPosition;
	private ColorBlockSpawner _colorBlockSpawner;
	/// <summary>
	/// The chain being built, in touch order. The last entry is the newest block, which connection
	/// checks, backtracking and the score text position all rely on.
	/// </summary>
	private List<ColorBlock> _selectedBlocks = new List<ColorBlock>();
	/// <summary>
	/// Blocks currently shown in the bomb-selected state. SelectedBlocksChanged rebuilds this set
	/// from scratch and swaps it in, so it mirrors the bombs in the present chain.
	/// </summary>
	private HashSet<ColorBlock> _blocksSelectedByOtherBlocks = new HashSet<ColorBlock>();
	private int _score;
	private float _scoreMultiplier = 1f;
	/// <summary>
	/// Cleared at the start of each match attempt and appended to by DestroyBlocksCR once for each
	/// block it despawns. Its length and colours decide the scored amount.
	/// </summary>
	private List<DestroyedBlockInfo> _lastDestroyedBlocksInfo = new List<DestroyedBlockInfo>();
	private MatchStat _currentMatchStat;
	/// <summary>
	/// Both maxima start from settings on each reset. Each is multiplied by a growth factor
	/// whenever its full bar is spent, so each later clock or multiplier block costs more.
	/// </summary>
	private float _powerBarClockMaximum;
	private float _powerBarMultiplierMaximum;
	/// <summary>
	/// Keeps the end-of-time boosters to one run per session, since TimeEndedCR can run again after
	/// clocks push the timer back above zero.
	/// </summary>
	private bool _boostsUsedAtTimeEnding;
    /// <summary>
    /// When set, chains of one or two blocks may match and the scored counts are padded to 3. Awake
    /// and OnPrepareForRelease force it off.
    /// </summary>
    public bool debugAllowMatchingLessThan3 = false;
	
	// Public properties.
	private bool _gamePlayIsRunning;
	public bool GamePlayIsRunning {
		get { return _gamePlayIsRunning; }
	}
	
    /// <summary>
    /// Set while a wild bomb goes off. The next refill passes its negation as the spawner's last
    /// flag.
    /// </summary>
    private bool _wildGuyUsedLastMatch;

    /// <summary>
    /// The profile's total level read at reset, before this session's rewards are added. It goes to
    /// the game-over modal with the score.
    /// </summary>
    private double _levelBeforeGameStart;
    public double LevelBeforeGameStart
    {
        get { return _levelBeforeGameStart; }
    }
	
	// Background color tweening.
	private Color _dimmedBackgroundColor = new Color(0.25f, 0.25f, 0.25f, 1f);
	private Color _fullBackgroundColor = new Color(0.5f, 0.5f, 0.5f, 1f);
	
	/// <summary>
	/// While true, Update ignores input. A normal match locks and unlocks within one call, but a
	/// final-bang match leaves it locked until TimeEndedCR resumes play.
	/// </summary>
	private bool _lockMatching = false;
	/// <summary>
	/// True from a press until the first frame the button is no longer held; that release triggers
	/// a match attempt.
	/// </summary>
	private bool _selectingBlocks = false;
	private bool _gameIsPaused = false;
	public bool GameIsPaused {
		get {
			return _gameIsPaused;
		}
	}
	public int GlobalScoreMultiplier{
		get { return _globalScoreMultiplier; }
	}
	
	private bool _isGameOver = false;
	public bool IsGameOver {
		get { return _isGameOver; }
	}
	
    /// <summary>
    /// Set when the end sequence begins, and cleared again if extra time was added during it so
    /// play continues.
    /// </summary>
    private bool _isTimeOver = false;
	/// <summary>
	/// Starts at 1 on every reset and grows by one per destroyed multiplier block in global mode.
	/// It scales the added score and is shown as a number followed by "X".
	/// </summary>
	private int _globalScoreMultiplier = 1;
	// Singleton variable. Use "GameManager.Current" to talk.
	private static GameManager _current = null;
	/// <summary>
	/// Points to the live instance from Awake until OnDestroy; callers get null before Awake or
	/// after the object is destroyed.
	/// </summary>
	public static GameManager Current {
		get { return _current; }
	}

    /// <summary>
    /// The show position must be read before the root is moved to the hide position, or a reset
    /// would restore the hidden place instead.
    /// </summary>
    void Awake()
    {
        debugAllowMatchingLessThan3 = false;
        // Singleton fetch.
		_current = this;
		_gameSceneParentShowPosition = gameSceneParentObject.position;
		gameSceneParentObject.position = gameSceneParentHidePosition.position;
		// The spawner is created once for the object's lifetime; level generation and every refill
		// draw from it.
		_colorBlockSpawner = new ColorBlockSpawner (blocksGrid);
		_pauseModalOriginalLocalPosition = pauseModal.transform.localPosition;
		_topMenuBarOriginalLocalPosition = topMenuBar.transform.localPosition;
	}
	
    /// <summary>
    /// The timer gets its tick and end callbacks here, with the base session length. Each reset
    /// restarts it with a length that may include booster time.
    /// </summary>
    void Start()
    {
        GameScreensManager.Current.RegisterScreen(gameOverModal);

        countDownTimer.Initialize(OnCountdownTimerTick, OnCountdownTimerEnded,
            GameSettingsManager.Current.GetActiveGameSettings().gameSessionLength);
    }
	
    void OnDestroy()
    {
        // Clears the static reference so other code does not reach a destroyed manager.
        _current = null;
    }
	
	public void HideGame() {
		gameSceneParentObject.position = gameSceneParentHidePosition.position;
	}
	
	private void MoveOutDimBlocker() {
		blackDimOverlayBlocker.position = new Vector3 (0f, 30f, 0f);
	}
	
	/// <summary>
	/// Places the dim overlay at the origin at the given depth. Callers pass the pause modal's
	/// depth plus 0.1, so the overlay and the modal sit at separate depths.
	/// </summary>
	private void MoveInDimBlocker(float z) {
		blackDimOverlayBlocker.position = new Vector3 (0f, 0f, z);
	}
	
	/// <summary>
	/// Must run before every session. It resets all per-session state, rebuilds the board, then
	/// chains the tutorial, the get-ready countdown and finally the running state, so input and the
	/// timer start only after both callbacks. For example, a 60 second session with a longer-match
	/// booster of 15 extra seconds gives a time bar maximum of 75 and a label of "01:15".
	/// </summary>
	public void ResetAndShowGame()
	{
		TrackGameSessionStarted ();
		MoveOutDimBlocker ();
		_boostsUsedAtTimeEnding = false;
        // Read before any of this session's rewards are registered, so the game-over modal
        // receives the level the player held at the start.
        _levelBeforeGameStart = AppManager.Current.cutiesPlayerProfile.GetTotalLevel();

        _gameIsPaused = false;
        _gamePlayIsRunning = false;
		gameEndingWarning.StopWarning ();
		pauseModal.transform.localPosition = _pauseModalOriginalLocalPosition;
        topMenuBar.transform.localPosition = _topMenuBarOriginalLocalPosition;
		CutiesActivityView.Current.HideActivityView ();
		_currentMatchStat = MatchStat.CreateEmpty ();
        _powerBarClockMaximum = GameSettingsManager.Current.GetActiveGameSettings().maxClockBarBaseValue;
		powerBarClock.SetMaximum (_powerBarClockMaximum);
        _powerBarMultiplierMaximum = GameSettingsManager.Current.GetActiveGameSettings().maxMultiplierBarBaseValue;
		multiplier2XClock.SetMaximum (_powerBarMultiplierMaximum);

        float totalGameSessionLength = GameSettingsManager.Current.GetActiveGameSettings().gameSessionLength;
        if (AppManager.Current.UsingBooster(BoosterType.LongerMatch))
        {
            totalGameSessionLength += GameSettingsManager.Current.GetActiveGameSettings().boosterLongerMatch.extraTime;
        }
        timeLeftBar.SetMaximum(totalGameSessionLength);
        timeLeftBar.SetPower(totalGameSessionLength);
        
		// The grid is emptied before GenerateLevel fills it again.
		blocksGrid.Clear ();
		
		_score = 0;
		_globalScoreMultiplier = 1;
		_isGameOver = false;
		_isTimeOver = false;
		_lastDestroyedBlocksInfo.Clear ();
		_lockMatching = false;
		_scoreMultiplier = 1f;
		_selectedBlocks.Clear ();
		_blocksSelectedByOtherBlocks.Clear ();
		_selectingBlocks = false;
        _wildGuyUsedLastMatch = false;
		
		scoreLabel.Text = StringFormatter.GetThousandFormattedText(_score);
		
		powerBarClock.Clear ();
		multiplier2XClock.Clear ();
		
		gameSceneParentObject.position = _gameSceneParentShowPosition;
		
		GenerateLevel (_inputLevelCode);
        gameEndingWarning.AnchorSprites();
		UpdateLabels ();
		
		TimeSpan time = TimeSpan.FromSeconds(totalGameSessionLength);
		// Shows only minutes and seconds, two digits each: 75 seconds becomes "01:15".
		timeRemainingLabel.Text = string.Format ("{0:D2}:{1:D2}", time.Minutes, time.Seconds);
		
		MenuManager.Current.DisableUIBlocker ();
		
		// The running flag, music, stat timer and countdown start only in the innermost callback,
		// after the tutorial closes and the get-ready countdown completes.
		TutorialManager.Current.ShowTutorial (() => {
			MenuManager.Current.DestroyTutorialScreen();
			
			getReadyCountdown.StartCountdown (() => {
				SetGamePlayIsRunning (true);
				MusicManager.Current.StartGameMusic ();
				_currentMatchStat.StartTimer ();
				// Uses the booster-adjusted length rather than the base length given in Start.
				countDownTimer.ResetAndStartTimer (totalGameSessionLength);
			} );
		} );
	}
	
	/// <summary>
	/// Also pauses another manager's automatic login while gameplay runs, and lifts that pause when
	/// gameplay stops.
	/// </summary>
	private void SetGamePlayIsRunning(bool isRunning) {
		_gamePlayIsRunning = isRunning;
		BribetiaManager.Current.PauseAutoLogin = _gamePlayIsRunning;
	}
	
	private void DebugGivePowerup(BlockType blockType)
	{
		DebugGivePowerupCR (blockType);
	}
	
	/// <summary>
	/// Swaps a random settled normal gem for a block of the given type. The gem is destroyed as if
	/// by a powerup, then a single spawn of that type takes the gem's colour and drops in from the
	/// top.
	/// </summary>
	private void DebugGivePowerupCR (BlockType blockType) {
		
		ColorBlock block = DebugGetRandomUnselectedNormalColorBlock();
		DestroyBlocksCR(block, DestroyedBy.Powerup, block.blockColor);
        ColorBlockSpawnInfo[] spawnInfo = _colorBlockSpawner.GetSingleBlockOfTypeWithRandomColorSpawn(blockType);
        spawnInfo[0].blockColor = block.blockColor;
        blocksGrid.FillWithNewBlocksFromTop(spawnInfo, null);
    }

	
	/// <summary>
	/// Makes up to 25 random draws for a normal gem that is unselected and not falling. If none
	/// qualifies, the first block in the grid list is returned regardless of its type or state.
	/// </summary>
	private ColorBlock DebugGetRandomUnselectedNormalColorBlock() {
		bool fail = false;
		
		int tryAmount = 0;
		while(!fail) {
			tryAmount ++;
			if(tryAmount > 25) {
				break;
			}
			
			ColorBlock block = blocksGrid.AllColorBlocks[UnityEngine.Random.Range(0, blocksGrid.AllColorBlocks.Count)];
			
			if(block.blockType == BlockType.NormalGem) {
				if(block.SelectionState == SelectState.Unselected) {
					if(!block.IsFallingInPlace) {
						return block;
					}
				}
			}
		}
		
		return blocksGrid.AllColorBlocks[0];
	}
	
	/// <summary>
	/// Runs on each timer tick. At 10 seconds or less the warning starts, and above that it stops,
	/// so a clock pickup that lifts 9 seconds to 14 ends the warning.
	/// </summary>
	private void OnCountdownTimerTick() {
		int intTimeRemaining = countDownTimer.GetTimeRemainingInt ();
		if(intTimeRemaining <= 10) {
			if(!gameEndingWarning.WarningRunning) {
				gameEndingWarning.BeginWarning();
			}
		}
		else {
			if(gameEndingWarning.WarningRunning) {
				gameEndingWarning.StopWarning();
			}
		}
		
		// The bar is set from whole seconds, so it moves in steps of one.
		timeLeftBar.SetPower (intTimeRemaining);
		UpdateLabels ();
	}
	
	private void OnCountdownTimerEnded() {
		TimeEnded ();
	}
	
    /// <summary>
    /// Only a pause while gameplay runs opens the pause modal; a pause during the tutorial or the
    /// get-ready countdown does nothing here.
    /// </summary>
    void OnApplicationPause(bool pause) {
        if (pause && _gamePlayIsRunning) {
            PauseGame();
        }
    }
    
    /// <summary>
    /// Ignored once the game or the time is over. A time scale of 0 freezes everything driven by
    /// scaled time until ResumeGame restores 1.
    /// </summary>
    public void PauseGame() {
		if(!_isGameOver && !_isTimeOver) {
			MoveInDimBlocker(_pauseModalOriginalLocalPosition.z + 0.1f);
			_gameIsPaused = true;
			pauseModal.transform.localPosition = new Vector3(0f, 0f, _pauseModalOriginalLocalPosition.z);
			Time.timeScale = 0f;
		}
	}
	
    /// <summary>
    /// Unconditional, so it restores normal time even when PauseGame had returned early.
    /// </summary>
    public void ResumeGame() {
		MoveOutDimBlocker ();
		_gameIsPaused = false;
		Time.timeScale = 1f;
		pauseModal.transform.localPosition = _pauseModalOriginalLocalPosition;
	}

    /// <summary>
    /// When TryToAsk returns true, this call does not load the menu.
    /// </summary>
    public void LoadMenu()
    {
        if (!AppManager.Current.askForReview.TryToAsk())
        {
            LoadMenuNow();
        }
    }

	/// <summary>
	/// The abort event is sent only when the session has not already ended. The time scale is reset
	/// first because this can be reached while paused; GameOver then stops the timer, music and
	/// coroutines.
	/// </summary>
	public void LoadMenuNow() {
		if (!_isGameOver) {
			TrackGameSessionAborted ();
		}
		Time.timeScale = 1f;
		_gameIsPaused = false;
		GameOver ();
		GameBasicsManager.Current.GameSessionEnded ();
    }
	
	/// <summary>
	/// Turns off both debug switches and confirms with a message box.
	/// </summary>
	public void OnPrepareForRelease() {
		MsgBox.Show("GameManager prepared for release!");
		debugAllowMatchingLessThan3 = false;
		showDebugInfoAfterGame = false;
	}
	
	/// <summary>
	/// Like LoadMenu, does nothing further when TryToAsk returns true. Otherwise it resets the time
	/// scale, which may still be 0 from a pause, before leaving for the next session.
	/// </summary>
	public void Replay() {
		if (!AppManager.Current.askForReview.TryToAsk())
		{
			Time.timeScale = 1f;
			MenuManager.Current.StartOrGotoPowerupScreen();
		}
	}
	
	private string _lastGameSessionId;
	
	/// <summary>
	/// Each session gets a new id, which the aborted and ended events reuse so all events of one
	/// session can be joined. Selected boosters are sent as their enum names.
	/// </summary>
	private void TrackGameSessionStarted() {
		_lastGameSessionId = HummingbirdTracker.Current.GenerateID ();
		Hashtable eventProperties = new Hashtable ();
		eventProperties.Add ("GameSessionId", _lastGameSessionId);
		ArrayList selectedBoosterArray = new ArrayList ();
		foreach (BoosterType boosterType in AppManager.Current.selectedBoosterTypes) {
			selectedBoosterArray.Add(boosterType.ToString());
		}
		eventProperties.Add ("SelectedBoosters", selectedBoosterArray);
		
		HummingbirdTracker.Current.TrackEvent ("GameSessionStarted", eventProperties);
	}
	
	private void TrackGameSessionAborted() {
		Hashtable eventProperties = new Hashtable ();
		eventProperties.Add ("GameSessionId", _lastGameSessionId);
		
		HummingbirdTracker.Current.TrackEvent ("GameSessionAborted", eventProperties);
	}
	
	private void TrackGameSessionEnded() {
		Hashtable eventProperties = new Hashtable ();
		eventProperties.Add ("GameSessionId", _lastGameSessionId);
		
		HummingbirdTracker.Current.TrackEvent ("GameSessionEnded", eventProperties);
	}
	
	/// <summary>
	/// Makes sure the board offers a move. It scans cells in row order; at each block with a
	/// same-colour neighbour it records the first such pair seen, then checks whether that
	/// neighbour in turn has a same-colour neighbour. The scan stops at the first success. If none
	/// is found, FixGrid recolours blocks using the recorded pair, or a random spot when no pair
	/// was found.
	/// </summary>
	public void CheckGridAndFixToValid()
	{
		bool haveFirstMatch = false;
			int[] firstPos = new int[2];
			int[] secondPos = new int[2];
			int[] tempArray = new int[2];
		
			bool validStateFound = false;
			for(int row = 0; row < blocksGrid.Rows; row++)
			{
				for(int column = 0; column < blocksGrid.Columns; column++)
				{
					// The neighbour's position is written into this array only on a match, so it
					// is read only after a true result.
					int[] secondBlockPos = new int[2];
					if(CheckIfBlockMovesHaveMatch(row, column, secondBlockPos))
					{
						if(!haveFirstMatch)
						{
							firstPos[0] = row;
							firstPos[1] = column;
							secondPos[0] = secondBlockPos[0];
							secondPos[1] = secondBlockPos[1];
							haveFirstMatch = true;
						}
						
						if(CheckIfBlockMovesHaveMatch(secondBlockPos[0], secondBlockPos[1], tempArray))
						{
							validStateFound = true;
						}
					}
					
					if(validStateFound)
					{
						break;
					}
				}
				
				if(validStateFound)
					break;
			}
		
			if(validStateFound == false)
			{
				FixGrid(firstPos, secondPos, haveFirstMatch);
			}
	}
	
	
	/// <summary>
	/// With a recorded pair, a third cell next to the second is picked, and the second and third
	/// take the first block's colour, giving three of one colour together; the edge branches keep
	/// the third cell inside the grid. Without a pair, two cells stepped away from a random start
	/// are recoloured to match the start block.
	/// </summary>
	private void FixGrid(int[] firstPos, int[] secondPos, bool haveTwoMatches)
	{
		int[] thirdPos = new int[2]; 
		if(haveTwoMatches)
		{
			// Second block in the bottom-right corner: if the first sits to its left, the third is
			// the cell above, otherwise the one to its left. For example, first (6,4) and second
			// (6,5) on a 7 by 6 grid give third (5,5).
			if(secondPos[0] == (blocksGrid.Rows - 1) && secondPos[1] == (blocksGrid.Columns - 1))
			{
				if(firstPos[1] == secondPos[1] - 1)
				{
					thirdPos[0] = secondPos[0] - 1;
					thirdPos[1] = secondPos[1];
				}
				else
				{
					thirdPos[0] = secondPos[0];
					thirdPos[1] = secondPos[1] - 1;
				}
			}
			else if(secondPos[0] == (blocksGrid.Rows - 1))
			{
				if(firstPos[1] == secondPos[1] + 1)
				{
					thirdPos[0] = secondPos[0] - 1;
					thirdPos[1] = secondPos[1];
				}
				else
				{
					thirdPos[0] = secondPos[0];
					thirdPos[1] = secondPos[1] + 1;
				}
			}
			else if(secondPos[1] == (blocksGrid.Columns - 1))
			{
				if(firstPos[1] == secondPos[1] - 1)
				{
					thirdPos[0] = secondPos[0] + 1;
					thirdPos[1] = secondPos[1];
				}
				else
				{
					thirdPos[0] = secondPos[0];
					thirdPos[1] = secondPos[1] - 1;
				}
			}
			else
			{
				thirdPos[0] = secondPos[0];
				thirdPos[1] = secondPos[1];
				ModifyWithRandomDirection(thirdPos);
			}
			
			ColorBlock firstBlock = blocksGrid.GetColorBlock(firstPos[0], firstPos[1], 0);
			ColorBlock secondBlock = blocksGrid.GetColorBlock(secondPos[0], secondPos[1], 0);
			ColorBlock thirdBlock = blocksGrid.GetColorBlock(thirdPos[0], thirdPos[1], 0);
			
			secondBlock.ChangeBlockColor(firstBlock.blockColor);
			thirdBlock.ChangeBlockColor(firstBlock.blockColor);
		}
		else
		{
			int[] fourthPos = new int[2]; 
			// Random.Range with int bounds excludes the upper bound, so the start lies at most at
			// Rows-3 and Columns-3. Two steps of at most one row and one column keep both cells
			// inside: with 7 rows the start row is 0 to 4 and the last step reaches at most row 6.
			fourthPos[0] = UnityEngine.Random.Range(0, blocksGrid.Rows - 2);
			fourthPos[1] = UnityEngine.Random.Range(0, blocksGrid.Columns - 2);
			
			// The start block's colour is read before the position moves; the two following cells
			// take that colour.
			ColorBlock fourthBlock = blocksGrid.GetColorBlock(fourthPos[0], fourthPos[1], 0);
			
			ModifyWithRandomDirection(fourthPos);
			ColorBlock firstBlock = blocksGrid.GetColorBlock(fourthPos[0], fourthPos[1], 0);
			ModifyWithRandomDirection(fourthPos);
			ColorBlock secondBlock = blocksGrid.GetColorBlock(fourthPos[0], fourthPos[1], 0);
			
			firstBlock.ChangeBlockColor(fourthBlock.blockColor);
			secondBlock.ChangeBlockColor(fourthBlock.blockColor);
		}
	}
	
	/// <summary>
	/// Adds one to the row, one to the column, or one to both, never subtracting. Draws of 2 and 3
	/// both fall to the default, so the diagonal step comes up half the time.
	/// </summary>
	private void ModifyWithRandomDirection(int[] pos)
	{
		int randomDirection = UnityEngine.Random.Range(0, 4);
		switch(randomDirection)
		{
			case 0:
			pos[0] += 1;
			break;
			
			case 1:
			pos[1] += 1;
			break;
			
			default:
			pos[0] += 1;
			pos[1] += 1;
			break;
		}
	}
	
	/// <summary>
	/// Probes five of the eight neighbours. The other three are still covered, because the
	/// row-order scan also visits those cells, whose up-right, right or down-right probe finds the
	/// same pair. The first hit in the listed order is written to secondPos.
	/// </summary>
	private bool CheckIfBlockMovesHaveMatch(int row, int col, int[] secondPos)
	{
		if(CheckIfBlocksAreMatch(row, col, row - 1, col, secondPos) ||
			  CheckIfBlocksAreMatch(row, col, row - 1, col + 1, secondPos) ||
			CheckIfBlocksAreMatch(row, col, row, col + 1, secondPos) ||
			  CheckIfBlocksAreMatch(row, col, row + 1, col + 1, secondPos) ||
			  CheckIfBlocksAreMatch(row, col, row + 1, col, secondPos) )
		{
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// A missing block at either position counts as no match, and secondPos is then left untouched.
	/// </summary>
	private bool CheckIfBlocksAreMatch(int firstRow, int firstCol, int secondRow, int secondCol, int[] secondPos)
	{
		ColorBlock firstBlock = blocksGrid.GetColorBlock(firstRow, firstCol, 0);
		ColorBlock secondBlock = blocksGrid.GetColorBlock(secondRow, secondCol, 0);
		
		if(firstBlock != null && secondBlock != null && firstBlock.blockColor == secondBlock.blockColor)
		{
			secondPos[0] = secondRow;
			secondPos[1] = secondCol;
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// The level number is the sum of the code's character values: "AB" gives 65 + 66 = 131, and an
	/// empty code gives 0. Booster blocks replace normal gems from the spawn list, each index
	/// removed after use so no gem is replaced twice. The grid is checked for a valid move once
	/// initialized.
	/// </summary>
	public void GenerateLevel(string levelCode) {
		int levelNumber = 0;
		char[] levelCodeChars = levelCode.ToCharArray ();
		foreach(char c in levelCodeChars) {
			levelNumber += c;
		}
		
		ColorBlockSpawnInfo[] spawnInfoArray = _colorBlockSpawner.GetRandomColorBlocksSpawn (0, 42, false, false);
		
		List<int> normalGemIndices = ColorBlockSpawnInfoUtility.GetNormalBlocksIndices (spawnInfoArray);
		int firstWildcardSpawn = UnityEngine.Random.Range (0, spawnInfoArray.Length);
        if (AppManager.Current.UsingBooster(BoosterType.StartWithBombs))
        {
            for (int i = 0; i < GameSettingsManager.Current.GetActiveGameSettings().boosterStartWithBombs.numberOfBombs; i++)
            {
                int randomIndex = UnityEngine.Random.Range(0, normalGemIndices.Count);
                int bombIndex = normalGemIndices[randomIndex];
                spawnInfoArray[bombIndex].blockType = GameSettingsManager.Current.GetActiveGameSettings().boosterStartWithBombs.bombType;
                normalGemIndices.RemoveAt(randomIndex);
            }
        }
        if (AppManager.Current.UsingBooster(BoosterType.StartWithMultiplier))
        {
            int randomIndex = UnityEngine.Random.Range(0, normalGemIndices.Count);
            int multiplierIndex = normalGemIndices[randomIndex];
            spawnInfoArray[multiplierIndex].blockType = BlockType.Multiplier2X;
            // The multiplier block displays the global multiplier plus one, which is 2 at the
            // start of a session.
            spawnInfoArray[multiplierIndex].currentMultiplier = (_globalScoreMultiplier + 1);
            normalGemIndices.RemoveAt(randomIndex);
        }
        blocksGrid.Initialize(levelNumber, spawnInfoArray);
        CheckGridAndFixToValid();
	}
	
	/// <summary>
	/// Returns the newest block in the chain, or null when the chain is empty.
	/// </summary>
	private ColorBlock GetLastSelectedColorBlock() {
		if (_selectedBlocks.Count > 0) {
			return _selectedBlocks [_selectedBlocks.Count - 1];
		} else {
			return null;	
		}
	}
	
	private int GetNumberOfBlockColor(BlockColor blockColor) {
		int amountOfColor = 0;
		foreach (ColorBlock colorBlock in blocksGrid.AllColorBlocks) {
			if (colorBlock.blockColor == blockColor) {
				amountOfColor += 1;
			}
		}
		return amountOfColor;
	}
	
	/// <summary>
	/// Collects the blocks hit by a bomb block into extraBlocksToDestroy; non-bomb blocks add
	/// nothing. With recursively set, bombs that fall inside a blast are expanded too, and blocks
	/// already in the list are skipped, which stops two bombs that hit each other from recursing
	/// forever. A bomb counts in the match stats only as it goes off: not in the preview of a
	/// selection, which passes recursively, nor when its own blast reaches it again.
	/// </summary>
	private void GetExtraBlocksToDestroyForPowerupBlocks(ColorBlock block, BlockColor blockMatchingColor,  List<ColorBlock> extraBlocksToDestroy, bool recursively)
	{
		// Empty by default, so for a wild bomb, which fills the list directly, the position loop
		// below has nothing to do.
		int[] rows = new int[0];
		int[] cols = new int[0];
		
		RowColLayer rowColLayer = blocksGrid.GetColorBlockPosition(block);
		bool countInStats = !recursively && !block.Destroyed && !block.Despawned;
		
		if(ColorBlockUtility.IsBombPowerupBlock(block.blockType))
		{
			int row = rowColLayer.row;
			int col = rowColLayer.col;
			
			switch(block.blockType)
			{
				case BlockType.WildBomb:
				if(countInStats) _currentMatchStat.amountOfHybercubes += 1;
				_wildGuyUsedLastMatch = true;
				// Collects every block on the board with the matching colour instead of a shape
				// around the bomb. Previews also set the flag above, so MakeMatchAttemptCR clears
				// it right before destroying, leaving only the real blast to decide the next
				// refill.
				foreach (ColorBlock colorBlock in blocksGrid.AllColorBlocks) {
					if (colorBlock.blockColor == blockMatchingColor) {
						extraBlocksToDestroy.Add (colorBlock);
					}
				}
				break;
				
				case BlockType.BombCircle:
				if(countInStats) _currentMatchStat.amountOfSmallBombs += 1;
				// The eight surrounding cells, clockwise from the cell one row and one column
				// lower in both indices.
				rows = new int[] { row - 1, row - 1, row - 1, row, row + 1, row + 1, row + 1, row};
				cols = new int[] { col - 1, col, col + 1, col + 1, col + 1, col, col - 1, col - 1};
				break;
				
				case BlockType.BombPlus:
				if(countInStats) _currentMatchStat.amountOfCrossBombs += 1;
				// The whole row (columns 0 to 5) plus the whole column (rows 0 to 6), so the
				// bomb's own cell appears twice.
				rows = new int[] {
					row, row, row, row, row, row,
					0, 1, 2, 3, 4, 5, 6
				};
				cols = new int[] {
					0, 1, 2, 3, 4, 5,
					col, col, col, col, col, col, col
				};
				break;
				
				case BlockType.BombHorizontal:
				if(countInStats) _currentMatchStat.amountOfLineBombs += 1;
				rows = new int[] {row, row, row, row, row, row};
				cols = new int[] {0, 1, 2, 3, 4, 5};
				break;
				
				case BlockType.BombVertical:
				if(countInStats) _currentMatchStat.amountOfLineBombs += 1;
				cols = new int[] {col, col, col, col, col, col, col};
				rows = new int[] {0, 1, 2, 3, 4, 5, 6};
				break;
				
				// Each of the four diagonal walks steps before it records, so the bomb's own cell
				// is left out and every ray ends with one position past the bound it tests. For a
				// bomb at (1,1), the first ray yields (0,0) and then (-1,-1).
				case BlockType.BombX:
				if(countInStats) _currentMatchStat.amountOfCrossBombs += 1;
				List<int> cc = new List<int>();
				List<int> rr = new List<int>();
				
				int tempRow = rowColLayer.row;
				int tempCol = rowColLayer.col;
				while(tempRow >= 0 && tempCol >= 0)
				{
					tempRow -= 1;
					tempCol -= 1;
					cc.Add(tempCol);
					rr.Add(tempRow);
				}
				
				tempRow = rowColLayer.row;
				tempCol = rowColLayer.col;
				while(tempRow >= 0 && tempCol <= 5)
				{
					tempRow -= 1;
					tempCol += 1;
					cc.Add(tempCol);
					rr.Add(tempRow);
				}
				
				tempRow = rowColLayer.row;
				tempCol = rowColLayer.col;
				while(tempRow <= 7 && tempCol <= 5)
				{
					tempRow += 1;
					tempCol += 1;
					cc.Add(tempCol);
					rr.Add(tempRow);
				}
				
				tempRow = rowColLayer.row;
				tempCol = rowColLayer.col;
				while(tempRow <= 7 && tempCol >= 0)
				{
					tempRow += 1;
					tempCol -= 1;
					cc.Add(tempCol);
					rr.Add(tempRow);
				}
				
				cols = cc.ToArray();
				rows = rr.ToArray();
					
                    break;
            }
    			
			for(int i = 0; i < rows.Length; i++)
			{
				// Lookups use the bomb's own layer; a null result is skipped.
				ColorBlock extraBlockToDestroy = blocksGrid.GetColorBlock(rows[i], cols[i], rowColLayer.layer);
				if(extraBlockToDestroy != null)
				{
					bool blockAlreadyAdded = false;
					// Duplicates are filtered only in recursive mode. A single-level call can list
					// the same block twice; DestroyBlocksCR then neither despawns nor records a
					// block that is already gone.
					if(recursively) {
						if(extraBlocksToDestroy.Contains(extraBlockToDestroy)) {
							blockAlreadyAdded = true;	
						}
					}
					
					if(!blockAlreadyAdded) {
						extraBlocksToDestroy.Add(extraBlockToDestroy);
						
						if(recursively) {
							// In recursive mode every bomb inside the blast adds its own blast, so
							// a preview shows the whole chain reaction.
							if(ColorBlockUtility.IsBombPowerupBlock(extraBlockToDestroy.blockType)) {
								GetExtraBlocksToDestroyForPowerupBlocks(extraBlockToDestroy, blockMatchingColor, extraBlocksToDestroy, true);
							}
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Blast targets are gathered first, while this block still counts as on the board, so its bomb
	/// stats are counted. Clock and multiplier effects, the despawn and the recorded info happen
	/// only for a block still on the board. Every listed target is then handled by a recursive call
	/// marked as destroyed by a powerup, which is how chained bombs go off.
	/// </summary>
	private void DestroyBlocksCR(ColorBlock block, DestroyedBy destroyedBy, BlockColor blockMatchingColor) {
		List<ColorBlock> extraBlocksToDestroy = new List<ColorBlock> ();
		GetExtraBlocksToDestroyForPowerupBlocks (block, blockMatchingColor, extraBlocksToDestroy, false);
		bool notYetDestroyed = !block.Destroyed && !block.Despawned;
		
		if(block.blockType == BlockType.TimePowerup && notYetDestroyed) {
			_currentMatchStat.amountOfClocks += 1;
			
			// For example, 5 seconds from settings plus 3 from the extra-time booster delay the
			// timer by 8 and show "+8". The cast truncates, so 2.5 would show "+2".
			float extraTimeOnClockPowerup = GameSettingsManager.Current.GetActiveGameSettings().extraTimeOnClockPowerup;
			if (AppManager.Current.UsingBooster(BoosterType.ExtraTime))
			{
				extraTimeOnClockPowerup += GameSettingsManager.Current.GetActiveGameSettings().boosterExtraTime.extraTimeGivenOnClocks;
			}
			countDownTimer.DelayTimer(extraTimeOnClockPowerup);
			int extraTimeOnClockPowerupAsInt = (int)extraTimeOnClockPowerup;
			ShowScoreCombatText("+" + extraTimeOnClockPowerupAsInt + " " + LocalizationManager.Current.COMBAT_TEXT_PLUS_SECONDS, block.transform.position, ColorBlockUtility.GetBlockColorAsRealColor (block.blockColor));
		}
		
		if(block.blockType == BlockType.Multiplier2X && notYetDestroyed) {
			// Add the score multiplier!
			SoundManager.Current.Play(GameSounds.Multiplier);
			if(multiplierMode == MultiplierMode.SingeMoveMultiplier) {
				_scoreMultiplier = 2f;
			}
			else {
				_globalScoreMultiplier += 1;
			}
		}
		
		if(notYetDestroyed) {
			if(destroyedBy == DestroyedBy.Powerup) {
				blocksGrid.DespawnBlock(block, 0f);
			}
			else {
				blocksGrid.DespawnBlock(block, 0f);
			}
			
			// ADD THE DESTROYED BLOCK INFO HERE:
			DestroyedBlockInfo destroyedBlockInfo = new DestroyedBlockInfo();
			// The recorded colour is later used to tell blocks of the matching colour from other
			// blocks caught in blasts.
			destroyedBlockInfo.blockColor = block.blockColor;
			destroyedBlockInfo.blockType = block.blockType;
			destroyedBlockInfo.destroyedBy = destroyedBy;
			if(block.blockType == BlockType.BombCircle) {
				PowerupEffectManager.Current.SpawnBombPulseRing(block.transform.position);
			}
			else if(block.blockType == BlockType.BombPlus) {
				PowerupEffectManager.Current.SpawnCrossBombEnergyBeams(block.transform.position);
			}
			else if(block.blockType == BlockType.WildBomb) {
				PowerupEffectManager.Current.SpawnWildguyEffect(block.transform.position);
				// The wild bomb effect is spawned on the bomb and on each block it pulls in.
				foreach (ColorBlock extraBlockToDestroy in extraBlocksToDestroy) {
					PowerupEffectManager.Current.SpawnWildguyEffect(extraBlockToDestroy.transform.position);
				}
			}
				
			_lastDestroyedBlocksInfo.Add(destroyedBlockInfo);
		}
		
		foreach(ColorBlock extraBlockToDestroy in extraBlocksToDestroy) {
			DestroyBlocksCR(extraBlockToDestroy, DestroyedBy.Powerup, blockMatchingColor);
		}
	}
	
	/// <summary>
	/// Keeps every multiplier block on the board showing one above the current global multiplier
	/// after that value has changed.
	/// </summary>
	private void UpdateExistingMultiplierBlocks() {
		foreach(ColorBlock block in blocksGrid.AllColorBlocks) {
			if(block.blockType == BlockType.Multiplier2X) {
				block.UpdateMultiplierAmount(_globalScoreMultiplier + 1);
			}
		}
	}
	
	/// <summary>
	/// Block types are gathered while the chain is destroyed, so each kind of special block plays
	/// its sound once per match however many were chained. The chain is then emptied and the bomb
	/// highlights refreshed, which with an empty chain removes them all.
	/// </summary>
	private void DestroySelectedBlocksCR(BlockColor blockMatchingColor) {
		HashSet<BlockType> blockTypesDestroyed = new HashSet<BlockType>();
		for (int i = 0; i < _selectedBlocks.Count; i++) {
			ColorBlock block = _selectedBlocks[i];
			if (block != null) {
				blockTypesDestroyed.Add(block.blockType);
				DestroyBlocksCR (block, DestroyedBy.Match, blockMatchingColor);
			}
		}
		
		// Pitch grows with chain length and reaches 1 at 25 blocks: 10 selected blocks give 0.4.
		float pitchAmount = 1f;
        if (_selectedBlocks.Count < 25) {
			pitchAmount = _selectedBlocks.Count/25f;
		}
		SoundManager.Current.PlayPitched (GameSounds.Plop6, pitchAmount);
		
		foreach(BlockType blockType in blockTypesDestroyed) {
			switch(blockType) {
				case BlockType.TimePowerup:
				SoundManager.Current.Play (GameSounds.Clock);
				break;
				
				case BlockType.BombCircle:
				SoundManager.Current.Play (GameSounds.Bomb);
				break;
				
				case BlockType.BombPlus:
				SoundManager.Current.Play (GameSounds.BombCross);
				break;
					
				case BlockType.WildBomb:
				SoundManager.Current.Play (GameSounds.WildGuy);
				break;
			}
		}
		
		_selectedBlocks.Clear ();
		SelectedBlocksChanged(null, SelectedBlocksChangedAction.Reset);
	}
	
	/// <summary>
	/// Bomb highlights are cleared on every block only when asked. A new press passes false; the
	/// old highlights then go at the next selection change.
	/// </summary>
	private void UnselectSelectedBlocks(bool unselectBlocksSelectedByBombs) {
		foreach (ColorBlock block in _selectedBlocks) {
			block.UnselectedState();
		}
		_selectedBlocks.Clear();
		
		if(unselectBlocksSelectedByBombs) {
			foreach (ColorBlock block in blocksGrid.AllColorBlocks) {
				block.UnselectedByBombState();
			}
		}
	}
	
	private void _DEPRECATED_UnselectBlocksSelectedByBombs() {
	}
	
	private void _DEPRECATED_UnselectSelectedBlocksByBomb(ColorBlock bombBlock) {
	}
	
	/// <summary>
	/// Walks back from the newest block, unselecting and removing blocks until it reaches
	/// stopAtBlock, which stays as the new end. If that block is not in the chain, the whole chain
	/// is removed. Highlights are refreshed after each removal.
	/// </summary>
	private void UnselectSelectedBlocksUpUntil(ColorBlock stopAtBlock)  {
		for (int i = _selectedBlocks.Count-1; i >= 0; i--) {
			ColorBlock block = _selectedBlocks[i];
			if (block != stopAtBlock) {
				block.UnselectedState();
				_selectedBlocks.RemoveAt(i);
				SelectedBlocksChanged(block, SelectedBlocksChangedAction.Remove);
			} else {
				break;
			}
		}
	}
	
	private void LockMatching(bool lockIt) {
		_lockMatching = lockIt;
	}
	
	private void MakeMatchAttempt(bool finalBang) {
		MakeMatchAttemptCR(finalBang);
	}

    public void AddScore(float scoreAdd, Vector3 showAtPosition, Color textColor)
    {
    }
	
	/// <summary>
	/// Returns the first non-wildcard colour in touch order, or Undefined when the chain is empty
	/// or holds only wildcards.
	/// </summary>
	private BlockColor GetMatchingColorForSelectedBlocks() {
		BlockColor blockMatchingColor = BlockColor.Undefined;
		foreach(ColorBlock block in _selectedBlocks) {
			if(block.blockColor != BlockColor.Wildcard) {
				blockMatchingColor = block.blockColor;
				break;
			}
		}
		
		return blockMatchingColor;
	}
	
	/// <summary>
	/// Guards against a second match attempt starting before the current one has returned.
	/// </summary>
	private bool _matchAttemptInProgress;
	
	// Attempt to match the current selected blocks.
	// Add more blocks in the end, after the blocks are destroyed.
	private void MakeMatchAttemptCR(bool finalBang) {
		if (!_matchAttemptInProgress) {
			_matchAttemptInProgress = true;
			// Normal chains need three blocks. Final-bang attempts skip the length check; their
			// callers pass only non-empty selections, since the first entry is read next.
			if ((_selectedBlocks.Count >= 3) || (debugAllowMatchingLessThan3 && _selectedBlocks.Count >= 1) || finalBang) {
				LockMatching (true);
				
				// Check if we have a perfect match by checking all existing blocks of same type are selected ("by powerup state" can count towards being selected)
				List<ColorBlock> connectedColors = new List<ColorBlock>();
				// A perfect match means every block in the same-colour group around the first
				// chain block is selected, either directly or by a bomb highlight. For example, a
				// group of five reds counts when four are chained and the fifth is inside a
				// chained bomb's blast.
				GetAllAdjacentBlocksOfSameColor(_selectedBlocks[0], connectedColors);
				
				bool isPerfectMatch = true;
				foreach(ColorBlock block in connectedColors) {
					if(block.SelectionState != SelectState.Selected && block.SelectionByBombState != SelectState.Selected) {
						isPerfectMatch = false;
						break;
					}
				}
				
				_scoreMultiplier = 1f;
				// What is the matching color?
				BlockColor blockMatchingColor = GetMatchingColorForSelectedBlocks();
				// A chain made only of wildcards has no colour of its own, so a random one is
				// drawn. It decides what wild bombs sweep and which blocks score.
				if(blockMatchingColor == BlockColor.Undefined) {
					blockMatchingColor = _colorBlockSpawner.GetRandomBlockColor();	
				}
				
				// Calculate score and create combat text
				bool wasPerfectMatch = isPerfectMatch;
				float baseScore = GameSettingsManager.Current.GetActiveGameSettings().baseScore;
				float extraBaseScore = 0f;
                if (wasPerfectMatch)
                {
                    extraBaseScore = GameSettingsManager.Current.GetActiveGameSettings().perfectBaseScore;
                }
				_lastDestroyedBlocksInfo.Clear ();
				
				// Destroy all blocks and count powerup value.
				ColorBlock lastBlockSelected = _selectedBlocks[_selectedBlocks.Count - 1];
				Vector3 showScoreAtPosition = lastBlockSelected.transform.position;
				
				int numberOfArrestedBlocks = _selectedBlocks.Count;
				
				_wildGuyUsedLastMatch = false;
				
				_currentMatchStat.RegisterMatchLength(_selectedBlocks.Count);
				
				// Comparing with the value from before destruction shows whether any multiplier
				// block fired, so the board's multiplier labels are refreshed only then.
				int prevMult = _globalScoreMultiplier;
				DestroySelectedBlocksCR(blockMatchingColor);
				if(prevMult != _globalScoreMultiplier) {
					UpdateExistingMultiplierBlocks();
				}
				
				// Blocks of other colours swept up by bombs still count toward amountDestroyed,
				// but not toward the scoreable count that shapes the per-block factor and the
				// refill.
				int numberOfBlocksNotOfMatchingColor = 0;
				for(int i = 0; i < _lastDestroyedBlocksInfo.Count; i++) {
					if(_lastDestroyedBlocksInfo[i].blockColor != blockMatchingColor) {
						numberOfBlocksNotOfMatchingColor += 1;
					}
				}
				
				int amountDestroyed = _lastDestroyedBlocksInfo.Count;
				int scoreableAmountDestroyed = amountDestroyed - numberOfBlocksNotOfMatchingColor;
				
				if(debugAllowMatchingLessThan3) {
					if(scoreableAmountDestroyed < 3) {
						scoreableAmountDestroyed = 3;
						amountDestroyed = 3;
					}
				}
				
				// A final-bang selection can hold unrelated blocks, so both counts are padded to
				// at least 3 and the (count - 2) terms below stay at least 1.
				if(finalBang) {
					if(scoreableAmountDestroyed < 3) {
						scoreableAmountDestroyed = 3;
					}
					
					if(amountDestroyed < 3) {
						amountDestroyed = 3;
					}
				}
				
				// Instead of calculating the score for the individual blocks, calculate the whole.
				// A chain whose wild guys leave fewer than 3 blocks of its colour takes the factor
				// of 3, where the formula would divide by zero or less.
				float extraScoreMultiplierPerBlock = scoreableAmountDestroyed < 3 ? 1f : Mathf.Pow(scoreableAmountDestroyed - 2f, GameSettingsManager.Current.GetActiveGameSettings().extraScoreMultiplierPerBlock) / (scoreableAmountDestroyed-2);
				float score = 0f;
                float powerBarScore = 0f;
                float multiplierBarScore = 0f;
				float extraBaseAmountMultiplierPowerbar = 0f;
				// Worked example with baseScore 7, exponent 2, and 5 scoreable of 5 destroyed: the
				// factor is 3^2 / 3 = 3. The score is 7 × 3 × 3 = 63, which rounds to the nearest
				// 5 as 65, and a global multiplier of 2 makes powerBarScore 130.
				score = baseScore * extraScoreMultiplierPerBlock * (amountDestroyed-2);
				score = (float)Math.Round(score / 5f, MidpointRounding.AwayFromZero) * 5f;
				powerBarScore = score * _globalScoreMultiplier;
				
				// The perfect-match amount has the same shape, with the perfect base score in
				// place of the normal one.
				extraBaseAmountMultiplierPowerbar = extraBaseScore * extraScoreMultiplierPerBlock * (amountDestroyed-2);
				extraBaseAmountMultiplierPowerbar = (float)Math.Round(extraBaseAmountMultiplierPowerbar / 5f, MidpointRounding.AwayFromZero) * 5f;
				multiplierBarScore = extraBaseAmountMultiplierPowerbar * _globalScoreMultiplier;
				
				float scoreToBeAdded;
				float scoreToBeDisplayed;
				float amountPerfectMatchScore;
				// A perfect match replaces the normal amount rather than adding to it. The added
				// score is the perfect amount times the multiplier; the displayed and bar amount
				// is the perfect amount before the multiplier.
				if(wasPerfectMatch) {
					amountPerfectMatchScore = multiplierBarScore - powerBarScore;
					scoreToBeAdded = multiplierBarScore;
                    scoreToBeDisplayed = extraBaseAmountMultiplierPowerbar;
				}
				else {
					amountPerfectMatchScore = 0f;
					scoreToBeAdded = powerBarScore;
					scoreToBeDisplayed = score;
				}
				
				// Both bars are fed the amount before the global multiplier. Once the multiplier
				// is at its cap, its bar is held at zero.
				powerBarClock.AddPower(scoreToBeDisplayed);
				if (_globalScoreMultiplier < MAX_MULTIPLIER) {
					multiplier2XClock.AddPower(scoreToBeDisplayed);
				} else {
					multiplier2XClock.SetPower(0);
				}
				
				_currentMatchStat.UpdateSingleMoveBestScore(Mathf.FloorToInt(scoreToBeDisplayed));
				_currentMatchStat.UpdateSingleMoveHighestAmountOfDestroyedBlocks(amountDestroyed);
				
				// The added score is floored to a whole number, and the same number is shown in
				// the combat text.
				_score += Mathf.FloorToInt(scoreToBeAdded);
				string scoreText = CustomStringFormatter.FormatNumbersWithComma (Mathf.FloorToInt(scoreToBeAdded));
				ShowScoreCombatText(scoreText, showScoreAtPosition, ColorBlockUtility.GetBlockColorAsRealColor (blockMatchingColor) );
				if(wasPerfectMatch) {
					ShowScoreCombatText(LocalizationManager.Current.COMBAT_TEXT_PERFECT_TEXT, showScoreAtPosition + Vector3.down * 0.25f, ColorBlockUtility.GetBlockColorAsRealColor (blockMatchingColor) );
				}
				
				// Spawn new blocks on the first free row available.
				ColorBlockSpawnInfo[] spawnInfoArray = _colorBlockSpawner.GetRandomColorBlocksSpawn (scoreableAmountDestroyed, _lastDestroyedBlocksInfo.Count, true, !_wildGuyUsedLastMatch);
				// Each time a full bar is spent, one normal gem in the refill becomes a special
				// block and that bar's maximum is multiplied by its growth factor: 100 with a
				// factor of 1.5 becomes 150, then 225. Multipliers are taken first, both kinds
				// together cannot exceed the number of normal gems in the refill, and final-bang
				// matches add none.
				if(powerBarClock.IsFilled || multiplier2XClock.IsFilled) {
					if(!finalBang) {
						int numberOfBlocksLeft = 0;
						List<int> normalGemIndices = ColorBlockSpawnInfoUtility.GetNormalBlocksIndices (spawnInfoArray);
						int multipliersAdded = 0;
						int timersAdded = 0;
						if(multiplier2XClock.IsFilled) {
							// Stops when the bar is no longer full, when the slots run out, or at
							// the multiplier cap; any surplus stays in the bar for a later match.
							while(multiplier2XClock.IsFilled) {
								if(numberOfBlocksLeft < normalGemIndices.Count && _globalScoreMultiplier < MAX_MULTIPLIER) {
									multiplier2XClock.ConsumePower();
									multipliersAdded += 1;
									numberOfBlocksLeft += 1;
									_powerBarMultiplierMaximum = _powerBarMultiplierMaximum * GameSettingsManager.Current.GetActiveGameSettings().multiplierClockBarIncrease;
									multiplier2XClock.SetMaximum(_powerBarMultiplierMaximum);
								} else {
									break;
								}
							}
						}
						
						if(powerBarClock.IsFilled) {
							while(powerBarClock.IsFilled) {
								if(numberOfBlocksLeft < normalGemIndices.Count) {
									powerBarClock.ConsumePower();
									timersAdded += 1;
									numberOfBlocksLeft += 1;
									_powerBarClockMaximum = _powerBarClockMaximum * GameSettingsManager.Current.GetActiveGameSettings().levelClockBarIncrease;
									powerBarClock.SetMaximum(_powerBarClockMaximum);
								}
								else {
									break;	
								}
							}
						}
						
						// Special blocks go to random normal-gem slots, each slot removed after
						// use so it is not used twice. A new multiplier block shows the global
						// multiplier plus one.
						for(int i = 0; i < multipliersAdded; i++) {
							int randomIndex = UnityEngine.Random.Range(0, normalGemIndices.Count);
							int multiplierIndex = normalGemIndices[randomIndex];
							spawnInfoArray[multiplierIndex].blockType = BlockType.Multiplier2X;
							spawnInfoArray[multiplierIndex].currentMultiplier = (_globalScoreMultiplier + 1);
							normalGemIndices.RemoveAt(randomIndex);
						}
						
						for(int i = 0; i < timersAdded; i++) {
							int randomIndex = UnityEngine.Random.Range(0, normalGemIndices.Count);
							int clockIndex = normalGemIndices[randomIndex];
							spawnInfoArray[clockIndex].blockType = BlockType.TimePowerup;
							normalGemIndices.RemoveAt(randomIndex);
						}
					}
				}
				
				UpdateLabels ();
				
				// A final-bang match leaves input locked; TimeEndedCR unlocks it if play resumes.
				if(!finalBang) {
					LockMatching (false);
				}
				
				// The refill is given CheckGridAndFixToValid as its callback, so the refilled
				// board can be checked for a valid move.
				blocksGrid.FillWithNewBlocksFromTop (spawnInfoArray, CheckGridAndFixToValid);
			} else {
				// Selected blocks was not 3 or more.
				UnselectSelectedBlocks(false);
				SelectedBlocksChanged(null, SelectedBlocksChangedAction.Reset);
			}
			
			_matchAttemptInProgress = false;
		}
		else {
			
		}
	}
	
	private enum SelectedBlocksChangedAction {
		Add,
		Remove,
		Reset
	}
	
	/// <summary>
	/// Rebuilds the highlight set from every bomb in the chain. It uses recursive mode, so chained
	/// bombs widen the set and stats stay untouched, and the chain's current colour, so a wild
	/// bomb's preview follows it. Blocks that dropped out lose their highlight, new ones gain it,
	/// and the new set replaces the stored one.
	/// </summary>
	private void SelectedBlocksChanged(ColorBlock changedBlock, SelectedBlocksChangedAction action) {
		BlockColor currentMatchingColor = GetMatchingColorForSelectedBlocks();
		HashSet<ColorBlock> allBlocksToBeSelected = new HashSet<ColorBlock> ();
		foreach (ColorBlock block in _selectedBlocks) {
			if(ColorBlockUtility.IsBombPowerupBlock(block.blockType)) {
				List<ColorBlock> blocksWithinBombRange = new List<ColorBlock>();
				GetExtraBlocksToDestroyForPowerupBlocks(block, currentMatchingColor, blocksWithinBombRange, true);
				foreach(ColorBlock blockWithinRange in blocksWithinBombRange) {
					if(!allBlocksToBeSelected.Contains(blockWithinRange)) {
						allBlocksToBeSelected.Add(blockWithinRange);
					}
				}
			}
		}
		
		foreach (ColorBlock otherBlock in _blocksSelectedByOtherBlocks) {
			if(!allBlocksToBeSelected.Contains(otherBlock)) {
				otherBlock.UnselectedByBombState();
			}
			else {
				
			}
		}
		
		foreach(ColorBlock block in allBlocksToBeSelected) {
			if(block.SelectionByBombState == SelectState.Unselected) {
				block.SelectedByBombState();
			}
		}
		_blocksSelectedByOtherBlocks = allBlocksToBeSelected;
	}
	
	private void _DEPRECATED_SelectSelectedBlocksByBomb(ColorBlock bombBlock, BlockColor matchingColor) {
	}
	
	/// <summary>
	/// The combat text keeps the given x and y but takes the depth of the combat-text layer.
	/// </summary>
	private void ShowScoreCombatText(string text, Vector3 showAtPosition, Color textColor) {
		CombatTextManager.Current.ShowCombatText (showAtPosition.SetZ(ZLayerManager.Current.GetZDepth(ZLayer.Game_CombatText)), CombatTextType.Score, text, textColor);
	}
	
	/// <summary>
	/// Passes chains of zero or one block. For longer chains it judges the newest block against the
	/// one before it: they must be adjacent or share a colour.
	/// </summary>
	private bool IsMoveValid() {
		// Check if touch is a valid move in relation to last block.
		if (_selectedBlocks == null || _selectedBlocks.Count <= 1) {
			return true;
		}
		
		int lastIndex = _selectedBlocks.Count;
		ColorBlock previousBlock = _selectedBlocks[lastIndex - 1];
		return IsMoveValid(previousBlock);
	}
	
	private bool IsMoveValid(ColorBlock currentBlock) {
		// Check if touch is a valid move in relation to last block.
		if (_selectedBlocks.Count <= 1) {
			return true;
		}
		
		int lastIndex = _selectedBlocks.Count;
		ColorBlock previousBlock = _selectedBlocks[lastIndex - 2];
		
		if (blocksGrid.IsBlockAdjacent (currentBlock, previousBlock)) {
			return true;
		}
		
		if (previousBlock.blockColor == currentBlock.blockColor) {
			return true;
		} else {
			return false;
		}
	}
	
	private void SpawnRandomGemTile(int wordLength) {
		List<ColorBlock> normalColorBlocks = blocksGrid.AllColorBlocks;
		for (int i = normalColorBlocks.Count-1; i >= 0; i--) {
			if (normalColorBlocks[i].IsColorBlock()) {
				normalColorBlocks.RemoveAt(i);
			}
		}
		
		int randomIndex = UnityEngine.Random.Range(0, normalColorBlocks.Count);
		ColorBlock randomColorBlock = normalColorBlocks[randomIndex];
		RowColLayer rowCol = blocksGrid.GetColorBlockPosition (randomColorBlock);
	}
	
	/// <summary>
	/// Depth-first flood fill over all eight neighbours. Every added block shares the start colour,
	/// so the whole connected group of that colour ends up in the list; the Contains check stops
	/// revisits. A chain starting with a wildcard floods over wildcard-coloured blocks.
	/// </summary>
	private void GetAllAdjacentBlocksOfSameColor(ColorBlock startBlock, List<ColorBlock> connectedBlocks) {
		connectedBlocks.Add(startBlock);
		int[] rows = new int[] { -1, -1, -1,  0, 1, 1, 1,  0};
        int[] cols = new int[] { -1,  0,  1,  1, 1, 0, -1, -1};
        RowColLayer rowColLayer = blocksGrid.GetColorBlockPosition(startBlock);
        for (int i = 0; i < 8; i++) {
			ColorBlock adjacentBlock = blocksGrid.GetColorBlock(rowColLayer.row + rows[i], rowColLayer.col + cols[i], rowColLayer.layer);
			if (adjacentBlock != null && adjacentBlock.blockColor == startBlock.blockColor && !connectedBlocks.Contains(adjacentBlock)) {
				GetAllAdjacentBlocksOfSameColor(adjacentBlock, connectedBlocks);
			}
		}
	}

    /// <summary>
    /// A score of zero or less shows an empty label. The time uses the same two-digit minutes and
    /// seconds format as the reset.
    /// </summary>
    private void UpdateLabels() {
		if (_score > 0) {
			scoreLabel.Text = StringFormatter.GetThousandFormattedText(_score);
		} else {
			scoreLabel.Text = string.Empty;
		}
		
		TimeSpan time = TimeSpan.FromSeconds(countDownTimer.GetTimeRemainingInt());
		timeRemainingLabel.Text = string.Format ("{0:D2}:{1:D2}", time.Minutes, time.Seconds);
		
		globalScoreMultiplierLabel.Text = Mathf.FloorToInt(_globalScoreMultiplier) + "X";
    }

    /// <summary>
    /// The new block must be adjacent to the newest chain block. A wildcard may always join. After
    /// a wildcard, the new block must have the chain's first non-wildcard colour, or may be
    /// anything when the wildcard is the only block; otherwise the two colours must be equal. When
    /// every chain block is a wildcard, only a Transparent block passes.
    /// </summary>
    private bool AllowConnectingBlocks(ColorBlock currentBlock, ColorBlock lastBlock, List<ColorBlock> allSelectedBlocks) {
		if (blocksGrid.IsBlockAdjacent (currentBlock, lastBlock)) {
			if(currentBlock.blockColor == BlockColor.Wildcard) {
				return true;
			}
			if(lastBlock.blockColor == BlockColor.Wildcard) {
				BlockColor blockTheWildCardShouldBe = BlockColor.Transparent;
				if(allSelectedBlocks.Count > 1) {
					foreach(ColorBlock selectedBlock in allSelectedBlocks) {
						if(selectedBlock.blockColor != BlockColor.Wildcard) {
							blockTheWildCardShouldBe = selectedBlock.blockColor;
							break;
						}
					}
				}
				else {
					return true;
				}
				
				return currentBlock.blockColor == blockTheWildCardShouldBe;
			}
			return currentBlock.blockColor == lastBlock.blockColor;
		}
		
		return false;
	}

    /// <summary>
    /// Input is read only while gameplay runs and is not paused, locked or over. Frames with more
    /// than one touch are skipped entirely.
    /// </summary>
    void Update() {
        if (!_isGameOver && !_isTimeOver && !_lockMatching && !_gameIsPaused && _gamePlayIsRunning) {
            if (Input.touchCount > 1)
            {
                return;
            }
			
			// A new press drops the previous chain, but bomb highlights stay until the next
			// selection change.
			if(Input.GetMouseButtonDown(0)) {
				UnselectSelectedBlocks (false);
				_selectingBlocks = true;
			}
			
			if(_selectingBlocks && Input.GetMouseButton(0)) {
				
				Vector3 mousePos = Camera.main.ScreenToWorldPoint (Input.mousePosition);
				// Only the first block under the pointer is handled each frame; the loop breaks
				// after it, whether or not it was accepted.
				foreach (ColorBlock block in blocksGrid.AllColorBlocks) {
					if (block.HitTest(Input.mousePosition))  {
                        ColorBlock lastBlock = GetLastSelectedColorBlock();
						if (lastBlock == null || (lastBlock != null && AllowConnectingBlocks (block, lastBlock, _selectedBlocks))) {
							// Pitch uses the chain length before this block is added, so the fifth
							// block plays at 4/25 = 0.16.
							if(block.SelectionState == SelectState.Unselected) {
								block.SelectedState();
								float pitchAmount = 1f;
								if (_selectedBlocks.Count < 25) {
									pitchAmount = _selectedBlocks.Count/25f;
								}
								SoundManager.Current.PlayPitched (GameSounds.Plop3, pitchAmount);
								
								_selectedBlocks.Add(block);
								SelectedBlocksChanged(block, SelectedBlocksChangedAction.Add);
								
								RowColLayer rowColLayer = blocksGrid.GetColorBlockPosition (block);
								ColorBlock blockToTheRight = blocksGrid.GetColorBlock(rowColLayer.row, rowColLayer.col + 1, 0);
							}
							else {
								// Touching an already-selected block that is not the newest, and
								// that passes the connection check, backtracks the chain to it.
								ColorBlock lastSelectedBlock = GetLastSelectedColorBlock();
								if (lastSelectedBlock != null && lastSelectedBlock != block) {
									// Selecting a block that has already been selected or that exists "as row 0"
									UnselectSelectedBlocksUpUntil(block);
								}
							}
						}
						else {
						}
						break;
					}
				}
	    	} else if(_selectingBlocks) {
				// Releasing ends the selection, and the match attempt runs within this same frame.
				_selectingBlocks = false;
				MakeMatchAttempt (false);
			}
        }
    }
    
    private void TimeEnded() {
        // TimeEndedCR waits between end-of-game steps, so it runs as a coroutine; GameOver stops
        // it through StopAllCoroutines.
        StartCoroutine(TimeEndedCR());
    }

    /// <summary>
    /// Sets _isGameOver, which blocks Update, PauseGame and TimeEndedCR. It also stops the timer,
    /// the countdowns, the music, the warning and any running coroutine.
    /// </summary>
    private void GameOver() {
        CombatTextManager.Current.DestroyAllCombatTexts();
		
		MoveInDimBlocker (_pauseModalOriginalLocalPosition.z + 0.1f);
		
		countDownTimer.StopTimer();
		getReadyCountdown.AbortCountdowns();
		MusicManager.Current.StopAndResetMusic();
		
		_isGameOver = true;
		SetGamePlayIsRunning (false);
		gameEndingWarning.StopWarning();
		
		StopAllCoroutines();
	}
	
	/// <summary>
	/// A chain still held when time runs out is matched first. If the timer is still at zero, the
	/// one-time end boosters run, each as a final-bang match followed by a one second wait in
	/// scaled time. If time remains afterwards, play resumes; otherwise stats and rewards are
	/// registered and the times-up sequence leads to game over.
	/// </summary>
	private IEnumerator TimeEndedCR() {
		if(!_isGameOver && !_isTimeOver) {
			MakeMatchAttemptCR(false);
			
			if(countDownTimer.GetTimeRemaining() == 0f) {
				_isTimeOver = true;
				
				UnselectSelectedBlocks(true);
				
				if(!_boostsUsedAtTimeEnding) {
					_boostsUsedAtTimeEnding = true;
					
					if(AppManager.Current.UsingBooster(BoosterType.ExplodeColorAtEnd)) {
						// Normal Blocks.
						int numberOfReds = GetNumberOfBlockColor(BlockColor.Red);
						int numberOfYellows =  GetNumberOfBlockColor(BlockColor.Yellow);
						int numberOfGreens = GetNumberOfBlockColor(BlockColor.Green);
						int numberOfBlues = GetNumberOfBlockColor(BlockColor.Blue);
						int numberOfPurples = GetNumberOfBlockColor(BlockColor.Purple);
						BlockColor longestColor = BlockColor.Red;
						int longest = numberOfReds;
						if(numberOfYellows > longest) {
							longestColor = BlockColor.Yellow;
							longest = numberOfYellows;
						}
						if(numberOfGreens > longest) {
							longestColor = BlockColor.Green;
							longest = numberOfGreens;
						}
						if(numberOfBlues > longest) {
							longestColor = BlockColor.Blue;
							longest = numberOfBlues;
						}
						if(numberOfPurples > longest) {
							longestColor = BlockColor.Purple;
							longest = numberOfPurples;
						}
						_selectedBlocks.Clear();
						foreach(ColorBlock colorBlock in blocksGrid.AllColorBlocks) {
							if(colorBlock.blockColor == longestColor) {
								_selectedBlocks.Add(colorBlock);
							}
						}
						if(_selectedBlocks.Count > 0) {
							foreach(ColorBlock block in _selectedBlocks) {
								PowerupEffectManager.Current.SpawnBombPulseRing(block.transform.position);	
							}
							MakeMatchAttemptCR(true);
							yield return new WaitForSeconds(1f);
						}
					}
					
					UnselectSelectedBlocks(true);
					
					// Paid Blocks.
					if(AppManager.Current.UsingBooster(BoosterType.FinalBang))
					{
						// Works on a copy of the block list and selects every powerup block for
						// one final-bang match.
						ColorBlock[] allBlocks = blocksGrid.AllColorBlocks.ToArray();
						_selectedBlocks.Clear();
						foreach(ColorBlock colorBlock in allBlocks) {
							if(ColorBlockUtility.IsPowerupBlock(colorBlock.blockType)) {
								_selectedBlocks.Add(colorBlock);
							}
						}
						if(_selectedBlocks.Count > 0) {
							MakeMatchAttemptCR(true);
							yield return new WaitForSeconds(1f);
						}
					}
				}
				
				
				// Clocks destroyed by the boosters can put time back; only a timer still at zero
				// ends the session.
				if(countDownTimer.GetTimeRemaining() == 0f) {
					UnselectSelectedBlocks(true);
					MoveOutHUD();
					
					StopAndRegisterMatchStats();
					
					gameOverModal.SetScore(_score, _levelBeforeGameStart);
					
					TrackGameSessionEnded();
					gameEndingWarning.StopWarning();
					// GameOver and the game-over screen wait for the times-up callback.
					getReadyCountdown.StartTimesUp(() => {
						GameOver();
						GameScreensManager.Current.ShowGameScreen(GameScreenType.GameOver);
					} );
				}
				else {
					_isTimeOver = false;
					LockMatching(false);
				}
			}
		}
	}
	
	/// <summary>
	/// Moves the top bar up by 2 units over half a second; the next reset puts it back in its
	/// original place.
	/// </summary>
	private void MoveOutHUD() {
		AnimatePosition.Do (topMenuBar, EZAnimation.ANIM_MODE.By, new Vector3 (0f, 2f, 0f), EZAnimation.quarticIn, 0.5f, 0f, null, null);
	}
	
	/// <summary>
	/// The global multiplier only grows during a session, so its final value is also its highest.
	/// The stat is finished before it becomes a hashtable, and rewards use the score clamped at
	/// zero.
	/// </summary>
	private void StopAndRegisterMatchStats() {
		_currentMatchStat.EndTimer();
		_currentMatchStat.finalScore = _score;
		_currentMatchStat.highestMultiplier = _globalScoreMultiplier;
		_currentMatchStat.SetTimeStampToUTCNow();
		Hashtable currentMatchStatsHashtable = _currentMatchStat.GetHashtable();
		if(showDebugInfoAfterGame) {
			ShowDebugInfo(currentMatchStatsHashtable);
		}
		int score = _score;
		
		if (score < 0) {
			score = 0;
		}
		AppManager.Current.cutiesPlayerProfile.RegisterMatchStat(_currentMatchStat);
        AppManager.Current.cutiesPlayerProfile.RegisterSessionPlayed();

        AppManager.Current.cutiesPlayerProfile.TryToAddCoinsBasedOnScore(score);
        AppManager.Current.cutiesPlayerProfile.TryToAddLevelGainBasedOnScore(score);

        TransactionManager.Current.SyncUnsyncedTransactionsAndCleanup();
	}

    /// <summary>
    /// Lists only the stat keys that are present, then the match lengths stored under the string
    /// keys "0" to "29".
    /// </summary>
    private void ShowDebugInfo(Hashtable currentMatchStatsHashtable)
    {
        string debugString = string.Empty;

        // Normal values.
        if (currentMatchStatsHashtable["timePlayed"] != null)
        {
            debugString += "TimePlayed: " + currentMatchStatsHashtable["timePlayed"] + "\n";
        }
        if (currentMatchStatsHashtable["finalScore"] != null)
        {
            debugString += "FinalScore: " + currentMatchStatsHashtable["finalScore"] + "\n";
        }
        if (currentMatchStatsHashtable["highestMultiplier"] != null)
        {
            debugString += "highestMultiplier: " + currentMatchStatsHashtable["highestMultiplier"] + "\n";
        }
        if (currentMatchStatsHashtable["singleMoveBestScore"] != null)
        {
            debugString += "singleMoveBestScore: " + currentMatchStatsHashtable["singleMoveBestScore"] + "\n";
        }
        if (currentMatchStatsHashtable["singleMoveHighestAmountOfDestroyedBlocks"] != null)
        {
            debugString += "singleMoveHighestAmountOfDestroyedBlocks: " + currentMatchStatsHashtable["singleMoveHighestAmountOfDestroyedBlocks"] + "\n";
        }
        if (currentMatchStatsHashtable["amountOfClocks"] != null)
        {
            debugString += "amountOfClocks: " + currentMatchStatsHashtable["amountOfClocks"] + "\n";
        }
        if (currentMatchStatsHashtable["amountOfSmallBombs"] != null)
        {
            debugString += "amountOfSmallBombs: " + currentMatchStatsHashtable["amountOfSmallBombs"] + "\n";
        }
        if (currentMatchStatsHashtable["amountOfLineBombs"] != null)
        {
            debugString += "amountOfLineBombs: " + currentMatchStatsHashtable["amountOfLineBombs"] + "\n";
        }
        if (currentMatchStatsHashtable["amountOfCrossBombs"] != null)
        {
            debugString += "amountOfCrossBombs: " + currentMatchStatsHashtable["amountOfCrossBombs"] + "\n";
        }
        if (currentMatchStatsHashtable["amountOfHybercubes"] != null)
        {
            debugString += "amountOfHybercubes: " + currentMatchStatsHashtable["amountOfHybercubes"] + "\n";
        }
        if (currentMatchStatsHashtable["matchLengths"] != null)
        {
            Hashtable matchLengthsHashtable = (Hashtable)currentMatchStatsHashtable["matchLengths"];
            for (int i = 0; i < 30; i++)
            {
                if (matchLengthsHashtable[i.ToString()] != null)
                {
                    debugString += 
                        "length_: " + 
                        i.ToString() + 
                        "  " +
                        matchLengthsHashtable[i.ToString()] + 
                        "\n";
                }
            }
        }
        MsgBox.Show(debugString, true);
	}
}
