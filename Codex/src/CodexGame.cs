/*
 * Runs the game's top-level loop as a state machine over GameState. The constructor gives most
 * states their own GameObjectManager and InputManager in the shared GameContext. Initialize builds
 * the screen objects, hooks GameLogic's level events to the tile manager, score, key, wheel and
 * gears, and adds each object to its state's manager. Each Update runs only the current state's
 * input and object managers, then music, components, sign-in checks and the logger. Draw picks
 * which managers to render by state, then overlays the transition, a controller warning and the
 * song display. An exception that escapes Update switches to UnStable, which shows a fading notice
 * and exits after a countdown.
 */
#region Using Statements

using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using System.Diagnostics;

using Core.Types;
using Core.Engine;

#endregion

namespace Codex
{
	/// <summary>
	/// This is the main type for your game
	/// </summary>
	public class CodexGame : Game
	{
		#region Fields
		/// <summary>
		/// Shared with every manager and screen object. It carries the current State, the per-state
		/// managers, the fonts, the transition and the SpriteBatch.
		/// </summary>
		private GameContext gameContext;
		/// <summary>
		/// A single PlayerContext shared by every InputManager and by the screens that take a
		/// player.
		/// </summary>
		private PlayerContext currentPlayer;

		/// <summary>
		/// Stays null until the end of Initialize. The constructor therefore copies null into
		/// gameContext.Logger, and Update checks for null before using it.
		/// </summary>
		private Logger logger = null;

		/// <summary>
		/// Set once a storage container has opened, so LoadSoundSettings stops running its body.
		/// While no storage device exists it stays false and is retried on every Update.
		/// </summary>
		bool musicSettingsLoaded = false;

		/// <summary>
		/// Makes LoadContent draw the splash image only on its first run.
		/// </summary>
		bool loadSplash = true;
		Texture2D splashScreen;

		private SongDisplayer songDisplayer;

		/// <summary>
		/// Alpha of the UnStable message text. It rises by one per Update up to 255, so the speed
		/// of the fade follows the frame rate, because IsFixedTimeStep is false.
		/// </summary>
		private byte fadeByte;
		/// <summary>
		/// Set to 15 seconds on entering UnStable and counted down by real elapsed time until Exit.
		/// </summary>
		private TimeSpan exitTimer;
		#endregion

