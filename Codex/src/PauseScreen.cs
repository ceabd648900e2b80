/*
 * Shows the pause overlay with Resume and Main Menu items, fading it in while the game is in the
 * Pause state and fading it out before handing control to another state. The fading is driven from
 * Draw: on each frame in Pause, either FadeIn or FadeOut runs depending on fadeIn, which Cancel
 * and both menu actions clear. During the fade in, music volume drops a step per frame and the
 * music is paused once the overlay is fully shown. The fade out restarts the music and raises the
 * volume toward the level saved at the start of the pause. When alpha returns to zero, the game
 * state becomes fadeOutState and the flags are reset for the next pause.
 */
using System;




using Microsoft.Xna.Framework;

using Microsoft.Xna.Framework.Graphics;

using Microsoft.Xna.Framework.Input;

using Microsoft.Xna.Framework.Storage;

using Microsoft.Xna.Framework.Media;

using Core.Engine;

using Core.Types;



namespace Codex

{
    public class PauseScreen : Core.Engine.MenuBase<int>

    {

        private PlayerContext playerContext;

        /// <summary>
        /// Overlay opacity, stepped by 10 per drawn frame between 0 and 250; it stays a multiple of
        /// 10, so the byte never wraps.
        /// </summary>
        private byte alpha;

        private bool fadeIn;

        /// <summary>
        /// State entered once the fade out brings alpha back to zero.
        /// </summary>
        private GameState fadeOutState;

        /// <summary>
        /// Volume captured when a pause begins and restored exactly when the fade out completes.
        /// </summary>
        private float musicVolume;

        /// <summary>
        /// True when the next fade in must snapshot the music state; cleared after the snapshot and
        /// set again at the end of the fade out.
        /// </summary>
        private bool setVol;

        /// <summary>
        /// Whether music was playing when the pause began; only then does FadeOut restart it.
        /// </summary>
        private bool isMusicPlaying;

        /// <summary>
        /// Tracks whether the music counts as running, so FadeIn pauses the player and FadeOut
        /// restarts it only once each.
        /// </summary>
        private bool musicStarted;



        #region Constructors



        /// <summary>

        /// Initializes a new instance of the <see cref="PauseScreen"/> class.

        /// </summary>

        /// <param name="context">The context.</param>

        /// <param name="pContext">The player context.</param>

        public PauseScreen(GameContext context, PlayerContext pContext)

            : base(context)

        {

            playerContext = pContext;

            fadeIn = true;

            alpha = 0;

            fadeOutState = GameState.Play;

            setVol = true;

            gameState = GameState.Pause;



        }



        #endregion



        public override void LoadContent()

        {

            base.LoadContent();

            LoadTexturedObjectList();

            LoadMenuItems();

            // Cancel input in the Pause state starts the fade out back to play, just like choosing
            // Resume.
            gameContext.InputManager[GameState.Pause].OnCancel += Cancel;

        }



        private void LoadTexturedObjectList()

        {



            string[] menutexturenames ={ @"Images\Pause_Menu_OVERLAY" };

            Vector2[] menuTexturePositions ={ position };



            // A single overlay at the menu position, scaled by the horizontal scale; its color
            // alpha is what FadeIn and FadeOut change.
            LoadTextureItems(menutexturenames, menuTexturePositions, scale.X);





        }



        private void LoadMenuItems()

        {

            string[] menutexturenames ={@"Images\PM_Resume_Static", 

                                       @"Images\PM_MainMenu_Static"};

            string[] menutexturenamesHighlighted ={@"Images\PM_Resume_HiLite", 

                                       @"Images\PM_MainMenu_HiLite"};



            // Actions pair by index with the texture arrays: the first item resumes and the second
            // returns to the main menu.
            MenuItemSelected<int>[] menuitemselectedactions ={PauseActionResume, PauseActionMainMenu};





            LoadMenuItems(menutexturenames, menutexturenamesHighlighted, menuitemselectedactions);





        }



        /// <summary>

        /// Cancel the specified sender.

        /// </summary>

        /// <param name="sender">The sender.</param>

        /// <param name="eventArgs">The <see cref="Core.Engine.InputEventArgs"/> instance containing the event data.</param>

