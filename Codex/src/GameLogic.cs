/*
 * Runs each puzzle level as a state machine that advances one step per Update call: a level is set
 * up, announced, played and scored, and is then followed by the next puzzle, a trial-mode quit or
 * the credits. LoadContent must run before the first Update, because it wires the Play input
 * events, loads the sounds and fills gameContext.Levels, keyed by each level's own number.
 * Handlers of the Beginning and Finishing events can hold the machine in those states across
 * frames by leaving Finished false. The input handlers share flowTimeBackoff and the player's flow
 * and idle times, which later feed the flow ratio used in scoring.
 */
using System;
using Core.Engine;
using Core.Types;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Codex.Types;
using System.Diagnostics;
namespace Codex
{
	public delegate TimeSpan GetTimeSpanCallbackDelegate();
	/// <summary>
	/// Carries the level and current state to event handlers; the one-argument constructor leaves
	/// GameTime unset and is used only for OnStageComplete.
	/// </summary>
	public class LevelEventArgs : LogicEventArgs
	{
		/// <summary>
		/// Written by OnLevelBeginning and OnLevelFinishing handlers to report whether they are
		/// done; one shared instance is passed to every handler in turn, so a value left by one
		/// handler is what the next one starts with.
		/// </summary>
		public bool Finished;
		public LevelInfo LevelInfo;
		public GamePlayState GamePlayState;

		public LevelEventArgs(GameTime time, LevelInfo level, GamePlayState state)
		{
			GameTime = time;
			LevelInfo = level;
			GamePlayState = state;
		}

		public LevelEventArgs(LevelInfo level)
		{
			LevelInfo = level;
		}
	}

	public class GameLogic : BaseGameObject
	{
		private GamePlayState currentGamePlayState;
		public GetTileStateDelegate GetTileStateMethod{ get; set; }
		public GenericIntCallbackDelegate GetMoveCountMethod{ get; set; }
		public SetDisplayNumberDelegate SetDisplayNumberMethod{ get; set; }
		private PlayerContext currentPlayer;
		private SoundEffect scoreSound;
		private SoundEffect negativeBeep;
		private SoundEffect slamSound;
		private TileManager tileManager;
		/// <summary>
		/// Cooldown value passed to IsInputCoolDown; it starts at 500 and is reset to 500 for each
		/// level, idle ticks lower it by 10 down to 0, and StartFlow raises it only while it is
		/// below 200.
		/// </summary>
		private float flowTimeBackoff;

		public event EventHandler<LevelEventArgs> OnLevelBeginStarted;
		public event EventHandler<LevelEventArgs> OnLevelBeginning;
		public event EventHandler<LevelEventArgs> OnLevelBeginFinished;
		public event EventHandler<LevelEventArgs> OnLevelFinishStarted;
		public event EventHandler<LevelEventArgs> OnLevelFinishing;
		public event EventHandler<LevelEventArgs> OnLevelFinished;
		public event EventHandler<LevelEventArgs> OnStageComplete;
		public event EventHandler<LevelEventArgs> OnNewGame;

		/// <summary>
		/// LastStage starts at 1 so a first level in stage 1 does not raise OnStageComplete.
		/// </summary>
		public GameLogic(GameContext context, PlayerContext player, TileManager tm) :
			base(Vector2.Zero, context)
		{
			tileManager = tm;
			currentPlayer = player;
			player.LastStage = 1;
			flowTimeBackoff = 500;
			currentGamePlayState = GamePlayState.LevelBeginStarted;
		}

		/// <summary>
		/// Acts only during play; the next Update then runs DoLevelBeginStarted, which reloads the
		/// same CurrentPuzzle and so resets the level.
		/// </summary>
		public void RestartLevel(object sender, InputEventArgs eventArgs)
		{
			if (currentGamePlayState == GamePlayState.LevelInProgress) {
				currentGamePlayState = GamePlayState.LevelBeginStarted;
			}
		}