		/// <summary>
		/// The default branches of Update and Draw index both dictionaries by the current state, so
		/// a state needs an entry in each. NewGame has only an input entry and is routed to Play's
		/// managers. UnStable has no entries and is handled by its own cases.
		/// </summary>
		public CodexGame()
		{
			// Update and Draw run once per frame with variable elapsed time rather than at a fixed
			// rate.
			IsFixedTimeStep = false;
			fadeByte = 0;
			Content.RootDirectory = "Content";

			gameContext = new GameContext(this);
			gameContext.Logger = logger;
			gameContext.State = GameState.SplashStart;
			gameContext.ObjectManagers.Add(GameState.SplashStart, new GameObjectManager(gameContext));
			gameContext.ObjectManagers.Add(GameState.MainMenu, new GameObjectManager(gameContext));
			gameContext.ObjectManagers.Add(GameState.Leaderboards, new GameObjectManager(gameContext));
			gameContext.ObjectManagers.Add(GameState.Instructions, new GameObjectManager(gameContext));
			gameContext.ObjectManagers.Add(GameState.Options, new GameObjectManager(gameContext));
			gameContext.ObjectManagers.Add(GameState.StageSelect, new GameObjectManager(gameContext));
			gameContext.ObjectManagers.Add(GameState.Play, new GameObjectManager(gameContext));
			gameContext.ObjectManagers.Add(GameState.StageComplete, new GameObjectManager(gameContext));
			gameContext.ObjectManagers.Add(GameState.Pause, new GameObjectManager(gameContext));
			gameContext.ObjectManagers.Add(GameState.Retry, new GameObjectManager(gameContext));
			gameContext.ObjectManagers.Add(GameState.GoldRetry, new GameObjectManager(gameContext));
			gameContext.ObjectManagers.Add(GameState.Credits, new GameObjectManager(gameContext));
			gameContext.ObjectManagers.Add(GameState.Quit, new GameObjectManager(gameContext));
			gameContext.ObjectManagers.Add(GameState.MusicOptions, new GameObjectManager(gameContext));
            gameContext.MusicManager = new MusicManager(gameContext);

			currentPlayer = new PlayerContext();

			gameContext.InputManager.Add(GameState.SplashStart, new InputManager(gameContext, currentPlayer));
			gameContext.InputManager.Add(GameState.MainMenu, new InputManager(gameContext, currentPlayer));
			gameContext.InputManager.Add(GameState.Instructions, new InputManager(gameContext, currentPlayer));
			gameContext.InputManager.Add(GameState.Leaderboards, new InputManager(gameContext, currentPlayer));
			gameContext.InputManager.Add(GameState.Options, new InputManager(gameContext, currentPlayer));
			gameContext.InputManager.Add(GameState.StageSelect, new InputManager(gameContext, currentPlayer));
			gameContext.InputManager.Add(GameState.Play, new InputManager(gameContext, currentPlayer));
			// NewGame reuses Play's InputManager instance, so both states share one input state.
			gameContext.InputManager.Add(GameState.NewGame, gameContext.InputManager[GameState.Play]);
			gameContext.InputManager.Add(GameState.StageComplete, new InputManager(gameContext, currentPlayer));
			gameContext.InputManager.Add(GameState.Pause, new InputManager(gameContext, currentPlayer));
			gameContext.InputManager.Add(GameState.Retry, new InputManager(gameContext, currentPlayer));
			gameContext.InputManager.Add(GameState.GoldRetry, new InputManager(gameContext, currentPlayer));
			gameContext.InputManager.Add(GameState.Credits, new InputManager(gameContext, currentPlayer));
			gameContext.InputManager.Add(GameState.Quit, new InputManager(gameContext, currentPlayer));
			gameContext.InputManager.Add(GameState.MusicOptions, new InputManager(gameContext, currentPlayer));

            // These handlers keep gameContext.SignedInGamerIndex in step with sign-ins and
            // sign-outs, adding or removing the gamer's PlayerIndex.
            SignedInGamer.SignedIn += new EventHandler<SignedInEventArgs>(SignedInGamer_SignedIn);
            SignedInGamer.SignedOut += new EventHandler<SignedOutEventArgs>(SignedInGamer_SignedOut);

            songDisplayer = new SongDisplayer(gameContext, new Vector2(640, 620));

            // MediaPlayer notifies the displayer when the song changes. It draws at (640, 620),
            // horizontally centred on the 1280-wide screen.
            MediaPlayer.ActiveSongChanged += songDisplayer.ActiveSongChanged;
		}

        private void SignedInGamer_SignedOut(object sender, SignedOutEventArgs e)
        {
            gameContext.SignedInGamerIndex.Remove(e.Gamer.PlayerIndex);
        }

        private void SignedInGamer_SignedIn(object sender, SignedInEventArgs e)
        {
            gameContext.SignedInGamerIndex.Add(e.Gamer.PlayerIndex);
        }

