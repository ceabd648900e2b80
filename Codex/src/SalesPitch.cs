/*
 * Draws the unlock prompt for the Quit state: a full background, A and B button icons, and the
 * labels Unlock and Exit beneath them. Select input opens the Marketplace for a signed-in player
 * allowed to purchase content, and cancel input exits the game.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Core.Engine;
using Core.Types;


namespace Codex
{
    class SalesPitch: BaseGameObject
    {
        /// <summary>
        /// Base points under the button icons; LoadContent turns them into top-left corners so the
        /// text comes out centered.
        /// </summary>
        private Vector2[] textpositions ={new Vector2(500, 670), new Vector2(780, 670)};
        
        public SalesPitch(GameContext context)
            : base(GlobalDefaults.MaximumCenter * context.GlobalScale, context)
        { 
            
        }



        public override void LoadContent()
        {
            gameContext.InputManager[GameState.Quit].OnCancel += ExitGame;
            gameContext.InputManager[GameState.Quit].OnSelect += UnlockGame;

            base.LoadContent();
            LoadTexturedObjectList();

            // Subtracting half the measured size centers each label on its point; for example, a
            // 60 by 40 label based at (780, 670) is drawn from (750, 650).
            textpositions[0] -= gameContext.Fonts["AvQest30"].MeasureString("Unlock") / 2;
            textpositions[1] -= gameContext.Fonts["AvQest30"].MeasureString("Exit") / 2;
        }

        protected void ExitGame(object sender, InputEventArgs eventArgs)
        {
            gameContext.Game.Exit();
        }

        protected void UnlockGame(object sender, InputEventArgs eventArgs)
        {
            // If nobody is signed in at that index or purchasing is not allowed, no Marketplace
            // appears and the input is ignored.
            SignedInGamer gamer = Gamer.SignedInGamers[gameContext.CurrentPlayerIndex];
            if(gamer != null && gamer.Privileges.AllowPurchaseContent)
            {
                Guide.ShowMarketplace( gameContext.CurrentPlayerIndex);
            }
            
        }


        private void LoadTexturedObjectList()
        {



            string[] menutexturenames = { @"Images\CODEX_PITCH_SCREEN",
                                        @"Images\Buttons\xboxControllerButtonA",
                                        @"Images\Buttons\xboxControllerButtonB"};

            Vector2[] menuTexturePositions = {new Vector2(640,360),
                                              new Vector2(500, 620),
                                              new Vector2(780, 620)};

            LoadTextureItems(menutexturenames, menuTexturePositions, 1F);

            // Indices follow load order, so these halve the A and B icons while the background
            // keeps scale 1.
            texturedObjectList[1].Scale = 0.5f;
            texturedObjectList[2].Scale = 0.5f;




        }





        public override void Draw(GameTime gameTime)
        {

             

            // Textures are drawn first so the labels appear on top of them.
            base.Draw(gameTime);


            gameContext.SpriteBatch.DrawString(gameContext.Fonts["AvQest30"], "Unlock", textpositions[0], Color.White);
            gameContext.SpriteBatch.DrawString(gameContext.Fonts["AvQest30"], "Exit", textpositions[1], Color.White);
        }





    }
}