		/// <summary>
		/// Resets the per-level timers and flags, looks up the puzzle in gameContext.Levels, raises
		/// the stage change if needed, then mirrors and rotates the layout before refreshing the
		/// level's highscores.
		/// </summary>
		public virtual void SetCurrentLevel(int level)
		{
			currentPlayer.IsFlowStarted = false;
			currentPlayer.IdleTime = TimeSpan.FromMilliseconds(0);
			currentPlayer.TotalPuzzleTime = TimeSpan.FromMilliseconds(0);
			currentPlayer.CurrentPuzzle = level;
			currentPlayer.ResetLevelRequested = false;
			flowTimeBackoff = 500;
			currentPlayer.CurrentLevel = gameContext.Levels [currentPlayer.CurrentPuzzle];

			// Transition to new stage.
			if (currentPlayer.LastStage != currentPlayer.CurrentLevel.Stage) {
				currentPlayer.LastStage = currentPlayer.CurrentLevel.Stage;
				if (null != OnStageComplete) {
					OnStageComplete (this, new LevelEventArgs (currentPlayer.CurrentLevel));
				}
				gameContext.Transition.FadeTransition (GameState.StageComplete);
			}
			GameUtil.SetPresence (GamerPresenceMode.Level, level);

			// Mirror
			switch ((DateTime.Now.Second % 3)) {
			case 0:
			default:
				break;
			case 1:
				currentPlayer.CurrentLevel = LevelRotator.Mirror (LevelRotator.MirrorAxis.Horizontal, currentPlayer.CurrentLevel);
				break;
			case 2:
				currentPlayer.CurrentLevel = LevelRotator.Mirror (LevelRotator.MirrorAxis.Vertical, currentPlayer.CurrentLevel);
				break;
			}
			// Random Rotate
			int angles = (DateTime.Now.Minute + DateTime.Now.Second) % 4;
			for (int i = 0; i < angles; i++) {
				currentPlayer.CurrentLevel = LevelRotator.Rotate (currentPlayer.CurrentLevel);
			}

			// Update the scores
			gameContext.HighScoreComponent.GetHighScores (currentPlayer.CurrentLevelHighscores);
		}

		/// <summary>
		/// Used both for a fresh level and for a restart, since it always reloads CurrentPuzzle;
		/// the event args still carry LevelBeginStarted because the state changes afterwards.
		/// </summary>
		protected virtual void DoLevelBeginStarted(GameTime gameTime)
		{
			SetCurrentLevel(currentPlayer.CurrentPuzzle);
			if (null != OnLevelBeginStarted) {
				OnLevelBeginStarted(this, new LevelEventArgs(gameTime, currentPlayer.CurrentLevel, currentGamePlayState));
			}
			currentGamePlayState = GamePlayState.LevelBeginning;
		}

		/// <summary>
		/// Re-entered on every Update until each handler reports Finished; with no handlers the
		/// level moves straight to LevelBegan.
		/// </summary>
		protected virtual void DoLevelBeginning(GameTime gameTime)
		{
			bool finished = true;
			if (null != OnLevelBeginning) {
				LevelEventArgs args = new LevelEventArgs(gameTime, currentPlayer.CurrentLevel, currentGamePlayState);
				foreach (EventHandler<LevelEventArgs> d in OnLevelBeginning.GetInvocationList()) 
				{
					d(this, args); 
					// A false value seen after any handler turns the result false and it stays
					// false; a true value leaves the result unchanged.
					finished = !args.Finished ? args.Finished : finished;
				} 
			}
			if (finished) {
				currentGamePlayState = GamePlayState.LevelBegan;	
			} else {
				currentGamePlayState = GamePlayState.LevelBeginning;
			}				
		}