		/// <summary>
		/// Allows the game to perform any initialization it needs to before starting to run.
		/// This is where it can query for any required services and load any non-graphic
		/// related content.  Calling base.Initialize will enumerate through any components
		/// and initialize them as well.
		/// </summary>
		protected override void Initialize()
		{
			// Sets the 1280x720 back buffer before anything reads the viewport, such as the
			// PlayerScore position below.
			FullScreen();

            Components.Add(new GamerServicesComponent(this));

			// Added as a game component, so base.Initialize initializes it and base.Update updates
			// it. LoadSoundSettings later reads its StorageContext.
			HighscoreComponent highscoreFacility = new HighscoreComponent(this, null, 
			    StorageContext.DeviceName, gameContext);
			Components.Add(highscoreFacility);
			gameContext.HighScoreComponent = highscoreFacility;

			// Stage is rendered to 720p.  If different size set Global scale to match!
			gameContext.GlobalScale = new Vector2(1f, 1f);

			Transition transition = new Transition(gameContext);
			gameContext.Transition = transition;

			gameContext.Fonts["CourierNew14"] = gameContext.Game.Content.Load<SpriteFont>("CourierNew14");
			gameContext.Fonts["AvQest14"] = gameContext.Game.Content.Load<SpriteFont>("AvQest14");
			gameContext.Fonts["AvQest18"] = gameContext.Game.Content.Load<SpriteFont>("AvQest18");
			gameContext.Fonts["AvQest30"] = gameContext.Game.Content.Load<SpriteFont>("AvQest30");

			TileManager tileManager = new TileManager(gameContext, GlobalDefaults.MaximumCenter, 
			    6, 
			    6);

			GameLogic gameLogic = new GameLogic(gameContext, currentPlayer, tileManager);
			// OnLevelBeginStarted collects several handlers: DoLevelStart here, then CreateLevel,
			// levelKey.InitializeLevel and levelWheel.SetLevel further down. They run in the order
			// they were subscribed.
			gameLogic.OnLevelBeginStarted += tileManager.DoLevelStart;
			gameLogic.OnLevelBeginning += tileManager.DoLevelStarting;
			gameLogic.OnLevelBeginFinished += tileManager.DoLevelStarted;

			// Reads the device's title-safe area, so the score sits 80 pixels inside its left edge
			// at y = 100.
			Vector2 center = new Vector2(gameContext.Game.GraphicsDevice.Viewport.TitleSafeArea.Left + 80, 100);
			PlayerScore playerScore = new PlayerScore(center, gameContext, currentPlayer);
			highscoreFacility.HighscoresChanged += gameLogic.HighscoresChanged;

			SplashStart splashScreenStart = new SplashStart(gameContext);
			gameContext.ObjectManagers[GameState.SplashStart].Add(splashScreenStart);

			MainMenu mainMenu = new MainMenu(gameContext);
			gameContext.ObjectManagers[GameState.MainMenu].Add(mainMenu);

			Leaderboards leaderboards = new Leaderboards(gameContext, currentPlayer);
			gameContext.ObjectManagers[GameState.Leaderboards].Add(leaderboards);

			StageSelect stageSelect = new StageSelect(gameContext, currentPlayer);
			gameContext.ObjectManagers[GameState.StageSelect].Add(stageSelect);

			gameContext.ObjectManagers[GameState.Options].Add(new SoundOptions(gameContext, currentPlayer));

			gameLogic.OnLevelBeginStarted += tileManager.CreateLevel;
			gameLogic.OnStageComplete += playerScore.StageChanged;

			gameLogic.OnLevelFinishStarted += tileManager.LevelFinishBegin;
			gameLogic.OnLevelFinishing += tileManager.LevelFinishing;
			// OnLevelFinishing calls tileManager.LevelFinishing, then
			// playerScore.CheckScoreFinished, then gears.FreeSpin, which is subscribed further
			// down.
			gameLogic.OnLevelFinishing += playerScore.CheckScoreFinished;

			// GameLogic gets tile state and move counts by invoking these delegates, which forward
			// to the tile manager.
			gameLogic.GetTileStateMethod += tileManager.GetTileState;
			gameLogic.GetMoveCountMethod += tileManager.GetMoveCount;

			LevelKey levelKey = new LevelKey(new Vector2(1050, 130), gameContext);
			gameLogic.OnLevelBeginStarted += levelKey.InitializeLevel;

			// Clock and PuzzleStat are only reached by the loop through their Add calls to the
			// Play manager below.
			Clock clock = new Clock(new Vector2(245, 587), gameContext, currentPlayer);

			LevelWheel levelWheel = new LevelWheel(gameContext);
			gameLogic.OnLevelBeginStarted += levelWheel.SetLevel;

			Gears gears = new Gears(gameContext);
			gameLogic.OnLevelFinishing += gears.FreeSpin;

			gameContext.ObjectManagers[GameState.Instructions].Add(new Instructions (gameContext));

			PuzzleStat puzzleStat = new PuzzleStat(new Vector2(1100, 550), gameContext, currentPlayer);

			// Everything shown during play lives in the Play manager. Draw also renders this
			// manager beneath the Retry, GoldRetry and Pause overlays.
			gameContext.ObjectManagers[GameState.Play].Add(new Background(gameContext));
			gameContext.ObjectManagers[GameState.Play].Add(gears);
			gameContext.ObjectManagers[GameState.Play].Add(levelWheel);
			gameContext.ObjectManagers[GameState.Play].Add(new Board(gameContext));
			gameContext.ObjectManagers[GameState.Play].Add(tileManager);
			gameContext.ObjectManagers[GameState.Play].Add(levelKey);
			gameContext.ObjectManagers[GameState.Play].Add(clock);
			gameContext.ObjectManagers[GameState.Play].Add(gameLogic);
			gameContext.ObjectManagers[GameState.Play].Add(playerScore);
			gameContext.ObjectManagers[GameState.Play].Add(puzzleStat);

			gameContext.ObjectManagers[GameState.StageComplete].Add(new StageCompleteScreen(gameContext, currentPlayer));

			gameContext.ObjectManagers[GameState.Retry].Add(new PuzzleRetry(new Vector2(665, 360), gameContext, currentPlayer));
			gameContext.ObjectManagers[GameState.GoldRetry].Add(new GoldRetry(new Vector2(665, 360), gameContext, currentPlayer));

			gameContext.ObjectManagers[GameState.Pause].Add(new PauseScreen(gameContext, currentPlayer));
            gameContext.ObjectManagers[GameState.MusicOptions].Add(new MusicOptionsScreen(new Vector2(640, 320), gameContext, currentPlayer));
			gameContext.ObjectManagers[GameState.Credits].Add(new Credits(gameContext, currentPlayer));
			gameContext.ObjectManagers[GameState.Quit].Add(new SalesPitch(gameContext));

			// Each manager is initialized only after all of its objects have been added.
			gameContext.ObjectManagers[GameState.SplashStart].Initialize();
			gameContext.ObjectManagers[GameState.MainMenu].Initialize();
			gameContext.ObjectManagers[GameState.Leaderboards].Initialize();
			gameContext.ObjectManagers[GameState.Instructions].Initialize();
			gameContext.ObjectManagers[GameState.Options].Initialize();
			gameContext.ObjectManagers[GameState.StageSelect].Initialize();
			gameContext.ObjectManagers[GameState.Play].Initialize();
			gameContext.ObjectManagers[GameState.StageComplete].Initialize();
			gameContext.ObjectManagers[GameState.Pause].Initialize();
			gameContext.ObjectManagers[GameState.Retry].Initialize();
			gameContext.ObjectManagers[GameState.GoldRetry].Initialize();
			gameContext.ObjectManagers[GameState.Credits].Initialize();
			gameContext.ObjectManagers[GameState.Quit].Initialize();

			// In XNA, base.Initialize initializes the added components and then calls LoadContent,
			// so LoadContent runs before the logger below exists.
			base.Initialize();

			// The logger writes to "codex.txt" and is disposed in UnloadContent.
			logger = new Logger("codex.txt");
			gameContext.Logger = logger;
		}