        public void Cancel(object sender, InputEventArgs eventArgs)

        {

            fadeIn = false;

            fadeOutState = GameState.Play;

        }



        public void PauseActionResume(int data)

        {

            fadeIn = false;

            fadeOutState = GameState.Play;

        }



        public void PauseActionMainMenu(int data)

        {

            fadeIn = false;

            // Starts the fade to the main menu only if one is not already underway, so repeated
            // selections neither restart it nor record the score twice.
            if (gameContext.Transition.TransitionInProgress != GameState.MainMenu)

            {

                gameContext.Transition.FadeTransition(GameState.MainMenu);

                // Only a signed-in player's score is recorded, labelled with their name and the
                // current stage and level.
                if (GameUtil.IsPlayerSignedIn(gameContext.CurrentPlayerIndex))
                {

                    playerContext.CurrentPlayerHighscore.Gamer = GameUtil.GetNameFromPlayerIndex(gameContext.CurrentPlayerIndex);

                    playerContext.CurrentPlayerHighscore.Message = String.Format("Stage: {0}, Level: {1}", playerContext.CurrentLevel.Stage, playerContext.CurrentLevel.Name);

                    playerContext.CurrentPlayerHighscore.When = DateTime.Now;

                    playerContext.CurrentPlayerHighscore.IsLocal = true;

                    gameContext.HighScoreComponent.SetNewScore(gameContext.CurrentPlayerIndex, playerContext.CurrentPlayerHighscore);
                }

            }



        }





        public override void Update(GameTime gameTime)
        {
            GameUtil.SetPresence(Microsoft.Xna.Framework.GamerServices.GamerPresenceMode.Paused, 0);
            base.Update(gameTime);
        }




        public override void Draw(GameTime gameTime)
        {

            if (gameContext.State == GameState.Pause)
            {

                if (fadeIn)
                {
                    // Snapshot taken once per pause, on the first fade-in frame, so later frames
                    // do not capture the already lowered volume.
                    if (setVol)
                    {
                        isMusicPlaying = gameContext.MusicManager.IsPlaying;
                        musicStarted = isMusicPlaying;
                        musicVolume = MediaPlayer.Volume;
                        setVol = false;
                    }

                    FadeIn();
                }
                else
                {
                    FadeOut();
                }

                base.Draw(gameTime);

            }

        }



        private void FadeIn()
        {

            // From 0 the overlay reaches 250 after 25 frames; volume drops 0.01 per frame while
            // above 0.01, so by at most 0.25 in total.
            if (alpha < 250)
            {
                alpha += 10;
                if (MediaPlayer.Volume > 0.01f)
                {
                    MediaPlayer.Volume -= 0.01f;
                }

            }
            else if (musicStarted)
            {
                // Pauses the player once, after the overlay is fully opaque.
                musicStarted = false;
                MediaPlayer.Pause();
            }



            // White with the current alpha only changes opacity and leaves the texture colors as
            // they are.
            Color textureColor = new Color(255, 255, 255, alpha);

            foreach (ObjectTextureInfo texturedObject in texturedObjectList)
            {

                texturedObject.Color = textureColor;

            }

        }



        private void FadeOut()
        {
            // Restarts music only if it was playing when the pause began and FadeIn has paused it.
            if (isMusicPlaying && !musicStarted)
            {
                musicStarted = true;
                gameContext.MusicManager.Play();
            }

            // Going from 250 back to 0 takes 25 frames, raising the volume 0.01 a frame toward the
            // saved level.
            if (alpha > 0)
            {
                alpha -= 10;
                if (MediaPlayer.Volume < musicVolume)
                {
                    MediaPlayer.Volume += 0.01f;
                }
            }
            else
            {
                // Reset so the next pause fades in from zero and takes a fresh volume snapshot;
                // setting the exact saved volume removes any leftover step difference.
                fadeIn = true;
                alpha = 0;
                gameContext.State = fadeOutState;
                MediaPlayer.Volume = musicVolume;
                setVol = true;
            }


            Color textureColor = new Color(255, 255, 255, alpha);

            foreach (ObjectTextureInfo texturedObject in texturedObjectList)
            {

                texturedObject.Color = textureColor;

            }

        }



    }



}