		/// <summary>
		/// Works like DoLevelBeginning but gates the move to LevelFinished.
		/// </summary>
		public virtual void DoLevelFinishing(GameTime gameTime)
		{
			bool finished = true;
			if (null != OnLevelFinishing) {
				LevelEventArgs args = new LevelEventArgs(gameTime, currentPlayer.CurrentLevel, currentGamePlayState);
				foreach (EventHandler<LevelEventArgs> d in OnLevelFinishing.GetInvocationList()) 
				{
					d(this, args); 
					finished = !args.Finished ? args.Finished : finished;
				} 
			}
			if (finished) {
				currentGamePlayState = GamePlayState.LevelFinished;	
			} else {
				currentGamePlayState = GamePlayState.LevelFinishing;
			}				
		}

		private void ControllerDisconnected(object sender, InputEventArgs eventArgs)
		{
			gameContext.State = GameState.Pause;
		}

		public override void LoadContent()
		{
			base.LoadContent();
			// Any directional move starts the flow timer, while idle thumbstick or keyboard input
			// feeds IncrementFlowCounter.
			gameContext.InputManager[GameState.Play].OnStart += new EventHandler<InputEventArgs>(Pause);
			gameContext.InputManager[GameState.Play].OnCancel += new EventHandler<InputEventArgs>(RestartLevel);
			gameContext.InputManager[GameState.Play].OnMoveDown += new EventHandler<InputEventArgs>(StartFlow);
			gameContext.InputManager[GameState.Play].OnMoveLeft += new EventHandler<InputEventArgs>(StartFlow);
			gameContext.InputManager[GameState.Play].OnMoveRight += new EventHandler<InputEventArgs>(StartFlow);
			gameContext.InputManager[GameState.Play].OnMoveUp += new EventHandler<InputEventArgs>(StartFlow);
			gameContext.InputManager[GameState.Play].OnIdleThumbSticks += new EventHandler<InputEventArgs>(IncrementFlowCounter);
			gameContext.InputManager[GameState.Play].OnIdleKeyboard += new EventHandler<InputEventArgs>(IncrementFlowCounter);
			gameContext.InputManager[GameState.Play].ActiveControllerDisconnected += new EventHandler<InputEventArgs>(ControllerDisconnected);
			gameContext.InputManager[GameState.Play].OnGuideShow += new EventHandler<InputEventArgs>(Pause);

			scoreSound = gameContext.Game.Content.Load<SoundEffect>("Audio\\cash-register-01");
			negativeBeep = gameContext.Game.Content.Load<SoundEffect>("Audio\\negativebeep");
			slamSound = gameContext.Game.Content.Load<SoundEffect>("Audio\\SlamSound");
			string[] levels =
			    {
				"S1_Puzzle01",		//1
				"S1_Puzzle02",		//2
				"S1_Puzzle03",		//3
				"S1_Puzzle04",		//4
				"S1_Puzzle05",		//5
				"S2_Puzzle06",		//6 
				"S2_Puzzle07",		//7 
				"S2_Puzzle08",	 	//8 
				"S2_Puzzle09",		//9 
				"S2_Puzzle10",		//10
				"S3_Puzzle11",		//11
				"S3_Puzzle12",		//12
				"S3_Puzzle13",		//13
				"S3_Puzzle14",		//14
				"S3_Puzzle15",		//15
				"S4_Puzzle16",		//16
				"S4_Puzzle17",		//17
				"S4_Puzzle18",		//18
				"S4_Puzzle19",		//19
				"S4_Puzzle20",		//20
				"S5_Puzzle21",		//21
				"S5_Puzzle22",		//22
				"S5_Puzzle23",		//23
				"S5_Puzzle24",		//24
				"S5_Puzzle25",		//25
				"S6_Puzzle26",		//26
				"S6_Puzzle27",		//27
				"S6_Puzzle28",		//28
				"S6_Puzzle29",		//29
				"S6_Puzzle30"		//30

			};
			foreach (string assetPath in levels) {
				LevelInfo info = gameContext.Game.Content.Load<LevelInfo>(assetPath);
				// Levels is keyed by the Level number stored in each asset, and SetCurrentLevel
				// looks it up with CurrentPuzzle.
				gameContext.Levels.Add(info.Level, info);
			}
			currentPlayer.CurrentPuzzle = 1;
			currentGamePlayState = GamePlayState.LevelBeginStarted;
		}