		/// <summary>
		/// LoadContent will be called once per game and is the place to load
		/// all of your content.
		/// </summary>
		protected override void LoadContent()
		{
			base.LoadContent();
			// Create a new SpriteBatch, which can be used to draw textures.
			gameContext.SpriteBatch = new SpriteBatch(GraphicsDevice);
            songDisplayer.LoadContent();
			splashScreen = gameContext.Game.Content.Load<Texture2D>("Images\\SPLASH_SCREEN");

			// draw the splash screen straight away so that when the load ends
			// loading we don't see a black screen
			if (loadSplash)
			{
				loadSplash = false;
				gameContext.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend);
				// The image's centre (640, 360) is used as its origin and placed at the screen
				// centre (640, 360), so at scale 1 it fills the 1280x720 screen.
				gameContext.SpriteBatch.Draw(splashScreen, new Vector2(640, 360), null, Color.White, 0f, new Vector2(640, 360), 1f, SpriteEffects.None, 1f);
				gameContext.SpriteBatch.End();
			}
			gameContext.MusicManager.Initialize();
			gameContext.MusicManager.LoadContent();

			// The MediaPlayer does not loop the current song.
			MediaPlayer.IsRepeating = false;
			gameContext.MusicManager.Songs.Add(gameContext.Game.Content.Load<Song>("Audio\\45_classicohop_0185"));
			gameContext.MusicManager.Songs.Add(gameContext.Game.Content.Load<Song>("Audio\\69_stringtheory_0127"));
			gameContext.MusicManager.Songs.Add(gameContext.Game.Content.Load<Song>("Audio\\69_thequest_0146"));

