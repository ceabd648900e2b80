/*
 * Provides a composite game object and a keyboard and gamepad input dispatcher built on it.
 * BaseGameObject forwards the load, initialize, update, collide and unload calls to its child
 * objects. Its Draw renders the object's own textured items and inserts the children's drawing at
 * a chosen index. InputManager is one such object: each Update it polls the keyboard and the
 * current player's gamepad and raises events for mapped keys and buttons. A back-off delay
 * measured from the shared PlayerContext.LastInput timestamp keeps a held input from firing on
 * every frame.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Core.Types;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.GamerServices;

namespace Core.Engine
{
    /// <summary>
    /// Base node of the object tree; lifecycle calls reach children only through these virtual
    /// methods, so overrides must call the base version to keep children running.
    /// </summary>
    public class BaseGameObject : IGameObject, IDisposable
    {
        /// <summary>
        /// Child objects, walked in list order by every forwarding method and drawn from inside
        /// Draw.
        /// </summary>
        protected IList<IGameObject> childList;
        /// <summary>
        /// Sprites this object draws itself; filled by LoadTextureItems and walked by Draw and the
        /// fade helpers.
        /// </summary>
        protected IList<ObjectTextureInfo> texturedObjectList;
        protected GameContext gameContext;
        protected Vector2 position;
        protected Vector2 center;
        protected Vector2 velocity;
        protected Vector2 scale;
        protected string debugText;
        protected bool markedForDeletion;
        protected int collisionMask;
        protected float rotation;
        protected float width;
        protected float height;
        /// <summary>
        /// Alpha value written into every textured item by the fade helpers; 0 is transparent and
        /// 255 opaque.
        /// </summary>
        protected byte fadeByte;
        /// <summary>
        /// Real time accumulated by Update since the last successful IsInputCoolDown check.
        /// </summary>
        protected TimeSpan inputCoolDown;
        /// <summary>
        /// Index into texturedObjectList after which the children are drawn; any value at or past
        /// the end of that list draws them after all textures.
        /// </summary>
        protected int drawChildrenAfter;

        public BaseGameObject(Vector2 pos, GameContext context)
        {
            this.gameContext = context;
            this.childList = new List<IGameObject>();
            this.texturedObjectList = new List<ObjectTextureInfo>();
            // Objects start at the context's global scale rather than at 1.
            this.scale = context.GlobalScale;
            this.position = pos;
            this.velocity = new Vector2();
            this.center = new Vector2();
            this.inputCoolDown = TimeSpan.FromMilliseconds(0);
            this.markedForDeletion = false;
            this.collisionMask = 0;
        }


        /// <summary>
        /// Children load before drawChildrenAfter is computed, so the index reflects the child
        /// count at this point; children added later do not change it.
        /// </summary>
        public virtual void LoadContent()
        {
            foreach (IGameObject obj in childList)
            {
                obj.LoadContent();
            }
            // With 3 children this gives 2, so the children draw right after texture item 2. With
            // no children it becomes -1 and the children pass in Draw never runs.
            this.drawChildrenAfter = this.childList.Count - 1;

        }

        /// <summary>
        /// textureNames and positions are matched by index, so positions needs at least as many
        /// entries as textureNames or the loop throws an index error.
        /// </summary>
        public virtual void LoadTextureItems(string[] textureNames, Vector2[] positions, float scale)
        {
            for (int i = 0; i < textureNames.Length; i++)
            {
                // The origin is the texture's centre, computed with integer division (a 65-pixel
                // width gives 32), so positions place sprite centres and rotation turns about the
                // middle; rotation starts at 0 and every item gets the same scale.
                this.texturedObjectList.Add(new ObjectTextureInfo(this.gameContext.Game.Content.Load<Texture2D>(textureNames[i]),
                    positions[i], new Vector2(
                        this.gameContext.Game.Content.Load<Texture2D>(textureNames[i]).Width / 2,
                        this.gameContext.Game.Content.Load<Texture2D>(textureNames[i]).Height / 2), 0, scale));

            }
        }

        public virtual void UnloadContent()
        {
            foreach (IGameObject obj in childList)
            {
                obj.UnloadContent();
            }

        }


        public virtual void Initialize()
        {
            foreach (IGameObject obj in childList)
            {
                obj.Initialize();
            }

        }

        /// <summary>
        /// Adds the real elapsed time, not game time, to the input cooldown, then updates children
        /// in list order.
        /// </summary>
        public virtual void Update(GameTime gameTime)
        {
            this.inputCoolDown += gameTime.ElapsedRealTime;

            foreach (IGameObject obj in childList)
            {
                obj.Update(gameTime);
            }
        }

        /// <summary>
        /// Input must be cooling down.
        /// </summary>
        protected virtual bool IsInputCoolDown(float coolDownTime)
        {
            // Returns true only once the accumulated time strictly exceeds coolDownTime
            // milliseconds, and restarts the count on success. For example, with 200 ms at about
            // 16.7 ms per frame it turns true on the 12th frame after a reset, then false again
            // until another 200 ms has built up.
            if (this.inputCoolDown > TimeSpan.FromMilliseconds(coolDownTime))
            {
                this.inputCoolDown = TimeSpan.FromMilliseconds(0);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Passes the collision to every child; this object itself does nothing with it here.
        /// </summary>
        public virtual void Collide(IGameObject  collisionObject)
        {
            foreach (IGameObject obj in childList)
            {
                obj.Collide(collisionObject);
            }
        }

        /// <summary>
        /// Each call raises alpha by 5 while below 255. Starting from 0 it takes 51 calls to reach
        /// 255 exactly.
        /// </summary>
        private void FadeFromBlack()
        {
            if (this.fadeByte < 255)
            {
                this.fadeByte += 5;
            }

            // Only the alpha changes; each item keeps its red, green and blue.
            foreach (ObjectTextureInfo obj in this.texturedObjectList)
            {
                obj.Color = new Microsoft.Xna.Framework.Graphics.Color(obj.Color.R, obj.Color.G, obj.Color.B, this.fadeByte);
            }

        }

        /// <summary>
        /// Each call lowers alpha by 5 while above 0, so a fade from 255 takes 51 calls; at 0 it
        /// stays at 0.
        /// </summary>
        private void FadeToBlack()
        {
            if (this.fadeByte > 0)
            {
                this.fadeByte -= 5;
            }
            else
            {
                this.fadeByte = 0;
            }

            foreach (ObjectTextureInfo obj in this.texturedObjectList)
            {
                obj.Color = new Microsoft.Xna.Framework.Graphics.Color(obj.Color.R, obj.Color.G, obj.Color.B, this.fadeByte);
            }
        }

        /// <summary>
        /// Draw order is each texture's optional shadow, then the texture, and the children are
        /// inserted once at drawChildrenAfter. All sprites go to the shared SpriteBatch, so Begin
        /// must already have been called on it.
        /// </summary>
        public virtual void Draw(GameTime gameTime)
        {
           for (int i=0; i < this.texturedObjectList.Count; i++) {

               // The shadow is submitted before its sprite, with the same rotation, origin and
               // scale, shifted by DropShadowOffset and tinted with the shared DropShadowColor.
               if (this.texturedObjectList[i].DropShadow) {
                   gameContext.SpriteBatch.Draw(texturedObjectList[i].Texture,
                this.texturedObjectList[i].Position + this.texturedObjectList[i].DropShadowOffset, null,
                ObjectTextureInfo.DropShadowColor, texturedObjectList[i].Rotation,
                texturedObjectList[i].Origin, texturedObjectList[i].Scale,
                SpriteEffects.None,
                0.7f);
               }
               
         
            // The null source rectangle draws the whole texture, with the item's own colour so
            // fade alpha applies.
            gameContext.SpriteBatch.Draw(texturedObjectList[i].Texture,
                this.texturedObjectList[i].Position, null, //Rectangle
                texturedObjectList[i].Color, texturedObjectList[i].Rotation,
                texturedObjectList[i].Origin, texturedObjectList[i].Scale,
                SpriteEffects.None,
                0.75f);

                // Children are drawn between texture i and texture i+1. With 5 textures and
                // drawChildrenAfter 2, they appear after items 0 to 2 and before items 3 and 4.
                if (this.drawChildrenAfter == i) {
                    foreach (IGameObject obj in childList)
                    {
                        obj.Draw(gameTime);
                    }
                }
           

           }

           // Covers an index past the last texture, for example 3 children with only 2 textures,
           // or no textures at all with an index of 0. The children are then drawn after every
           // texture.
           if (this.drawChildrenAfter >= this.texturedObjectList.Count) {
               foreach (IGameObject obj in childList)
               {
                   obj.Draw(gameTime);
               }
           }

        }

        /// <summary>
        /// Moves the object by a fraction offset of its remaining vertical gap to targetPos. For
        /// example Y 100, target 200 and offset 0.1 give distance -100 and a new Y of 110. Repeated
        /// calls close 10% of the remaining gap each time, offset 1 snaps to the target and 0
        /// leaves it in place; X is untouched.
        /// </summary>
        public static void MoveObjectY(BaseGameObject obj, Vector2 targetPos, float offset)
        {
            Vector2 v = obj.Position;
            float distance = v.Y - targetPos.Y;
            v.Y = v.Y - distance * offset;
            obj.Position = v;
        }

        /// <summary>
        /// Horizontal counterpart of MoveObjectY, using the same fraction-of-remaining-distance
        /// step; Y is untouched.
        /// </summary>
        public static void MoveObjectX(BaseGameObject obj, Vector2 targetPos, float offset)
        {
            Vector2 v = obj.Position;
            float distance = v.X - targetPos.X;
            v.X = v.X - distance * offset;
            obj.Position = v;
        }


        public  Vector2 Scale
        {
            get { return this.scale; }
            set { this.scale = value; }
        }

        

        public Vector2 Position
        {
            get { return this.position; }
            set { this.position = value; }
        }

        public Vector2 Center
        {
            get { return this.center; }
            set { this.center = value; }
        }
        public bool  MarkedForDeletion
        {
            get { return this.markedForDeletion; }
            set { this.markedForDeletion = value; }
        }

        public string DebugText
        {
            get { return this.debugText; }
        }

        public int CollisionMask
        {
            get { return this.collisionMask; }
            set { this.collisionMask = value; }
        }


        public float Rotation
        {
            get { return this.rotation; }
            set { this.rotation = value; }
        }

        public Vector2 Velocity
        {
            get { return velocity; }
            set { this.velocity = value; }
        }
        public float Width
        {
            get { return width; }
        }

        public float Height
        {
            get { return height; }
        }

        public Microsoft.Xna.Framework.Graphics.Color[] ObjectColor { get; set; }

        /// <summary>
        /// Only empties both lists; it does not call Dispose or UnloadContent on the children or
        /// release the textures.
        /// </summary>
        public virtual void Dispose()
        {
            this.childList.Clear();
            this.texturedObjectList.Clear();
        }
    }

    /// <summary>
    /// Turns raw device state into events once per Update and also handles music and fullscreen
    /// keys through handlers it subscribes to itself.
    /// </summary>
    public class InputManager : BaseGameObject
    {
        /// <summary>
        /// Holds the LastInput timestamp that both the back-off check and every dispatch read and
        /// write.
        /// </summary>
        PlayerContext currentPlayer;
        public event EventHandler<InputEventArgs> OnMoveLeft;
        public event EventHandler<InputEventArgs> OnMoveRight;
        public event EventHandler<InputEventArgs> OnMoveUp;
        public event EventHandler<InputEventArgs> OnMoveDown;
        public event EventHandler<InputEventArgs> OnSelect;
        public event EventHandler<InputEventArgs> OnCancel;
        public event EventHandler<InputEventArgs> OnStart;
        public event EventHandler<InputEventArgs> OnIdleThumbSticks;
        public event EventHandler<InputEventArgs> OnIdleKeyboard;
        public event EventHandler<InputEventArgs> OnFullScreenToggle;
        public event EventHandler<InputEventArgs> OnMusicPlay;
        public event EventHandler<InputEventArgs> OnMusicPause;
        public event EventHandler<InputEventArgs> OnMusicPrevious;
        public event EventHandler<InputEventArgs> OnMusicNext;
        public event EventHandler<InputEventArgs> OnMusicStop;
        public event EventHandler<InputEventArgs> OnMusicToggle;
        public event EventHandler<InputEventArgs> OnMusicSourceToggle;
        public event EventHandler<InputEventArgs> ActiveControllerDisconnected;
        public event EventHandler<InputEventArgs> OnGuideShow;
        /// <summary>
        /// Key-to-event table rebuilt each frame in ProcessInput.
        /// </summary>
        Dictionary<Keys, EventHandler<InputEventArgs>> keyMapping;
        /// <summary>
        /// Minimum gap in milliseconds between currentPlayer.LastInput and the next dispatched key
        /// or button press.
        /// </summary>
        public float BackOffDelay { get; set; }
        /// <summary>
        /// One shared argument object, overwritten each frame and passed to every event, so
        /// handlers see only the current frame's states.
        /// </summary>
        public InputEventArgs inputArgs;
        bool isGuideShowing;
        /// <summary>
        /// The built-in handlers are attached here, so F7 to F10, M, S and F work even when nothing
        /// else subscribes; further subscribers run in addition.
        /// </summary>
        public InputManager(
            GameContext context,
            PlayerContext player)
            : base(Vector2.Zero, context)
        {
            currentPlayer = player;
            this.inputArgs = new InputEventArgs();
            keyMapping = new Dictionary<Keys,EventHandler<InputEventArgs>>();
            //Default Back Off Delay
            this.BackOffDelay = 150;
            this.OnMusicToggle += new EventHandler<InputEventArgs>(MusicToggle);
            this.OnMusicSourceToggle += new EventHandler<InputEventArgs>(MusicSourceToggle);
            this.OnMusicNext += new EventHandler<InputEventArgs>(MusicNext);
            this.OnMusicPrevious += new EventHandler<InputEventArgs>(MusicPrev);
            this.OnMusicPause += new EventHandler<InputEventArgs>(MusicPause);
            this.OnMusicPlay += new EventHandler<InputEventArgs>(MusicPlay);

            this.OnFullScreenToggle += new EventHandler<InputEventArgs>(InputManager_OnFullScreenToggle);
            this.OnMusicStop += new EventHandler<InputEventArgs>(InputManager_OnMusicStop);
        }

        void InputManager_OnMusicStop(object sender, InputEventArgs e)
        {
            this.gameContext.MusicManager.Stop();
        }

        void InputManager_OnFullScreenToggle(object sender, InputEventArgs e)
        {
            this.gameContext.Graphics.ToggleFullScreen();
        }

        /// <summary>
        /// The base update runs first, which accumulates the cooldown and updates children.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            // While the Guide overlay is visible no input is processed. OnGuideShow fires once per
            // appearance, because isGuideShowing stays true until a frame with the Guide hidden.
            if (Guide.IsVisible)
            {
                if (this.isGuideShowing == false)
                {
                    this.isGuideShowing = true;
                    if (this.OnGuideShow != null)
                    {
                        this.OnGuideShow(this, this.inputArgs);
                    }
                }
            }
            else
            {
                this.ProcessInput(gameTime);
                this.isGuideShowing = false;
            }
        }

        /// <summary>
        /// Each music handler catches and traces its exception, so a failing music call does not
        /// propagate out of the event raise inside Update.
        /// </summary>
        public void MusicNext(object sender, InputEventArgs eventArgs)
        {
            try
            {
                this.gameContext.MusicManager.Next();
            }
            catch(Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(String.Format("InputManager: MusicNext(): {0}", ex.Message));
            }
        }

        public void MusicPrev(object sender, InputEventArgs eventArgs)
        {
            try
            {
                gameContext.MusicManager.Previous();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(String.Format("InputManager: MusicPrev(): {0}", ex.Message));
            }
            
        }

        /// <summary>
        /// Pauses through MediaPlayer directly instead of through the MusicManager.
        /// </summary>
        public void MusicPause(object sender, InputEventArgs eventArgs)
        {
            try
            {
                MediaPlayer.Pause();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(String.Format("InputManager: MusicPause(): {0}", ex.Message));
            }
        }

        public void MusicPlay(object sender, InputEventArgs eventArgs)
        {
            try
            {
                gameContext.MusicManager.Play();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(String.Format("InputManager: MusicPrev(): {0}", ex.Message));
            }
        }

        public void MusicSourceToggle(object sender, InputEventArgs eventArgs)
        {
            try
            {
                gameContext.MusicManager.ToggleMusicSource();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(String.Format("InputManager: MusicSourceToggle(): {0}", ex.Message));
            }
        }

        /// <summary>
        /// Only the Playing state stops playback; any other state, including paused, asks the
        /// MusicManager to play.
        /// </summary>
        public void MusicToggle(object sender, InputEventArgs eventArgs)
        {
            try
            {
                if(MediaPlayer.State == MediaState.Playing)
                    MediaPlayer.Stop();
                else
                    this.gameContext.MusicManager.Play();

            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(String.Format("InputManager: MusicToggle(): {0}", ex.Message));
            }
        }

        protected void ProcessInput(GameTime gameTime)
        {
            // Time since this player's last accepted input; both the idle-keyboard check and the
            // back-off check use it.
            TimeSpan currentInputDelay = gameTime.TotalGameTime - currentPlayer.LastInput;

            // Device states are captured once here, so every event in this frame sees the same
            // snapshot.
            inputArgs.KeyboardState = Keyboard.GetState();
            inputArgs.GameTime = gameTime;
            inputArgs.GamePadState = GamePad.GetState(gameContext.CurrentPlayerIndex);

            // Event delegates are immutable values, so the table is rebuilt each frame to pick up
            // handlers subscribed since the last one. Clearing first also stops Add from throwing
            // on a key that already exists.
            this.keyMapping.Clear();
            this.keyMapping.Add(Keys.Up, this.OnMoveUp);
            this.keyMapping.Add(Keys.Down, this.OnMoveDown);
            this.keyMapping.Add(Keys.Left, this.OnMoveLeft);
            this.keyMapping.Add(Keys.Right, this.OnMoveRight);
            this.keyMapping.Add(Keys.Escape, this.OnCancel);
            this.keyMapping.Add(Keys.Enter, this.OnStart);
            this.keyMapping.Add(Keys.Space, this.OnSelect);
            this.keyMapping.Add(Keys.F7, this.OnMusicPrevious);
            this.keyMapping.Add(Keys.F8, this.OnMusicPlay);
            this.keyMapping.Add(Keys.F9, this.OnMusicPause);
            this.keyMapping.Add(Keys.F10, this.OnMusicNext);
            this.keyMapping.Add(Keys.M, this.OnMusicToggle);
            this.keyMapping.Add(Keys.S, this.OnMusicSourceToggle);
            this.keyMapping.Add(Keys.F, this.OnFullScreenToggle);


            // The idle and disconnect events below run before the back-off return, so they can
            // fire on every frame.
            if (inputArgs.GamePadState.IsConnected)
            {
                // The pad counts as idle only when all four stick axes read exactly 0 and no
                // mapped key is down; buttons and the D-pad are not checked.
                if (inputArgs.GamePadState.ThumbSticks.Right.Y == 0 &&
                    inputArgs.GamePadState.ThumbSticks.Left.Y == 0 &&
                    inputArgs.GamePadState.ThumbSticks.Right.X == 0 &&
                    inputArgs.GamePadState.ThumbSticks.Left.X == 0)
                {
                    bool isNoKeysDown = true;
                    foreach (Keys k in this.keyMapping.Keys)
                    {
                        if (inputArgs.KeyboardState.IsKeyDown(k))
                        {
                            isNoKeysDown = false;
                            break;
                        }

                    }

                    if (isNoKeysDown == true)
                    {
                        if (this.OnIdleThumbSticks != null)
                        {
                            this.OnIdleThumbSticks(this, this.inputArgs);
                        }
                    }

                }
            }
            else
            {
                // Raised on every frame the pad is not connected, not just when it first drops.
                if (this.ActiveControllerDisconnected != null)
                {
                    this.ActiveControllerDisconnected(this, this.inputArgs);
                }

                // A fixed 300 ms threshold that does not follow BackOffDelay.
                if (this.OnIdleKeyboard != null && currentInputDelay.TotalMilliseconds > 300)
                {
                    this.OnIdleKeyboard(this, this.inputArgs);
                }
            }

            // Throttles repeats: with the default of 150, a held key or button is dispatched again
            // only once 150 ms have passed since the last accepted input.
            if (currentInputDelay.TotalMilliseconds < this.BackOffDelay)
            {
                return;
            }

            // Every mapped key held down fires in the same frame, so Up and Left together raise
            // both events.
            foreach (Keys k in this.keyMapping.Keys)
            {
                if (inputArgs.KeyboardState.IsKeyDown(k))
                {
                    // The timestamp is refreshed even when the event has no subscribers, so an
                    // unhandled key still restarts the back-off.
                    currentPlayer.LastInput = gameTime.TotalGameTime;
                    if (this.keyMapping[k] != null)
                    {
                        this.keyMapping[k](this, this.inputArgs);
                    }
                }

            }

            // Each button below is checked on its own, so several can fire in one frame, and every
            // press refreshes LastInput whether or not a handler is attached.
            if (inputArgs.GamePadState.IsConnected)
            {
                /*
                 *  GamePadButtons
                 * 
                 */
                if (inputArgs.GamePadState.Buttons.B ==
                        ButtonState.Pressed)
                {
                    // B is the gamepad equivalent of Escape and raises OnCancel.
                    currentPlayer.LastInput = gameTime.TotalGameTime;
                    if (this.OnCancel != null)
                    {
                        this.OnCancel(this, this.inputArgs);
                    }
                }
                // A raises OnSelect, the same event as Space.
                if (inputArgs.GamePadState.Buttons.A ==
                        ButtonState.Pressed)
                {
                    currentPlayer.LastInput = gameTime.TotalGameTime;
                    if (this.OnSelect != null)
                    {
                        this.OnSelect(this, this.inputArgs);
                    }
                }
                // Start raises OnStart, the same event as Enter.
                if (inputArgs.GamePadState.Buttons.Start ==
                        ButtonState.Pressed)
                {
                    currentPlayer.LastInput = gameTime.TotalGameTime;
                    if (this.OnStart != null)
                    {
                        this.OnStart(this, this.inputArgs);
                    }
                }

                // The D-pad raises the same move events as the arrow keys.
                if (inputArgs.GamePadState.DPad.Up ==
                        ButtonState.Pressed)
                {
                    currentPlayer.LastInput = gameTime.TotalGameTime;
                    if (this.OnMoveUp != null)
                    {
                        this.OnMoveUp(this, this.inputArgs);
                    }
                }
                if (inputArgs.GamePadState.DPad.Down ==
                        ButtonState.Pressed)
                {
                    currentPlayer.LastInput = gameTime.TotalGameTime;
                    if (this.OnMoveDown != null)
                    {
                        this.OnMoveDown(this, this.inputArgs);
                    }
                }
                if (inputArgs.GamePadState.DPad.Left ==
                        ButtonState.Pressed)
                {
                    currentPlayer.LastInput = gameTime.TotalGameTime;
                    if (this.OnMoveLeft != null)
                    {
                        this.OnMoveLeft(this, this.inputArgs);
                    }
                }
                if (inputArgs.GamePadState.DPad.Right ==
                       ButtonState.Pressed)
                {
                    currentPlayer.LastInput = gameTime.TotalGameTime;
                    if (this.OnMoveRight != null)
                    {
                        this.OnMoveRight(this, this.inputArgs);
                    }
                }


                // A stick only counts past 0.95 in either direction, so it must be pushed almost
                // fully; a reading of 0.9 moves nothing. A D-pad press and a deflected stick in
                // the same frame raise the same event twice.
                if (inputArgs.GamePadState.ThumbSticks.Left.Y < -0.95f ||
                    inputArgs.GamePadState.ThumbSticks.Right.Y < -0.95f)
                {
                    currentPlayer.LastInput = gameTime.TotalGameTime;
                    if (this.OnMoveDown != null)
                    {
                        this.OnMoveDown(this, this.inputArgs);
                    }
                }
                if (inputArgs.GamePadState.ThumbSticks.Left.X < -0.95f ||
                    inputArgs.GamePadState.ThumbSticks.Right.X < -0.95f)
                {
                    currentPlayer.LastInput = gameTime.TotalGameTime;
                    if (this.OnMoveLeft != null)
                    {
                        this.OnMoveLeft(this, this.inputArgs);
                    }
                }
                // A positive Y beyond the threshold on either stick is mapped to OnMoveUp, and a
                // negative one to OnMoveDown.
                if (inputArgs.GamePadState.ThumbSticks.Left.Y > 0.95f ||
                    inputArgs.GamePadState.ThumbSticks.Right.Y > 0.95f)
                {
                    currentPlayer.LastInput = gameTime.TotalGameTime;
                    if (this.OnMoveUp != null)
                    {
                        this.OnMoveUp(this, this.inputArgs);
                    }
                }
                if (inputArgs.GamePadState.ThumbSticks.Left.X > 0.95f ||
                    inputArgs.GamePadState.ThumbSticks.Right.X > 0.95f)
                {
                    currentPlayer.LastInput = gameTime.TotalGameTime;
                    if (this.OnMoveRight != null)
                    {
                        this.OnMoveRight(this, this.inputArgs);
                    }
                }

                //Left Shoulder
                if (inputArgs.GamePadState.Buttons.LeftShoulder ==
                        ButtonState.Pressed)
                {
                    // The shoulder buttons call the MusicManager directly rather than raising
                    // OnMusicPrevious or OnMusicNext, so subscribers to those events are not
                    // notified.
                    currentPlayer.LastInput = gameTime.TotalGameTime;
                    try
                    {
                        
                        gameContext.MusicManager.Previous();

                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine(String.Format("InputManager:{0}", ex.Message));
                    }


                }
                //Right Shoulder
                if (inputArgs.GamePadState.Buttons.RightShoulder ==
                        ButtonState.Pressed)
                {
                    currentPlayer.LastInput = gameTime.TotalGameTime;
                    try
                    {
                        gameContext.MusicManager.Next();
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine(String.Format("InputManager:{0}", ex.Message));
                    }

                }
                //X = Play/Pause
                    if (inputArgs.GamePadState.Buttons.X ==
                        ButtonState.Pressed)
                    {
                        // X toggles through the MusicManager's own play/pause toggle, not
                        // MusicToggle, which stops playback instead of pausing it.
                        currentPlayer.LastInput = gameTime.TotalGameTime;
                        try
                        {
                            gameContext.MusicManager.TogglePlayPause();
                        }
                        catch (Exception ex)
                        {
                            Trace.WriteLine(String.Format("InputManager:{0}", ex.Message));
                        }

                    }

                    //Y = Pause
                    if (inputArgs.GamePadState.Buttons.Y ==
                        ButtonState.Pressed &&
                        this.gameContext.State == GameState.Play)
                    {
                        // Y only acts while the game is in the Play state; it switches the shared
                        // game state to Pause and raises no event.
                        currentPlayer.LastInput = gameTime.TotalGameTime;

                        if (this.gameContext.State != GameState.Pause)
                        {

                            this.gameContext.State = GameState.Pause;
                        }

                    }

                   

            }
        }
    }
}