		/// <summary>
		/// A reset request forces a restart from any state; SetCurrentLevel clears the flag on the
		/// next step. Only LevelInProgress is examined further: the level is finished once no index
		/// in FinishLayout is still Plain, so with three indices and one still Plain it stays in
		/// progress.
		/// </summary>
		protected GamePlayState CheckGameProgress()
		{
			if (currentPlayer.ResetLevelRequested) {
				currentGamePlayState = GamePlayState.LevelBeginStarted;
			}
			if (currentGamePlayState != GamePlayState.LevelInProgress) {
				return currentGamePlayState;
			}
			foreach (int index in currentPlayer.CurrentLevel.FinishLayout) {
				if (Tile.TileState.Plain == GetTileStateMethod(index)) {
					return GamePlayState.LevelInProgress;
				}
			}
			return GamePlayState.LevelFinishStarted;
		}

		public virtual void Pause(object sender, InputEventArgs eventArgs)
		{
			gameContext.State = GameState.Pause;
		}

		/// <summary>
		/// The first move marks flow as started, which lets idle time and total puzzle time accrue;
		/// each move adds the frame's elapsed time to the backoff while it is under 200.
		/// </summary>
		public virtual void StartFlow(object sender, InputEventArgs eventArgs)
		{
			if (!currentPlayer.IsFlowStarted) {
				currentPlayer.IsFlowStarted = true;
			}
			if (flowTimeBackoff < 200) {
				flowTimeBackoff += (float)eventArgs.GameTime.ElapsedGameTime.TotalMilliseconds;
			} 
		}

		public virtual void UpdateMoveCount(GameTime gameTime)
		{
			// The delegate must be assigned before the first Update, since it is called every
			// frame.
			currentPlayer.MoveCounter = GetMoveCountMethod();
		}
			
		/// <summary>
		/// When the cooldown allows, each idle tick lowers the backoff by 10 (500 to 490; 5 becomes
		/// 0) and, once flow has started, adds the frame's time to IdleTime.
		/// </summary>
		public virtual void IncrementFlowCounter(object sender, InputEventArgs eventArgs)
		{
			if (IsInputCoolDown(flowTimeBackoff)) {
				if (flowTimeBackoff > 10) {
					flowTimeBackoff -= 10;
				} else {
					flowTimeBackoff = 0;
				}
				if (currentPlayer.IsFlowStarted) {
					currentPlayer.IdleTime += eventArgs.GameTime.ElapsedGameTime;
				}
				currentPlayer.LastIdleTime = eventArgs.GameTime.TotalGameTime;
			}
		}