			gameContext.Transition.LoadContent();
			// Loads content for every manager in the dictionary, including those with no objects.
			foreach (KeyValuePair<GameState, GameObjectManager> item in gameContext.ObjectManagers)
			{
				item.Value.LoadContent();
			}
		}

		/// <summary>
		/// UnloadContent will be called once per game and is the place to unload
		/// all content.
		/// </summary>
		protected override void UnloadContent()
		{
			foreach (KeyValuePair<GameState, GameObjectManager> item in gameContext.ObjectManagers)
			{
				item.Value.UnloadContent();
			}
			// Disposes the logger created at the end of Initialize.
			logger.Dispose();
		}

		/// <summary>
		/// Called at the start of every Update. It does nothing once loaded or while there is no
		/// storage device. When the settings file exists, its sound and music levels are applied.
		/// When the file is absent, the flag is still set, so default volumes stay. If
		/// OpenContainer throws, the flag stays false and the next frame tries again. If a later
		/// step throws, the flag is already set and nothing is retried.
		/// </summary>
		private void LoadSoundSettings()
		{
				if (!musicSettingsLoaded && gameContext.HighScoreComponent.StorageContext.StorageDevice != null)
				{
                    try
                    {

                        // The using block disposes the container even when reading the settings
                        // throws.
                        using (StorageContainer container = gameContext.HighScoreComponent.StorageContext.StorageDevice.OpenContainer(gameContext.HighScoreComponent.StorageContext.TitleName))
                        {
                            musicSettingsLoaded = true; // do this once.
                            string filename;
                            filename = Path.Combine(container.Path, StorageContext.PersistentSettingsFileName); 
                            PersistentSettings ps = new PersistentSettings();
                            if (File.Exists(filename))
                            {
                                //open file stream and read settings
                                StorageUtil<Highscore>.ReadPersistentSettings(filename, ps);
                                SoundEffect.MasterVolume = ps.SoundLevel;
                                MediaPlayer.Volume = ps.MusicLevel;
                            }
                        }

                    }
                    catch (Exception e)
                    {
                        Trace.WriteLine(string.Format("CodexGame LoadSoundSettings():{0}", e.Message));
                        if (gameContext.HighScoreComponent.StorageContext == null)
                        {
                            StorageUtil<Highscore>.SetStorageDevice(gameContext.HighScoreComponent.StorageContext);
                        }
                    }
				}
		}

