/*
 * Runs the sound options screen, where the player moves a wheel along one slider for sound effect
 * volume and another for music volume. Input events of the Options state drive it: up or down
 * switches the selected slider, left or right steps the selected IVolumeControl and sets its wheel
 * spinning, idle sticks stop the spin, and cancel saves both volumes and fades to the main menu.
 * Each Update reads the levels back from the controls to place the wheels, slides two side gears
 * toward the selected slider row and refreshes a line saying whose music is playing. The nested
 * classes fit MediaPlayer volume, SoundEffect master volume and playlist cycling to the shared
 * IVolumeControl calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Core.Engine;
using Core.Types;
using Codex.Types;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;
using Diagnostics = System.Diagnostics;

namespace Codex
{
	internal class SoundOptions : BaseGameObject
	{

		#region Constructors

		public SoundOptions(GameContext context, PlayerContext player)
			: base(GlobalDefaults.MaximumCenter*context.GlobalScale, context)
		{
			currentPlayer = player;
			sliderGear = new Dictionary<SelectedOption, ObjectTextureInfo>();
			sliderLine = new Dictionary<SelectedOption, ObjectTextureInfo>();
			volumeControl = new Dictionary<SelectedOption, IVolumeControl>();
			selectionToggle = new Dictionary<SelectedOption, SelectedOption>();
			currentSelection = SelectedOption.Sound;
			gears = new VisualizationGears(context);
			gears.Alpha = 150;

			childList.Add(gears);

			// A multiplier of 0 keeps the selected wheel still until a left or right input sets
			// it.
			selectionMultiplier = 0f;
			selectedSpinDirection = 1f;
		}

		#endregion

		#region Properties

		private string currentMusicControl = "Playing In Game Music";

		PanningObject background;

		PlayerContext currentPlayer;

		/// <summary>
		/// Either +1 or -1, set by the last left or right input; it reverses both the side gears
		/// and the selected wheel.
		/// </summary>
		float selectedSpinDirection;

		/// <summary>
		/// Spin speed of the selected wheel per second of elapsed time: 3 while adjusting, 0 after
		/// a selection change, idle sticks, or a level of exactly 0 or 1.
		/// </summary>
		float selectionMultiplier;

		private SelectedOption currentSelection;

		private SoundEffect soundPullChain;

		private VisualizationGears gears;

		private SoundEffect negativeBeep;

		/// <summary>
		/// Maps each option to the one up or down switches to; only Music and Sound are entered,
		/// each pointing at the other.
		/// </summary>
		private Dictionary<SelectedOption, SelectedOption> selectionToggle;

		private Dictionary<SelectedOption, ObjectTextureInfo> sliderGear;

		private Dictionary<SelectedOption, ObjectTextureInfo> sliderLine;

		/// <summary>
		/// Update and the input handlers index this by currentSelection, so it needs an entry for
		/// every option that can be selected.
		/// </summary>
		private Dictionary<SelectedOption, IVolumeControl> volumeControl;

		private Vector2 textPos;

		#endregion

		private enum SelectedOption
		{
			Music, Sound, Playlist
		}

		/// <summary>
		/// Cycles through the music library's playlists, treating the increment and decrement calls
		/// as next and previous.
		/// </summary>
		private class PlayListControl : ObjectTextureInfo, IVolumeControl
		{
			public PlayListControl(GameContext context)
				: base(null, Vector2.Zero, Vector2.Zero, 0f, 0f)
			{
				this.gameContext = context;
				// MinValue lets the first input pass the 300 ms throttle.
				lastInput = DateTime.MinValue;
			}

			private GameContext gameContext;

			private DateTime lastInput;

			public Playlist Playlist
			{
				get;
				set;
			}

			#region IVolumeControl Members

			/// <summary>
			/// When in-game music is off, starts again from playlist 0 with the default library,
			/// toggles the music source and takes the first playlist if the library has any.
			/// </summary>
			public void Initialize()
			{
				if (!gameContext.MusicManager.UseInGameMusic)
				{
					gameContext.MusicManager.CurrentPlayList = 0;
					gameContext.MusicManager.LoadDefaultLibrary();
					gameContext.MusicManager.ToggleMusicSource();
					if (gameContext.MusicManager.CurrentLibrary != null &&
						gameContext.MusicManager.CurrentLibrary.Playlists.Count > 0)
					{
						Playlist = gameContext.MusicManager.CurrentLibrary.Playlists[gameContext.MusicManager.CurrentPlayList];
					}
				}
			}

			public void IncrementVolume()
			{
				// Inputs arriving within 300 ms of the last accepted one are ignored.
				if ((DateTime.Now - lastInput).TotalMilliseconds >= 300)
				{
					lastInput = DateTime.Now;

					if (gameContext.MusicManager.CurrentLibrary == null)
					{
						gameContext.MusicManager.LoadDefaultLibrary();
					}

					if (gameContext.MusicManager.CurrentLibrary != null &&
						gameContext.MusicManager.CurrentLibrary.Playlists != null &&
						gameContext.MusicManager.CurrentLibrary.Playlists.Count > 0)
					{
						// Wraps past the last playlist to 0; with three playlists index 2 goes to
						// 3 and is reset to 0. In-game music is then turned off and playback
						// restarted on the new list.
						gameContext.MusicManager.CurrentPlayList++;
						if (gameContext.MusicManager.CurrentPlayList == gameContext.MusicManager.CurrentLibrary.Playlists.Count)
						{
							gameContext.MusicManager.CurrentPlayList = 0;
						}
						Playlist = gameContext.MusicManager.CurrentLibrary.Playlists[gameContext.MusicManager.CurrentPlayList];
						gameContext.MusicManager.UseInGameMusic = false;

						gameContext.MusicManager.Stop();
						gameContext.MusicManager.Play();
					}
				}
			}

			public void DecrementVolume()
			{
				if ((DateTime.Now - lastInput).TotalMilliseconds >= 300)
				{
					lastInput = DateTime.Now;
					if (gameContext.MusicManager.CurrentLibrary == null)
					{
						gameContext.MusicManager.LoadDefaultLibrary();
					}

					if (gameContext.MusicManager.CurrentLibrary != null &&
						gameContext.MusicManager.CurrentLibrary.Playlists != null &&
						gameContext.MusicManager.CurrentLibrary.Playlists.Count > 0)
					{
						// Wraps below 0 to the last playlist; with three playlists index 0 goes to
						// -1 and becomes 2.
						gameContext.MusicManager.CurrentPlayList--;
						if (gameContext.MusicManager.CurrentPlayList < 0)
						{
							gameContext.MusicManager.CurrentPlayList = gameContext.MusicManager.CurrentLibrary.Playlists.Count - 1;
						}
						Playlist = gameContext.MusicManager.CurrentLibrary.Playlists[gameContext.MusicManager.CurrentPlayList];
						gameContext.MusicManager.UseInGameMusic = false;

						gameContext.MusicManager.Stop();
						gameContext.MusicManager.Play();
					}
				}
			}

			public float GetVolumeLevel()
			{
				return 0f;
			}

			#endregion
		}

		/// <summary>
		/// Steps MediaPlayer.Volume by 0.01 inside 0 to 1, snapping to the bound at either end;
		/// 0.995 rises to 1 rather than 1.005.
		/// </summary>
		private class MediaPlayerVolumeControl : IVolumeControl
		{
			#region IVolumeControl Members

			public void IncrementVolume()
			{
				if (MediaPlayer.Volume < .99f)
					MediaPlayer.Volume += .01f;
				else
					MediaPlayer.Volume = 1f;
			}

			public void DecrementVolume()
			{
				if (MediaPlayer.Volume > .01f)
					MediaPlayer.Volume -= .01f;
				else
					MediaPlayer.Volume = 0f;
			}

			public float GetVolumeLevel()
			{
				return MediaPlayer.Volume;
			}

			#endregion
		}

		/// <summary>
		/// Steps SoundEffect.MasterVolume the same way and plays the menu click whenever the
		/// truncated percentage is a multiple of 10, such as 30 or 40; going up the click is
		/// skipped at full volume, going down it plays at 0.
		/// </summary>
		private class SoundEffectVolumeControl : IVolumeControl
		{
			private SoundEffect soundPullChain;

			public SoundEffectVolumeControl(GameContext gameContext)
			{
				soundPullChain = gameContext.Game.Content.Load<SoundEffect>("Audio\\MenuMoveSound");
			}

			#region IVolumeControl Members

			public void IncrementVolume()
			{
				if (SoundEffect.MasterVolume < .99f)
				{
					SoundEffect.MasterVolume += .01f;
				}
				else
				{
					SoundEffect.MasterVolume = 1f;
				}

				if (((int)(SoundEffect.MasterVolume * 100f)) % 10 == 0 && SoundEffect.MasterVolume != 1f)
				{
					soundPullChain.Play();
				}
			}

			public void DecrementVolume()
			{
				if (SoundEffect.MasterVolume > .01f)
				{
					SoundEffect.MasterVolume -= .01f;
				}
				else
				{
					SoundEffect.MasterVolume = 0f;
				}

				if (((int)(SoundEffect.MasterVolume * 100f)) % 10 == 0)
				{
					soundPullChain.Play();
				}
			}

			public float GetVolumeLevel()
			{
				return SoundEffect.MasterVolume;
			}

			#endregion
		}

		#region Methods

		#region Overridden Public Methods

		/// <summary>
		/// Registers the Music and Sound controls and the toggle between them, then wires the
		/// Options input events to this screen's handlers before loading the textures.
		/// </summary>
		public override void LoadContent()
		{
			base.LoadContent();
			negativeBeep = gameContext.Game.Content.Load<SoundEffect>("Audio\\negativebeep");
			volumeControl.Add(SelectedOption.Music, new MediaPlayerVolumeControl());
			volumeControl.Add(SelectedOption.Sound, new SoundEffectVolumeControl(gameContext));

			selectionToggle.Add(SelectedOption.Music, SelectedOption.Sound);
			selectionToggle.Add(SelectedOption.Sound, SelectedOption.Music);

			soundPullChain = gameContext.Game.Content.Load<SoundEffect>("Audio\\MenuMoveSound");

			// Back up one level.
			gameContext.InputManager[GameState.Options].BackOffDelay = 0;
			gameContext.InputManager[GameState.Options].OnCancel += new EventHandler<InputEventArgs>(this.Cancel);
			gameContext.InputManager[GameState.Options].OnMoveDown += new EventHandler<InputEventArgs>(this.ResetSlider);
			gameContext.InputManager[GameState.Options].OnMoveUp += new EventHandler<InputEventArgs>(this.ResetSlider);
			gameContext.InputManager[GameState.Options].OnMoveLeft += new EventHandler<InputEventArgs>(this.UpdateSliderPositionDecrement);
			gameContext.InputManager[GameState.Options].OnMoveRight += new EventHandler<InputEventArgs>(this.UpdateSliderPositionIncrement);
			gameContext.InputManager[GameState.Options].OnIdleThumbSticks += new EventHandler<InputEventArgs>(this.StopSliderGear);

			LoadTexturedObjectList();
		}

		/// <summary>
		/// Indices: 0 background, 1 vignette, 2 title, 3 and 6 the sound and music labels, 4 and 7
		/// slider wheels, 5 and 8 slider lines, 9 and 10 the left and right side gears.
		/// </summary>
		private void LoadTexturedObjectList()
		{
			string[] texturePath = new string[]{"Images\\MAINMENU_BG_NO_LOGO",
				"Images\\GUI_MM_VIGNETTE",
				"Images\\SOUND OPTIONS_TITLE",
				"Images\\SOUND FX",
				"Images\\WHEEL_SLIDER",
				"Images\\SLIDER",
				
				"Images\\MUSIC",
				"Images\\WHEEL_SLIDER",
				"Images\\SLIDER",
				
				"Images\\WHEEL_SLIDER",
				"Images\\WHEEL_SLIDER"};

			Vector2[] positions = new Vector2[]{position,
				position,
				new Vector2(640, 100),//title
				new Vector2(640, 250),//sound text

				new Vector2(628, 305),//sound slider wheel
				new Vector2(640, 300),//sound slider
				
				new Vector2(640, 400),//music text
				
				new Vector2(628, 455),//music slider wheel
				new Vector2(640, 450),//music slider

				new Vector2(370, 250),//left selection gear
				new Vector2(900, 250)};//right selection gear

			base.LoadTextureItems(texturePath, positions, scale.X);

			// The background is rebuilt as a PanningObject from the same texture, centered on its
			// origin, and replaces entry 0; Update calls its Update directly.
			background = new PanningObject(gameContext.Game.Content.Load<Texture2D>(texturePath[0]), positions[0],
				new Vector2(gameContext.Game.Content.Load<Texture2D>(texturePath[0]).Width / 2, gameContext.Game.Content.Load<Texture2D>(texturePath[0]).Height / 2), scale.X);

			texturedObjectList[0] = background;

			sliderGear.Add(SelectedOption.Sound, texturedObjectList[4]);
			sliderGear.Add(SelectedOption.Music, texturedObjectList[7]);

			sliderLine.Add(SelectedOption.Sound, texturedObjectList[5]);
			sliderLine.Add(SelectedOption.Music, texturedObjectList[8]);

			// Count - 2 is 9, so indices 2 to 8 get 0.75 and the two side gears get 0.5 below.
			for (int i = 2; i < texturedObjectList.Count - 2; i++)
			{
				texturedObjectList[i].Scale = .75f;
			}

			texturedObjectList[9].Scale = .5f;
			texturedObjectList[10].Scale = .5f;
		}

		public override void Draw(GameTime gameTime)
		{
			base.Draw(gameTime);
			gameContext.SpriteBatch.DrawString(gameContext.Fonts["AvQest18"], currentMusicControl, textPos, Color.Black);
		}

		#endregion

		/// <summary>
		/// Up and down both flip between the two options, at most once per 300 ms, and stop the
		/// spin so the newly selected wheel starts still.
		/// </summary>
		private void ResetSlider(object sender, InputEventArgs eventArgs)
		{
			if (this.IsInputCoolDown(300f))
			{
				currentSelection = selectionToggle[currentSelection];
				selectionMultiplier = 0;
				soundPullChain.Play();
			}
		}

		/// <summary>
		/// Moves sliderGear's Y the fraction offset of the way to item's Y and leaves X alone;
		/// Update uses it to bring the side gears level with the selected slider line.
		/// </summary>
		private static void UpdateSliderGearPosition(ObjectTextureInfo item, ObjectTextureInfo sliderGear, float offset)
		{
			Vector2 position = sliderGear.Position;
			float difference = position.Y - item.Position.Y;
			position.Y = position.Y - difference * offset;
			sliderGear.Position = position;
		}

		/// <summary>
		/// xpos is the level minus 0.5, so from -0.5 to 0.5; the wheel scales from 0.625 to 0.875
		/// and its X runs from 503 to 753. A level of 1 gives xpos 0.5, scale 0.875 and X 628 + 0.5
		/// * 250 = 753.
		/// </summary>
		private void SetSliderPosition(SelectedOption option, float xpos)
		{
			Vector2 position = sliderGear[option].Position;

			sliderGear[option].Scale = .75f + xpos / 4f;
			xpos = 628f + (xpos * (712f - 462f));
			position.X = xpos;

			sliderGear[option].Position = position;
		}


		/// <summary>
		/// Cancels action of the option menu.
		/// </summary>
		/// <param name="sender">Sender of the event.</param>
		/// <param name="eventArgs">Event arguments.</param>
		protected virtual void Cancel(object sender, InputEventArgs eventArgs)
		{
			// Does nothing during a transition. With a storage device set, both volumes are
			// written to the persistent settings file in the title's container.
			if (!gameContext.Transition.IsTransitioning)
			{
				try
				{
					if (gameContext.HighScoreComponent.StorageContext.StorageDevice != null)
					{
						using (StorageContainer container = gameContext.HighScoreComponent.StorageContext.StorageDevice.OpenContainer(gameContext.HighScoreComponent.StorageContext.TitleName))
						{
							PersistentSettings settings = new PersistentSettings();
							settings.MusicLevel = MediaPlayer.Volume;
							settings.SoundLevel = SoundEffect.MasterVolume;

							string path = Path.Combine(container.Path, (StorageContext.PersistentSettingsFileName));
							StorageUtil<Core.Types.Highscore>.WritePersistentSettings(path, settings);
						}
					}
				}
				catch (Exception e)
				{
					// A failed save is traced and the storage device is chosen again; the screen
					// still fades to the main menu.
					Diagnostics.Trace.WriteLine(string.Format("SoundOptions Cancel():{0}", e.Message));
					if (gameContext.HighScoreComponent.StorageContext != null)
					{
						StorageUtil<Core.Types.Highscore>.SetStorageDevice(gameContext.HighScoreComponent.StorageContext);
					}
				}
				gameContext.Transition.FadeTransition(GameState.MainMenu);
			}
		}

		/// <summary>
		/// Sets the wheel spinning in reverse at speed 3, then lowers the selected option's level.
		/// </summary>
		protected virtual void UpdateSliderPositionDecrement(object sender, InputEventArgs eventArgs)
		{
			selectedSpinDirection = -1f;
			selectionMultiplier = 3;
			volumeControl[currentSelection].DecrementVolume();
		}

		protected virtual void UpdateSliderPositionIncrement(object sender, InputEventArgs eventArgs)
		{
			selectedSpinDirection = 1f;
			selectionMultiplier = 3;
			volumeControl[currentSelection].IncrementVolume();
		}

		protected virtual void StopSliderGear(object sender, InputEventArgs eventArgs)
		{
			selectionMultiplier = 0f;
		}

		public override void Update(GameTime gameTime)
		{
			GameUtil.SetPresence(GamerPresenceMode.ConfiguringSettings, 0);
			base.Update(gameTime);
			background.Update(gameTime);
			this.SpinGears(gameTime);

			float volumelevel = volumeControl[currentSelection].GetVolumeLevel();
			// At 0 or 1 the level can move no further that way, so the wheel stops.
			if (volumelevel == 0 || volumelevel == 1)
			{
				selectionMultiplier = 0;
			}

			// The offset is elapsed seconds over 0.125, so at 60 frames per second each side gear
			// covers about 13 percent of the remaining vertical gap per frame.
			UpdateSliderGearPosition(sliderLine[currentSelection], texturedObjectList[9], (float)(gameTime.ElapsedRealTime.TotalSeconds / .125));
			UpdateSliderGearPosition(sliderLine[currentSelection], texturedObjectList[10], (float)(gameTime.ElapsedRealTime.TotalSeconds / .125));

			// Both wheels are placed from their current levels on every frame, not only the
			// selected one.
			SetSliderPosition(SelectedOption.Music, volumeControl[SelectedOption.Music].GetVolumeLevel() - .5f);
			SetSliderPosition(SelectedOption.Sound, volumeControl[SelectedOption.Sound].GetVolumeLevel() - .5f);

			currentMusicControl = "Playing In Game Music";
			// MediaPlayer.GameHasControl is false while the player's own music is playing, which
			// switches the status line.
			if (!MediaPlayer.GameHasControl)
			{
				currentMusicControl = "Playing Custom Tracks (no visualization support)";
			} 
			
			Vector2 offset = gameContext.Fonts["AvQest18"].MeasureString(currentMusicControl) / 2f;
			textPos = position + new Vector2(0, 150) - offset;
		}

		/// <summary>
		/// The side gears turn in opposite directions at 3 per second and both reverse when
		/// selectedSpinDirection flips; the selected wheel turns at selectionMultiplier per second.
		/// </summary>
		private void SpinGears(GameTime gameTime)
		{
			texturedObjectList[9].Rotation += ((3f) * (float)gameTime.ElapsedRealTime.TotalSeconds * -1f) * selectedSpinDirection;
			texturedObjectList[10].Rotation += ((3f) * (float)gameTime.ElapsedRealTime.TotalSeconds * 1f) * selectedSpinDirection;

			sliderGear[currentSelection].Rotation += (selectionMultiplier) * (float)gameTime.ElapsedRealTime.TotalSeconds * selectedSpinDirection;
		}

		#endregion
	}

	/// <summary>
	/// An event argument for the logic class.
	/// </summary>
	public class LogicEventArgs : EventArgs
	{
		/// <summary>
		/// The game time.
		/// </summary>
		public GameTime GameTime;
	}
}