		/// <summary>
		/// Scores the level. With MaximumMoves 20 and 12 moves, movesLeft is 8; with 60 s total and
		/// 15 s idle, flowRatio is 0.75. For FinishLayout 10, Stage 2 and LockedTiles 4, the score
		/// is 1000 + 750 + 2400 + 600 = 4750.
		/// </summary>
		protected void DoLevelFinishStarted(GameTime gameTime)
		{
			tileManager.ActiveTile.State = Tile.TileState.Invisible;
			tileManager.ActiveTile.ActiveHalo = false;
			int score = 0;


			int movesLeft = currentPlayer.CurrentLevel.MaximumMoves - currentPlayer.MoveCounter;
			// Clamped to 1 so the moves term never drops to zero or below when the move budget was
			// used up.
			if (movesLeft < 1) {
				movesLeft = 1;
			}
			TimeSpan flowTime = currentPlayer.TotalPuzzleTime - currentPlayer.IdleTime;
			float flowRatio = (float)(flowTime.TotalMilliseconds / currentPlayer.TotalPuzzleTime.TotalMilliseconds);
			score += 1000; //Common score for each puzzle.
			score += (int)(currentPlayer.CurrentLevel.FinishLayout.Count * 100 * flowRatio);
			score += (int)(movesLeft * 200 * currentPlayer.CurrentLevel.Stage * flowRatio);
			score += (int)(currentPlayer.CurrentLevel.LockedTiles.Count * 200 * flowRatio);
			currentPlayer.CurrentPlayerHighscore.Score += score;
			// Level and Stage are 1-based, since they index these arrays after subtracting 1;
			// per-puzzle entries are overwritten while the stage total accumulates.
			currentPlayer.CurrentPlayerHighscore.PuzzleScore [currentPlayer.CurrentLevel.Level - 1] = score;
			currentPlayer.CurrentPlayerHighscore.BestMoves [currentPlayer.CurrentLevel.Level - 1] = currentPlayer.MoveCounter;
			currentPlayer.CurrentPlayerHighscore.StageScores [currentPlayer.CurrentLevel.Stage - 1] += score;
			scoreSound.Play();
			if (null != OnLevelFinishStarted) {
				OnLevelFinishStarted(this, new LevelEventArgs(gameTime, currentPlayer.CurrentLevel, currentGamePlayState));
			}
			currentGamePlayState = GamePlayState.LevelFinishing;
		}

		/// <summary>
		/// After the event there are three outcomes: advance to the next puzzle and restart the
		/// cycle, quit in trial mode once puzzle 5 or later is done, or, past the last puzzle, show
		/// the credits and submit the score if a player is signed in.
		/// </summary>
		protected void DoLevelFinished(GameTime gameTime)
		{
			if (null != OnLevelFinished) {
				OnLevelFinished(this, new LevelEventArgs(gameTime, currentPlayer.CurrentLevel, currentGamePlayState));
			}
			// Assumes puzzles are numbered from 1 to Levels.Count; with 30 levels, finishing
			// puzzle 30 leads to the credits.
			if (currentPlayer.CurrentPuzzle < gameContext.Levels.Count) {
				if (Guide.IsTrialMode && currentPlayer.CurrentPuzzle >= 5) {
					gameContext.MusicManager.Next();
					gameContext.Transition.FadeTransition(GameState.Quit);
					currentGamePlayState = GamePlayState.FinishedGame;
					return;
				} else {
					currentPlayer.CurrentPuzzle++;
				}
			} else {
				gameContext.Transition.FadeTransition(GameState.Credits);
				if (GameUtil.IsPlayerSignedIn(gameContext.CurrentPlayerIndex)) {
					currentPlayer.CurrentPlayerHighscore.Gamer = GameUtil.GetNameFromPlayerIndex(gameContext.CurrentPlayerIndex);
					currentPlayer.CurrentPlayerHighscore.Message = string.Format("Stage: {0}, Level: {1}", currentPlayer.CurrentLevel.Stage, currentPlayer.CurrentLevel.Name);
					currentPlayer.CurrentPlayerHighscore.When = DateTime.Now;
					currentPlayer.CurrentPlayerHighscore.IsLocal = true;
					gameContext.HighScoreComponent.SetNewScore(gameContext.CurrentPlayerIndex, currentPlayer.CurrentPlayerHighscore);
					GameUtil.SetPresence(GamerPresenceMode.WonTheGame, (int)currentPlayer.CurrentPlayerHighscore.Score);
				}
				gameContext.MusicManager.Next();
				currentGamePlayState = GamePlayState.FinishedGame;
				return;
			}			
			currentGamePlayState = GamePlayState.LevelBeginStarted;
			GameUtil.SetPresence(GamerPresenceMode.Score, (int)currentPlayer.CurrentPlayerHighscore.Score);
		}
	