		/// <summary>
		/// Order per frame: sound settings, dispatch by state, music, components, sign-in checks,
		/// logger. The outer catch turns any escaping exception into the UnStable state.
		/// </summary>
		protected override void Update(GameTime gameTime)
		{
			try
			{
				LoadSoundSettings();

				switch (gameContext.State)
				{
					// NewGame has no object manager of its own, so it drives Play's managers.
					case GameState.NewGame:
						gameContext.InputManager[GameState.Play].Update(gameTime);
						gameContext.ObjectManagers[GameState.Play].Update(gameTime);
						break;

					case GameState.Quit:
						// Outside trial mode Quit exits at once. In trial mode the Quit screen
						// keeps running instead.
						if (!Guide.IsTrialMode)
						{
							Exit();
						}
						else
						{
							gameContext.InputManager[GameState.Quit].Update(gameTime);
							gameContext.ObjectManagers[GameState.Quit].Update(gameTime);
						}
						break;

                    case GameState.UnStable:
                        // No input or objects run here. The check stops the byte at 255 rather
                        // than letting it wrap to 0, so the text is fully opaque after 255
                        // updates.
                        if (fadeByte < 255)
                        {
                            fadeByte++;
                        }
                        // Starting from 15 seconds, Exit is called on the first update after the
                        // remaining time goes below zero.
                        exitTimer -= gameTime.ElapsedRealTime;
                        if (exitTimer.TotalSeconds < 0)
                        {
                            Exit();
                        }
                        break;

					default:
						gameContext.InputManager[gameContext.State].Update(gameTime);
						gameContext.ObjectManagers[gameContext.State].Update(gameTime);
						break;
				}

				gameContext.MusicManager.Update(gameTime);
				base.Update(gameTime);

				/////////////////START SIGN IN CODE/////////////////
				try
				{
				    // With nobody signed in, the game fades back to the splash state unless it is
				    // already there or mid-transition. It then opens the sign-in guide for one
				    // pane with online-only accounts.
				    if (Gamer.SignedInGamers.Count == 0)
					{
						if (!gameContext.Transition.IsTransitioning && gameContext.State != GameState.SplashStart)
						{
							gameContext.Transition.FadeTransition(GameState.SplashStart);
						}
						if (!Guide.IsVisible)
						{
							Guide.ShowSignIn(1, true);
						}
					}

					// Outside SplashStart and UnStable, the gamer at CurrentPlayerIndex must also
					// be signed in to Live. If this lookup throws, the catch below applies the
					// same fallback.
					if (gameContext.State != GameState.SplashStart && gameContext.State != GameState.UnStable 
					    && !Gamer.SignedInGamers[gameContext.CurrentPlayerIndex].IsSignedInToLive)
					{
						if (!gameContext.Transition.IsTransitioning && gameContext.State != GameState.SplashStart)
						{
							gameContext.Transition.FadeTransition(GameState.SplashStart);
						}
						if (!Guide.IsVisible)
						{
							Guide.ShowSignIn(1, true);
						}
					}
				}
				catch (Exception e)
				{
					// Any exception from the sign-in checks gets the same fade-to-splash and
					// sign-in recovery, so it never reaches the outer catch.
					Trace.WriteLine(e.Message);
					// we got out of main menu, but don't have a gamer signed in.
					if (!gameContext.Transition.IsTransitioning && gameContext.State != GameState.SplashStart)
					{
						gameContext.Transition.FadeTransition(GameState.SplashStart);
					}
					if (!Guide.IsVisible)
					{
						Guide.ShowSignIn(1, true);
					}
				}
				/////////////////END SIGN IN CODE///////////////////
				if (gameContext.Logger != null)
				{
					// The logger is only set at the end of Initialize, so this check guards
					// against null.
					gameContext.Logger.Update(gameTime);
				}
			}
			catch (Exception e)
			{
				// Any exception in the steps above lands here. From the next frame Update takes
				// the UnStable branch, and Draw shows the countdown.
				Trace.WriteLine(String.Format("It's time to exit gracefully now.  I handled this one: {0}", e.Message));

				gameContext.State = GameState.UnStable;
                exitTimer = TimeSpan.FromSeconds(15);
			}
		}

