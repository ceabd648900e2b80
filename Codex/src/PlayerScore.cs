/*
 * Shows the end-of-level score panel: a score that counts up to the player's current highscore,
 * the elapsed puzzle time, three level medals and five season medal slots. LoadContent builds a
 * ten-entry texture list in a fixed index layout that Update and StageChanged depend on. Each
 * Update either counts the displayed score up while flying the earned medal to an overlay spot,
 * or, once the count has caught up, eases every medal back to its home position.
 * CheckScoreFinished reports through LevelEventArgs.Finished whether the count-up is still
 * running, and StageChanged snaps the count and clears the season slots.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Core.Types;
using Core.Engine;
using Microsoft.Xna.Framework.Audio;
using System.Collections.Generic;

namespace Codex
{
	public class PlayerScore : BaseGameObject
	{
		#region Constructors

		public PlayerScore(Vector2 pos, GameContext context, PlayerContext player)
			: base(pos, context)
		{
			playerContext = player;
			scoreChanged = false;
			elapsedTimeText = "ELAPSED TIME";
			scoreText = "SCORE";
			displayedScore = 0;
			IsUpdatingScore = false;

			// The overlay spot 300 units below the panel origin, where the earned medal is flown
			// while the score counts up.
			medalPosition = new Vector2(position.X, position.Y + 300);
		}

		#endregion

		#region Properties

		/// <summary>
		/// The player context
		/// </summary>
		private PlayerContext playerContext;

		private SoundEffect scoreSound;

		private string elapsedTimeText;

		private string scoreText;

		private Vector2 elapsedTimePosition;

		private Vector2 scorePosition;

		private Vector2 medalPosition;

		/// <summary>
		/// The number drawn as the score; Update raises it toward CurrentPlayerHighscore.Score one
		/// step per frame, and StageChanged sets it to that score directly.
		/// </summary>
		private int displayedScore;

		/// <summary>
		/// Home positions for texture indices 2 to 9, so index i returns to medalHomePositions[i -
		/// 2]; filled in LoadTexturedObjectList.
		/// </summary>
		private List<Vector2> medalHomePositions = new List<Vector2>();

		/// <summary>
		/// Set on the first frame of a count-up so the earned medal is placed in its season slot
		/// only once; cleared when the count-up ends.
		/// </summary>
		private bool scoreChanged;

        /// <summary>
        /// True while the displayed score is behind the highscore; read by CheckScoreFinished.
        /// </summary>
        private bool IsUpdatingScore { get; set; }

		#endregion

		#region Methods

		#region Interface Public Methods

		public override void LoadContent()
		{
			base.LoadContent();

            LoadTexturedObjectList();

			// Subtracting half the measured text size centers each label on its anchor; a label
			// measuring 120 by 20 anchored at (640, 400) is drawn from (580, 390).
			elapsedTimePosition = new Vector2(position.X, position.Y + 70);
			scorePosition = new Vector2(position.X, position.Y - 25);
			scoreSound = gameContext.Game.Content.Load<SoundEffect>("Audio\\cash-register-01");

			Vector2 measure = gameContext.Fonts["AvQest18"].MeasureString(elapsedTimeText);
			measure = measure / 2;
			elapsedTimePosition -= measure;

			measure = gameContext.Fonts["AvQest18"].MeasureString(scoreText);
			measure = measure / 2;
			scorePosition -= measure;

		}

		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);
            // Without a current level there is no BestMoves to compare against, so nothing else
            // runs.
            if (playerContext.CurrentLevel == null)
            {
                return;
            }

			//set medal colors
			if (playerContext.MoveCounter < gameContext.Levels[playerContext.CurrentLevel.Level].BestMoves)
				texturedObjectList[2].Color = Color.White;
			else
				texturedObjectList[2].Color = Color.DarkGray;

			// Medals still within reach are drawn white and the rest dark gray: gold while
			// MoveCounter is below BestMoves, silver while it is at most BestMoves.
			if (playerContext.MoveCounter < gameContext.Levels[playerContext.CurrentLevel.Level].BestMoves + 1)
				texturedObjectList[3].Color = Color.White;
			else
				texturedObjectList[3].Color = Color.DarkGray;

			// A highscore of zero leaves nothing to count, so StageChanged syncs the displayed
			// score and clears the season slots.
			if (playerContext.CurrentPlayerHighscore.Score == 0)
			{
				this.StageChanged(this, new LevelEventArgs(gameTime, playerContext.CurrentLevel, GamePlayState.LevelInProgress));
			}
			else if (displayedScore < playerContext.CurrentPlayerHighscore.Score)
			{
				if (!scoreChanged)
				{
					scoreChanged = true;
					// Maps the level onto a season slot from 5 to 9, cycling every five levels;
					// level 1 and level 6 both give 5, level 7 gives 6.
					int seasonOffset = ((playerContext.CurrentLevel.Level - 1) % 5 + 5);

					//create new medal objects for the score page
					if (playerContext.MoveCounter <= gameContext.Levels[playerContext.CurrentLevel.Level].BestMoves)
					{
						// Gold is earned at MoveCounter <= BestMoves, silver at exactly BestMoves
						// + 1, bronze otherwise; a new ObjectTextureInfo built from that medal
						// fills the season slot.
						texturedObjectList[2].Color = Color.White;
						texturedObjectList[seasonOffset] = new ObjectTextureInfo(texturedObjectList[2]);
					}
					else if (playerContext.MoveCounter == gameContext.Levels[playerContext.CurrentLevel.Level].BestMoves + 1)
					{
						texturedObjectList[3].Color = Color.White;
						texturedObjectList[seasonOffset] = new ObjectTextureInfo(texturedObjectList[3]);
					}
					else
					{
						texturedObjectList[seasonOffset] = new ObjectTextureInfo(texturedObjectList[4]);
					}
					
				}

				//move medal to also display on overlay
				//set medal colors
				if (playerContext.MoveCounter <= gameContext.Levels[playerContext.CurrentLevel.Level].BestMoves)
				{
					texturedObjectList[2].Color = Color.White;
					// The factor elapsed * 5 eases the medal toward medalPosition and scale 0.41;
					// at 60 frames per second each frame covers about 8 percent of the remaining
					// gap.
					MoveTexture(texturedObjectList[2], medalPosition, (float)gameTime.ElapsedGameTime.TotalSeconds * 5f, 0.41f);
				}
				else if (playerContext.MoveCounter == gameContext.Levels[playerContext.CurrentLevel.Level].BestMoves + 1)
				{
					texturedObjectList[3].Color = Color.White;
					MoveTexture(texturedObjectList[3], medalPosition, (float)gameTime.ElapsedGameTime.TotalSeconds * 5f, 0.41f);
				}
				else
				{
					MoveTexture(texturedObjectList[4], medalPosition, (float)gameTime.ElapsedGameTime.TotalSeconds * 5f, 0.41f);
				}

				//update displayed number
				if (displayedScore % 10 != 0)
					displayedScore++;
				else if (displayedScore + 10 < playerContext.CurrentPlayerHighscore.Score)
					displayedScore += 10;
				else
					displayedScore++;

				//play sound
				if (displayedScore % 100 == 0)
					scoreSound.Play(.1f, 0, 0);

				// The steps above count in tens while a whole ten still fits below the target and
				// in ones otherwise, so 0 toward 25 goes 0, 10, 20, 21 up to 25; the register
				// sound plays whenever the count lands on a multiple of 100.
				IsUpdatingScore = true;
			}
			else
			{
				// Clearing the flag lets the next count-up place its medal in a season slot again.
				scoreChanged = false;

				//return level medals to their home positions
				for (int i = 2; i < 5; i++)
				{
					// A level medal moves only while away from home, eased at factor elapsed * 3
					// back to scale 0.25.
					if (texturedObjectList[i].Position != medalHomePositions[i - 2])
					{
						texturedObjectList[i].Color = Color.White;
						MoveTexture(texturedObjectList[i], medalHomePositions[i - 2], (float)gameTime.ElapsedGameTime.TotalSeconds * 3f, .25f);
					}
				}

				//return season medals to their home positions
				for (int i = 5; i < 10; i++)
				{
					// Season slots return faster, at factor elapsed * 5, to their smaller 0.15
					// scale.
					if (texturedObjectList[i].Position != medalHomePositions[i - 2])
					{
						texturedObjectList[i].Color = Color.White;
						MoveTexture(texturedObjectList[i], medalHomePositions[i - 2], (float)gameTime.ElapsedGameTime.TotalSeconds * 5f, .15f);
					}
				}
				IsUpdatingScore = false;
			}

		}

		/// <summary>
		/// Sets displayedScore to the current highscore so no count-up runs, and, when the
		/// ten-entry layout is loaded, replaces each season slot with a No_Medal texture that keeps
		/// the slot's position and scale, centered on its origin and with a drop shadow.
		/// </summary>
		public void StageChanged(object sender, LevelEventArgs levelEventArgs)
		{
			Vector2 dropShadowOffset = new Vector2(-3, 2);

			displayedScore = (int)playerContext.CurrentPlayerHighscore.Score;

			//reset season medals
			if (texturedObjectList.Count == 10)
			{
				for (int i = 5; i < 10; i++)
				{
					Texture2D texture = gameContext.Game.Content.Load<Texture2D>("Images\\No_Medal");
					ObjectTextureInfo obj = new ObjectTextureInfo(texture, texturedObjectList[i].Position,
						new Vector2(texture.Width / 2, texture.Height / 2), 0, texturedObjectList[i].Scale);

					texturedObjectList[i] = obj;
					texturedObjectList[i].DropShadow = true;
					texturedObjectList[i].DropShadowOffset = dropShadowOffset;
				}
			}
		}

		/// <summary>
		/// Finished is false while the score is still counting up and true otherwise.
		/// </summary>
		public void CheckScoreFinished(object sender, LevelEventArgs levelEventArgs)
		{
			levelEventArgs.Finished = !IsUpdatingScore;
		}

		/// <summary>
		/// Moves obj the fraction offset of the remaining distance to targetPos, and its scale the
		/// same fraction toward targetScale; position 100 toward 0 with offset 0.1 becomes 90, then
		/// 81. An offset of 1 lands exactly on the target and one above 1 overshoots it.
		/// </summary>
		public static void MoveTexture(ObjectTextureInfo obj, Vector2 targetPos, float offset, float targetScale)
		{
			Vector2 vector = obj.Position - targetPos;
			obj.Position -= vector * offset;

			float scaleDiff = obj.Scale - targetScale;
			obj.Scale -= (scaleDiff)*offset;
		}

		public override void Draw(GameTime gameTime)
		{
			base.Draw(gameTime);

			//game score text
			gameContext.SpriteBatch.DrawString(gameContext.Fonts["AvQest18"], scoreText, scorePosition, Color.Black);
			// The score number is centered on a point 15 units below the panel origin, in the
			// larger font.
			Vector2 scoreMeasure = new Vector2(position.X, position.Y + 15);
			String scoreString = String.Format("{0}", displayedScore);
			scoreMeasure -= gameContext.Fonts["AvQest30"].MeasureString(scoreString) / 2;
			gameContext.SpriteBatch.DrawString(gameContext.Fonts["AvQest30"], scoreString, scoreMeasure, Color.Gray);

			//elapsed time text
			gameContext.SpriteBatch.DrawString(gameContext.Fonts["AvQest18"], elapsedTimeText, elapsedTimePosition, Color.Black);
			// Minutes are unpadded but seconds are padded, so 1 hour 5 minutes 7 seconds shows as
			// 1:5:07; the time sits at a fixed offset rather than being centered.
			String elapsedTime = String.Format("{0}:{1}:{2:00}", playerContext.TotalPuzzleTime.Hours, playerContext.TotalPuzzleTime.Minutes,
				playerContext.TotalPuzzleTime.Seconds);
			gameContext.SpriteBatch.DrawString(gameContext.Fonts["AvQest30"], elapsedTime,
				new Vector2(position.X - 75, position.Y + 85), Color.Gray);
		}

		#endregion

		#endregion

		/// <summary>
		/// Index layout: 0 and 1 are paper backgrounds at the origin and 100 below it, 2 to 4 the
		/// gold, silver and bronze medals with homes 200 below the origin at 80 right, center and
		/// 80 left, and 5 to 9 the season slots.
		/// </summary>
		private void LoadTexturedObjectList()
		{
			string[] texturePath = { "Images\\PAPER_FLOAT_SMALL", "Images\\PAPER_FLOAT_SMALL", "Images\\Gold", "Images\\Silver",
			                         "Images\\Bronze", "Images\\NO_Medal", "Images\\NO_Medal", "Images\\NO_Medal",
			                         "Images\\NO_Medal", "Images\\NO_Medal" };

			//set up medal positions and textures
			medalHomePositions.Add(new Vector2(position.X + 80, position.Y + 200));
			medalHomePositions.Add(new Vector2(position.X, position.Y + 200));
			medalHomePositions.Add(new Vector2(position.X - 80, position.Y + 200));

			// Season slot homes use fixed X coordinates from 540 to 740 in steps of 50, not
			// offsets from the panel origin.
			medalHomePositions.Add(new Vector2(540, position.Y + 30));
			medalHomePositions.Add(new Vector2(590, position.Y + 30));
			medalHomePositions.Add(new Vector2(640, position.Y + 30));
			medalHomePositions.Add(new Vector2(690, position.Y + 30));
			medalHomePositions.Add(new Vector2(740, position.Y + 30));

			Vector2[] positions = { position, new Vector2(position.X, position.Y + 100), medalHomePositions[0], medalHomePositions[1], medalHomePositions[2],
									medalHomePositions[3], medalHomePositions[4], medalHomePositions[5],
									medalHomePositions[6], medalHomePositions[7] };

			base.LoadTextureItems(texturePath, positions, scale.X);

			Vector2 dropShadowOffset = new Vector2(-3, 2);

			// These scales match the targets Update eases the medals back to, 0.25 for level
			// medals and 0.15 for season slots.
			for (int i = 2; i < 5; i++)
			{
				texturedObjectList[i].Scale = .25f;
				texturedObjectList[i].DropShadow = true;
				texturedObjectList[i].DropShadowOffset = dropShadowOffset;
			}

			for (int j = 5; j < 10; j++)
			{
				texturedObjectList[j].Scale = .15f;
				texturedObjectList[j].DropShadow = true;
				texturedObjectList[j].DropShadowOffset = dropShadowOffset;
			}

		}
	}
}