		/// <summary>
		/// The state is set before the event is raised, so handlers see LevelInProgress.
		/// </summary>
		protected void DoLevelBeginFinished(GameTime gameTime)
		{
			currentGamePlayState = GamePlayState.LevelInProgress;
			if (null != OnLevelBeginFinished) {
				OnLevelBeginFinished(this, new LevelEventArgs(gameTime, currentPlayer.CurrentLevel, currentGamePlayState));
			}
		}

		/// <summary>
		/// Keeps the slam sound to one play per level when the move count reaches BestMoves; it is
		/// cleared at LevelBegan.
		/// </summary>
		private bool slamSoundPlayed;

		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);
			// A new game resets the level, highscore and gold attempt, then switches to Play;
			// OnNewGame gets a null level.
			if(gameContext.State == GameState.NewGame){
				gameContext.State = GameState.Play;
				currentGamePlayState = GamePlayState.LevelBeginStarted;
				currentPlayer.CurrentLevel = null;
				currentPlayer.CurrentPlayerHighscore = new Highscore();
				currentPlayer.CurrentPlayerHighscore.Score = 0;
				currentPlayer.LastInput = gameTime.TotalGameTime;
				currentPlayer.IsTryingForGold = true;
				if(null != OnNewGame){
					OnNewGame(this, new LevelEventArgs(gameTime, null, currentGamePlayState));
				}
			}
			UpdateMoveCount(gameTime);
			// The move count is refreshed first so the progress check and move limits see this
			// frame's moves; one state handler runs per call, so each transition takes at least
			// one frame.
			currentGamePlayState = CheckGameProgress();
			switch (currentGamePlayState) {
			case GamePlayState.LevelBeginStarted:
				DoLevelBeginStarted(gameTime);
				break;
			case GamePlayState.LevelBeginning:
				DoLevelBeginning(gameTime);
				break;
			case GamePlayState.LevelBegan:
				slamSoundPlayed = false;
				DoLevelBeginFinished(gameTime);
				break;
			case GamePlayState.LevelFinishStarted:
				DoLevelFinishStarted(gameTime);
				break;
			case GamePlayState.LevelFinishing:
				DoLevelFinishing(gameTime);
				break;
			case GamePlayState.LevelFinished:
				DoLevelFinished(gameTime);
				break;
			case GamePlayState.LevelInProgress:
					int movesLeft = currentPlayer.CurrentLevel.MaximumMoves - currentPlayer.MoveCounter;
					// Running out of moves is checked first; otherwise, while going for gold, one
					// move past BestMoves (9 when BestMoves is 8) switches to GoldRetry.
					if (movesLeft == 0) {
						negativeBeep.Play();
						RestartLevel(null, null);
						gameContext.State = GameState.Retry;
					}else if(currentPlayer.IsTryingForGold && currentPlayer.MoveCounter > currentPlayer.CurrentLevel.BestMoves){
						gameContext.State = GameState.GoldRetry;
					}else if(currentPlayer.CurrentLevel.BestMoves == currentPlayer.MoveCounter && !slamSoundPlayed){
						slamSoundPlayed = true;
						slamSound.Play();
					}
				// Time before the first move is not counted, so the flow ratio (total minus idle,
				// over total) covers only active play.
				if (currentPlayer.IsFlowStarted) {
					currentPlayer.TotalPuzzleTime += gameTime.ElapsedGameTime;
				}
				break;
			case GamePlayState.FinishedGame:
			default:
				break;
			}
		}
		/// <summary>
		/// Reloads the current level's highscore list whenever the highscore component reports a
		/// change.
		/// </summary>
		public void HighscoresChanged (Core.Engine.HighscoreComponent sender, Core.Types.Highscore highestScore)
		{
			Trace.WriteLine("Highscores changed.");
			gameContext.HighScoreComponent.GetHighScores(currentPlayer.CurrentLevelHighscores);
		}
	}
}