		/// <summary>
		/// A single SpriteBatch Begin/End pair wraps every object draw, the transition, the
		/// controller warning and the song display.
		/// </summary>
		protected override void Draw(GameTime gameTime)
		{
			gameContext.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend);
			switch (gameContext.State)
			{
				case GameState.Quit:
					// Matches Update: the Quit screen is only drawn in trial mode.
					if (Guide.IsTrialMode)
						gameContext.ObjectManagers[GameState.Quit].Draw(gameTime);
					break;

				case GameState.NewGame:
				// The play screen stays visible beneath the Retry, GoldRetry and Pause managers.
				// All four are drawn whichever of these states is current.
				case GameState.Play:
				case GameState.Retry:
				case GameState.GoldRetry:
				case GameState.Pause:
					gameContext.ObjectManagers[GameState.Play].Draw(gameTime);
					gameContext.ObjectManagers[GameState.Retry].Draw(gameTime);
					gameContext.ObjectManagers[GameState.GoldRetry].Draw(gameTime);
					gameContext.ObjectManagers[GameState.Pause].Draw(gameTime);
					break;

                case GameState.MusicOptions:
					// Draws the screen the options were opened from underneath. PreviousState must
					// be a state that has an entry in ObjectManagers.
					gameContext.ObjectManagers[gameContext.PreviousState].Draw(gameTime);
                    gameContext.ObjectManagers[GameState.MusicOptions].Draw(gameTime);
                    break;
                
				default:
                    if (gameContext.State == GameState.UnStable)
                    {
                        // UnStable clears to black and draws four lines centred on x = 640 at
                        // heights 260, 310, 360 and 460. Their alpha comes from fadeByte.
                        gameContext.Game.GraphicsDevice.Clear(Color.Black);
                        Color text;

                        text = new Color(255, 255, 255, fadeByte);
                        Vector2 pos = new Vector2(640, 260);

                        string message = String.Format("You are special. If you get this screen again");
                        // Subtracting half the measured size centres the string on pos. For
                        // example, a string measuring 600x40 at (640, 260) is drawn from (340,
                        // 240).
                        pos -= gameContext.Fonts["AvQest30"].MeasureString(message)/2f;
                        gameContext.SpriteBatch.DrawString(gameContext.Fonts["AvQest30"], message, pos, text);

                        pos = new Vector2(640, 310);
                        message = String.Format("email us at support@studio.example and tell us how");
                        pos -= gameContext.Fonts["AvQest30"].MeasureString(message)/2f;
                        gameContext.SpriteBatch.DrawString(gameContext.Fonts["AvQest30"], message, pos, text);

                        pos = new Vector2(640, 360);
                        message = String.Format("you got here.  We will send you a t-shirt!");
                        pos -= gameContext.Fonts["AvQest30"].MeasureString(message)/2f;
                        gameContext.SpriteBatch.DrawString(gameContext.Fonts["AvQest30"], message, pos, text);

                        pos = new Vector2(640, 460);
                        // Seconds is the whole-seconds part of the remaining time, so 14.7 seconds
                        // left shows 14.
                        message = String.Format("Codex will exit in {0} seconds.", exitTimer.Seconds);
                        pos -= gameContext.Fonts["AvQest30"].MeasureString(message) / 2f;
                        gameContext.SpriteBatch.DrawString(gameContext.Fonts["AvQest30"], message, pos, text);
                    }
                    else
                    {
                        gameContext.ObjectManagers[gameContext.State].Draw(gameTime);
                    }

					break;
			}
			// The transition is drawn after the state's content, so a fade covers it.
			gameContext.Transition.Draw(gameTime);

			// When the pad at CurrentPlayerIndex is disconnected outside the splash state, a
			// warning at y = 560 blinks. It shows during odd whole seconds of total game time, for
			// example at 3.4 seconds but not at 4.4.
			if (!GamePad.GetState(gameContext.CurrentPlayerIndex).IsConnected)
			{
				if (gameContext.State != GameState.SplashStart)
				{
					if (gameTime.TotalGameTime.Seconds % 2 == 1)
					{
					    Vector2 pos = new Vector2(640, 560);
                        string message = String.Format("please reconnect the controller");
                        pos -= gameContext.Fonts["AvQest30"].MeasureString(message) / 2f;
                        gameContext.SpriteBatch.DrawString(gameContext.Fonts["AvQest30"], message, pos, Color.White);
					}
				}
			}

			// Drawn last, so the song name appears above everything else.
			songDisplayer.Draw(gameTime);
			gameContext.SpriteBatch.End();
			base.Draw(gameTime);

		}
		#region Fullscreen Methods

		/// <summary>
		/// Set Graphic Parameters For Full Screen
		/// </summary>
		private void FullScreen()
		{
			// Uses a 1280x720 back buffer to match the 720p stage and the GlobalScale of 1.
			// ApplyChanges makes the new size take effect.
			gameContext.Graphics.PreferredBackBufferWidth = 1280;
			gameContext.Graphics.PreferredBackBufferHeight = 720;
			gameContext.Graphics.ApplyChanges();
		}
		#endregion
    }
}
