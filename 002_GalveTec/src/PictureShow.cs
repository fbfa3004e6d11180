/*
 * Shows full-screen background pictures with overlay text for the start, terrain-select,
 * terrain-loading and trial sales screens of an XNA game, cross-fading from one picture to the
 * next. The caller sets the scene flags through the Start… methods, then calls Update and Draw
 * every frame, after Init has loaded the textures and set up the layout rectangles.
 * LoadNextPicture records a target picture and resets the fade clock. Update advances that clock,
 * turning the first second into an alpha value, and runs the timers that pick a new loading
 * picture every 8 seconds and a new sales picture every 5. Draw puts the old picture under the
 * fading new one, and promotes the new picture to current once the fade has ended.
 */
#region Using Statements
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion


namespace GalveTec
{
    /// <summary>
    /// One instance holds all scene state. The scene flags are public fields, so callers switch
    /// scenes both through the methods below and by writing the flags directly. Update and Draw
    /// must both run each frame: Update ends a fade, and only Draw makes the faded-in picture the
    /// current one.
    /// </summary>
    class PictureShow
    {
        #region Variables

        // Random Number Object, device, content and spritebatch
        private Random random;
        /// <summary>
        /// Read only by Draw, which uses it to clear the screen each frame.
        /// </summary>
        private GraphicsDevice device;
        private ContentManager content;
        /// <summary>
        /// Created in Init; every text line, icon and picture of this class goes through one
        /// Begin/End pair in Draw.
        /// </summary>
        public SpriteBatch spriteBatch;

        // start screen and terrain select
        public bool salesTexturesArmed = false;
        /// <summary>
        /// Stage one is the courtesy picture with its caption. Stage two is the title picture with
        /// the press-start text. Update moves from neither stage to stage one, then to stage two,
        /// and never back.
        /// </summary>
        public bool startScreenStageOne = false;
        public bool startScreenStageTwo = false;
        /// <summary>
        /// True from construction; only StartTerrainSelect clears it, which ends the start-screen
        /// timing in Update.
        /// </summary>
        public bool StartScreenActive = true;
        /// <summary>
        /// Total time spent on the start screen. Nothing resets it, so the stage switches in Update
        /// fire at fixed points after the game starts.
        /// </summary>
        private TimeSpan StartScreenTimeSpan = TimeSpan.Zero;
        public bool terrainSelectActive = false;
        /// <summary>
        /// True draws the small-map option highlighted at full size and the large one at 0.8 scale;
        /// false does the reverse.
        /// </summary>
        public bool terrainSelectSmall = true;
        public bool terrainLoadingActive = false;
        /// <summary>
        /// Counts up during terrain loading and goes back to zero each time it passes 8 seconds and
        /// a new picture is picked.
        /// </summary>
        private TimeSpan TerrainLoadingTimer = TimeSpan.Zero;
        /// <summary>
        /// Rotation of the heading-wheel digits in degrees, raised by one each Update call. The
        /// turn speed therefore follows the update rate, and the wrap keeps the value within 360.
        /// </summary>
        private float loadingPictureAngle;

        /// <summary>
        /// Appended directly to the loading caption in Draw; an empty string shows the caption
        /// alone.
        /// </summary>
        public string terrainLoadingPercentage = "";

        // heading element of Prc coordinate data of GPS-Sign
        private Rectangle HeadingBase;              // destination on screen
        private Rectangle HeadingBase2;           // destination on screen - left and top with 12 Pixels offset
        private Rectangle HeadingBaseOrigin;      // origin in texture
        /// <summary>
        /// Each …Origin rectangle is a source area cut from the UiItems texture passed to Draw. The
        /// matching rectangle without the suffix is the screen destination; Init sets all of them.
        /// </summary>
        private Rectangle HeadingDigit;
        private Rectangle HeadingDigitOrigin;
        private Rectangle HeadingTop;
        private Rectangle HeadingTopOrigin;
        private int HeadingOffsetX;                   // offsets from screen origin to lower left of GPS-Sign
        private int HeadingOffsetY;

        // transition between picture usage
        public Texture2D l1, l2, l3, l4, l5, s1, s2, s3, s4, s5, s6, s7, s8, s9, Obvovan, startScreen , menuScreen ;
        /// <summary>
        /// The picture shown at full opacity. Zero is textureChoice.empty, so nothing is drawn as a
        /// background until a first fade has finished.
        /// </summary>
        private textureChoice currentPicture = 0;
        /// <summary>
        /// Target of the current or most recent fade; Draw copies it into currentPicture on the
        /// first frame after the fade ends.
        /// </summary>
        private textureChoice newPicture = 0;
        private bool textureAActive = true;
        /// <summary>
        /// Time since the last LoadNextPicture, ShowMapMenuPicture or ShowSalesPicture reset.
        /// Update treats values under one second as a running fade.
        /// </summary>
        private TimeSpan TransitionTime;
        /// <summary>
        /// Alpha of the incoming picture, from 0 to 1. It equals the seconds elapsed in the fade,
        /// e.g. 0.25 s gives 0.25. Update sets it back to 0 once the fade is over.
        /// </summary>
        private float transitionFactor;
        /// <summary>
        /// Set true by LoadNextPicture, but Update then recomputes it every frame from
        /// TransitionTime, so only that clock decides it.
        /// </summary>
        private bool transitionActive;
        /// <summary>
        /// Set on every Draw frame that shows a fade and cleared on the next frame without one, so
        /// newPicture is promoted exactly once per completed fade.
        /// </summary>
        public bool transitionWasActive;


        // Sales Screen
        public bool salesScreenActive = false;
        /// <summary>
        /// Counts up while the sales screen is active; reset to zero by StartSalesScreen and every
        /// time it passes 5 seconds.
        /// </summary>
        private TimeSpan SalesScreenTimer = TimeSpan.Zero;
        /// <summary>
        /// Index 0 to 8 of the next sales picture; wraps in NextSalesPicture and is never reset, so
        /// a later sales screen continues the cycle.
        /// </summary>
        private int salesScreenIndex = 0;
        /// <summary>
        /// Start-screen time after which stage two begins. Stage one starts after 1 second, so with
        /// 10 the courtesy picture stays up for about 9 seconds.
        /// </summary>
        public double CourtesySeconds = 10;
        /// <summary>
        /// Recomputed from scratch in every Update, so it drops to false as soon as any of the
        /// sign-in checks fails.
        /// </summary>
        private bool showGuideButton = false;
        public SpriteFont spriteFont;

        /// <summary>
        /// Caption pair set together with the picture in NextSalesPicture; null until that method
        /// first runs, which StartSalesScreen does before the sales screen draws anything.
        /// </summary>
        private string SalesText1;
        private string SalesText2;
        /// <summary>
        /// Source rectangles in UiItems, set in Init. The arrows mark the selected terrain option;
        /// A and B are drawn next to the marketplace and back-to-demo captions on the sales screen.
        /// </summary>
        private Rectangle ReplayArrowGreen;
        private Rectangle ReplayArrowRed;
        private Rectangle A;
        private Rectangle B;
        #endregion

        /// <summary>
        /// Names the picture a fade goes from or to. Each switch in Draw maps a value to one
        /// texture field, and any value without its own case is drawn with the Obvovan texture.
        /// </summary>
        public enum textureChoice
        {
            /// <summary>
            /// Zero value. Draw tests for it before each switch, so empty draws no picture at all
            /// rather than falling into the Obvovan branch.
            /// </summary>
            empty,
            l1,
            l2,
            l3,
            l4,
            l5,
            /// <summary>
            /// Has no case of its own in Draw; it reaches the Obvovan texture through the default
            /// branch.
            /// </summary>
            obvovan,
            startScreen,
            menuScreen,
            s1,
            s2,
            s3,
            s4,
            s5,
            s6,
            s7,
            s8,
            s9
        }


        #region Pictures to be shown during Terrain Loading in random order
        /// <summary>
        /// All pictures for random display during LOADING TERRAIN STAGE; one per ContentManager "Load" call: 
        /// </summary>
        private string[] loadingPictures = new string[]
        {
            "Pictures\\Airport",
            "Pictures\\Flugzeug",
            "Pictures\\Landung" ,
            "Pictures\\Landung2" , 
            "Pictures\\Start"
        };
        #endregion

        #region Pictures to be shown during Sales Screen
        /// <summary>
        /// All Pictures to be shown during the Sales Display, can not be show during loading Phase; one per ContentManager "Load" call:
        /// </summary>
        private string[] salesPictures = new string[]
        {
            "Pictures\\IHLanding1",
            "Pictures\\IHLanding2",
            "Pictures\\IHLanding3",
            "Pictures\\IHLandscape1",
            "Pictures\\IHLandscape2",
            "Pictures\\IHLandscape3",
            "Pictures\\IHReplay1",
            "Pictures\\IHReplay2",
            "Pictures\\IHReplay3"
        }
        ;
        #endregion


        /// <summary>
        /// Index of the previously chosen loading picture; -1 cannot come out of Random.Next(0, 5),
        /// so the first pick never counts as a repeat.
        /// </summary>
        int lastPic = -1;

        #region Initialize all files
        /// <summary>
        /// Seeds the generator from the clock; StartTerrainSelect later replaces it with a seeded
        /// one.
        /// </summary>
        public PictureShow()
        {
            random = new Random();
        }

        /// <summary>
        /// Must run before Update or Draw, since the sprite batch, the font and the device
        /// reference they use are only set here. The courtesy, loading, title and menu textures are
        /// always loaded. The nine sales textures load only in trial mode; otherwise they stay
        /// null.
        /// </summary>
        public void Init(ref GraphicsDevice Device, ContentManager Content, bool trialMode)
        {
            // global references
            device = Device;
            content = Content;
            spriteBatch = new SpriteBatch(device);
            // The single font used for every caption drawn by this class.
            spriteFont = Content.Load<SpriteFont>("ScreenFont");

            // no transition
            TransitionTime = TimeSpan.Zero;

            // replay visual
            ReplayArrowGreen = new Rectangle(235,  724 ,50, 46);
            // Both arrow sources are 50×46 pixels and sit one above the other in UiItems; Draw
            // shows them at half scale, 25×23 on screen.
            ReplayArrowRed = new Rectangle(235,  771, 50, 46);
            A = new Rectangle(81, 890, 78, 80);
            B = new Rectangle(241,  890, 78, 80);

            // check for sales picture;
            Obvovan = Content.Load<Texture2D>("Pictures\\CourtesyScreen4");

            // load all loading pictures , other pictures will be loaded after the start screen is loaded
            l1 = Content.Load<Texture2D>("Pictures\\Airport");
            l2 = Content.Load<Texture2D>("Pictures\\Flugzeug");
            l3 = Content.Load<Texture2D>("Pictures\\Landung");
            l4 = Content.Load<Texture2D>("Pictures\\Landung2");
            l5 = Content.Load<Texture2D>("Pictures\\Start");
            startScreen = Content.Load<Texture2D>("Title4");
            menuScreen = Content.Load<Texture2D>("IslandMenu");

            // in sales mode "trial" all pictures get loaded before startscreen
            if (trialMode)
            {
                // Marks s1–s9 as loaded. Every branch in Draw that uses a sales texture checks
                // this flag first, and UnloadSalesTextures clears it again.
                salesTexturesArmed = true;
                s1 = Content.Load<Texture2D>("Pictures\\IHLanding1");
                s2 = Content.Load<Texture2D>("Pictures\\IHLanding2");
                s3 = Content.Load<Texture2D>("Pictures\\IHLanding3");
                s4 = Content.Load<Texture2D>("Pictures\\IHLandscape1");
                s5 = Content.Load<Texture2D>("Pictures\\IHLandscape2");
                s6 = Content.Load<Texture2D>("Pictures\\IHLandscape3");
                s7 = Content.Load<Texture2D>("Pictures\\IHReplay1");
                s8 = Content.Load<Texture2D>("Pictures\\IHReplay2");
                s9 = Content.Load<Texture2D>("Pictures\\IHReplay3");
            }

            // Lays out the heading sign from one anchor at (800, 450), with scale 1 so every size
            // rounds to 150 pixels. Trace: base (800, 450, 150, 150), shadow shifted 12 pixels to
            // (812, 462), digits (876, 525), top layer (803, 449).
            HeadingOffsetX = 800; HeadingOffsetY = 450;
            float scale = 1.00f;
            // The three 178×178 source tiles sit side by side in the UiItems row starting at y =
            // 534, at x = 0, 180 and 360, and are scaled down to 150 on screen.
            HeadingBaseOrigin = new Rectangle(0, 0 + 534, 178, 178);
            HeadingDigitOrigin = new Rectangle(180, 0 + 534, 178, 178);
            HeadingTopOrigin = new Rectangle(360, 0 + 534, 178, 178);
            HeadingBase = new Rectangle(HeadingOffsetX, HeadingOffsetY, Convert.ToInt32(150 * scale), Convert.ToInt32(150 * scale));
            HeadingBase2 = new Rectangle(12 + HeadingOffsetX, 12 + HeadingOffsetY, Convert.ToInt32(150 * scale), Convert.ToInt32(150 * scale));
            // Because Draw passes an origin for the digits, this X/Y is where that origin lands,
            // not the top-left corner. The origin (89, 90) is near the middle of the 178-pixel
            // tile, so the wheel turns about a point 76/75 pixels into the base.
            HeadingDigit = new Rectangle(Convert.ToInt32(76 * scale) + HeadingOffsetX, Convert.ToInt32(75 * scale) + HeadingOffsetY, Convert.ToInt32(150 * scale), Convert.ToInt32(150 * scale));
            HeadingTop = new Rectangle(Convert.ToInt32(3 * scale) + HeadingOffsetX, Convert.ToInt32(-1 * scale) + HeadingOffsetY, Convert.ToInt32(150 * scale), Convert.ToInt32(150 * scale));
        }
        #endregion

        // call this always in offer to game update
        private void UnloadSalesTextures()
        {
            // Update calls this on every non-trial frame. The flag makes only the first call do
            // any work, so GC.Collect runs once rather than every frame.
            if (salesTexturesArmed)
            {
                // Once these are null and the flag is false, Draw skips every sales branch, so the
                // sales screen shows only its text.
                s1 = null; s2 = null; s3 = null; s4 = null; s5 = null;
                s6 = null; s7 = null; s8 = null; s9 = null;
                GC.Collect();
                salesTexturesArmed = false;
            }
        
        }




        #region next picture functions
        /// <summary>
        /// Picks one of the five loading pictures and starts a fade to it. The repeat check redraws
        /// only once, so the same picture can still follow itself. For example, with lastPic 2, a
        /// first draw of 2 gets a second draw, which is 2 again one time in five.
        /// </summary>
        public void NextRandomLoadingTerrainPicture()
        {
            // pick another index != previous index
            int np = random.Next(0, this.loadingPictures.Length);
            if (np == lastPic)
            {
                np = random.Next(0, this.loadingPictures.Length);
            }

            // create new picture showcase
            textureChoice textureChoice = new textureChoice();

            // Index order follows the loadingPictures array, which lists the same assets Init
            // loads into l1–l5.
            switch (np)
            {
                case 0: textureChoice = textureChoice.l1; break;
                case 1: textureChoice = textureChoice.l2; break;
                case 2: textureChoice = textureChoice.l3; break;
                case 3: textureChoice = textureChoice.l4; break;
                case 4: textureChoice = textureChoice.l5; break;
                default: textureChoice = textureChoice.l1; break;
            }

            // remember last picture
            lastPic = np; 
            
            // load next picture
            LoadNextPicture(textureChoice);
        }

        /// <summary>
        /// Shows the sales picture at salesScreenIndex, sets its two captions, then advances the
        /// index. Pictures come in groups of three per caption pair: landing, landscape, replay.
        /// </summary>
        public void NextSalesPicture()
        {
            // This value would survive only for an index outside 0 to 8, which the wrap at the end
            // of this method keeps from happening.
            textureChoice textureChoice = PictureShow.textureChoice.obvovan;
            switch (this.salesScreenIndex)
            {
                // next picture choice
                case 0: textureChoice = PictureShow.textureChoice.s1;
                    SalesText1 = GalveTec.Properties.Strings.Landing1; SalesText2 = GalveTec.Properties.Strings.Landing2; 
                    break;

                case 1: textureChoice = PictureShow.textureChoice.s2;
                    SalesText1 = GalveTec.Properties.Strings.Landing1; SalesText2 = GalveTec.Properties.Strings.Landing2; 
                    break;

                case 2: textureChoice = PictureShow.textureChoice.s3;
                    SalesText1 = GalveTec.Properties.Strings.Landing1; SalesText2 = GalveTec.Properties.Strings.Landing2; 
                    break;

                case 3: textureChoice = PictureShow.textureChoice.s4;
                    SalesText1 = GalveTec.Properties.Strings.Landscape1; SalesText2 = GalveTec.Properties.Strings.Landscape2; 
                    break;

                case 4: textureChoice = PictureShow.textureChoice.s5;
                    SalesText1 = GalveTec.Properties.Strings.Landscape1; SalesText2 = GalveTec.Properties.Strings.Landscape2; 
                    break;

                case 5: textureChoice = PictureShow.textureChoice.s6;
                    SalesText1 = GalveTec.Properties.Strings.Landscape1; SalesText2 = GalveTec.Properties.Strings.Landscape2; 
                    break;

                case 6: textureChoice = PictureShow.textureChoice.s7;
                    SalesText1 = GalveTec.Properties.Strings.Replay1; SalesText2 = GalveTec.Properties.Strings.Replay2; 
                    break;

                case 7: textureChoice = PictureShow.textureChoice.s8;
                    SalesText1 = GalveTec.Properties.Strings.Replay1; SalesText2 = GalveTec.Properties.Strings.Replay2; 
                    break;

                case 8: textureChoice = PictureShow.textureChoice.s9;
                    SalesText1 = GalveTec.Properties.Strings.Replay1; SalesText2 = GalveTec.Properties.Strings.Replay2; 
                    break;
            }

            // load next picture
            LoadNextPicture(textureChoice);
            
            // incement and normalize picture counting
            salesScreenIndex = salesScreenIndex + 1;
            // salesPictures is used only for its length here. Nine entries means the index goes
            // back to 0 right after s9 has been chosen.
            if (salesScreenIndex >= this.salesPictures.Length)
            {
                salesScreenIndex = 0;
            }
        }


        /// <summary>
        /// Starts a fade from currentPicture to nextPicture without touching currentPicture. Called
        /// during a running fade, it swaps the target and restarts the clock, while the older
        /// picture stays underneath.
        /// </summary>
        public void LoadNextPicture(textureChoice nextPicture)
        {
            // determine next textureChoice
            newPicture = nextPicture;

            // and start the showcase
            transitionActive = true;
            // Resetting the clock is what makes Update treat the next second as a fade.
            TransitionTime = TimeSpan.Zero;
            // The new picture starts fully transparent, in case Draw runs before the next Update
            // recomputes the factor.
            this.transitionFactor = 0;
        }
        #endregion

        #region Update Rules for this object; begin here
        /// <summary>
        /// Runs the scene timers, then the fade clock last. A fade requested anywhere earlier in
        /// this call already gets its first step in this same frame, e.g. a 16 ms frame gives
        /// transitionFactor 0.016.
        /// </summary>
        public void Update(GameTime gameTime, ref GuideInteraction guideInteraction, bool trialMode)
        {
            // if the trialmode had expired, remove assets from mem
            if (!trialMode) UnloadSalesTextures();


            #region start screen
            // Trace with CourtesySeconds 10: the first Update past 1 s enters stage one and fades
            // to the courtesy picture; the first Update past 10 s enters stage two and fades to
            // the title picture.
            if (StartScreenActive)
            {
                StartScreenTimeSpan += gameTime.ElapsedGameTime;
                if (StartScreenTimeSpan > TimeSpan.FromSeconds(1))
                {
                    // Requiring both stages false makes this fire once; after stage two begins,
                    // stage one is never re-entered.
                    if (!startScreenStageOne && !startScreenStageTwo)
                    {
                        startScreenStageOne = true;
                        LoadNextPicture(textureChoice.obvovan);
                    }

                    // If CourtesySeconds is 1 or less, both blocks fire in the same Update and the
                    // second LoadNextPicture replaces the target, so the courtesy picture is never
                    // faded in.
                    if (StartScreenTimeSpan > TimeSpan.FromSeconds(CourtesySeconds)  && !startScreenStageTwo)
                    {
                        startScreenStageOne = false;
                        startScreenStageTwo = true;
                        LoadNextPicture(textureChoice.startScreen);
                    }
                }
            }
            #endregion
            
            #region terrain Loading
            // add some terrain loading pictures
            if (terrainLoadingActive)
            {
                // release resource
                this.Obvovan = null;

                // Only advances while loading is active; the first picture was already chosen by
                // StartTerrainLoading, so the first swap comes 8 seconds later.
                TerrainLoadingTimer += gameTime.ElapsedGameTime;
                if (TerrainLoadingTimer > TimeSpan.FromSeconds(8))
                {
                    TerrainLoadingTimer = TimeSpan.Zero;
                    this.NextRandomLoadingTerrainPicture();
                    
                    // release memory
                    this.startScreen = null; this.menuScreen = null;
                }
                // One degree per Update; the wrap by 360 keeps the value in range without changing
                // the angle drawn.
                loadingPictureAngle++;
                if (loadingPictureAngle > 360) loadingPictureAngle -= 360;
            }
            #endregion

            #region sales picture show
            if (salesScreenActive)
            {
                SalesScreenTimer += gameTime.ElapsedGameTime;
                // Every 5 seconds on the sales screen the next of the nine pictures fades in, so a
                // full cycle takes 45 seconds.
                if (SalesScreenTimer > TimeSpan.FromSeconds(5))
                {
                    SalesScreenTimer = TimeSpan.Zero;
                    NextSalesPicture();
                }
            }

            // Cleared first so that the button shows only when all three nested checks pass in
            // this frame: a valid sign-in, a Live connection and the purchase privilege.
            showGuideButton = false;

            // only if guide interaction is valid
            if (guideInteraction.validSignIn)
                if (guideInteraction.gamer.IsSignedInToLive)
                    if (guideInteraction.gamer.Privileges.AllowPurchaseContent)
                        showGuideButton = true;
            #endregion

            #region sales transition implicit pictures
            // The clock keeps running after the fade ends, so the test below stays false until
            // something resets TransitionTime to zero.
            TransitionTime += gameTime.ElapsedGameTime;
            if (TransitionTime < TimeSpan.FromSeconds(1))
            {
                transitionActive = true;
                // Alpha grows linearly with the elapsed seconds: 0.5 s gives half opacity and just
                // under 1 s almost full.
                this.transitionFactor = Convert.ToSingle(TransitionTime.TotalSeconds);

            }
            else
            {
                transitionActive = false;
                // A factor of 0 outside a fade also tells Draw's courtesy caption to use opaque
                // colours.
                this.transitionFactor = 0;
            }
            #endregion
        }
        #endregion

        #region Draw all GUI enhanced textures through here; begin here,
        /// <summary>
        /// Draws everything in one BackToFront sprite batch where a higher layer depth goes further
        /// back. Pictures sit at 0.9–1.0, black caption shadows at 0.6, white captions at 0.5 and
        /// icons at 0, so the text always lies over the background. Each caption is drawn twice,
        /// the black copy 2 pixels right and down as its shadow.
        /// </summary>
        public void Draw(ref Texture2D UiItems ,bool trialMode)
        {
            // first step: make clear the background of display
            device.Clear(ClearOptions.Target | ClearOptions.Stencil, Color.Black, 1.0f, 0);

            #region show start screen and terrain select picture
            // stretch here does not define "points" but "pixels on screen" to scale image up or down:
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.BackToFront, SaveStateMode.SaveState);

            // The courtesy caption fades in together with the courtesy picture, by using the same
            // alpha. Once the fade ends, the factor is 0 and the caption is drawn opaque.
            if (StartScreenActive && startScreenStageOne)
            {
                Color alphaWhite = Color.White;
                Color alphaBlack = Color.Black;
                if (transitionFactor > 0)
                {
                    alphaWhite = new Color(Color.White, transitionFactor);
                    alphaBlack = new Color(Color.Black, transitionFactor);
                }

                spriteBatch.DrawString(spriteFont, GalveTec.Properties.Strings.Courtesy, new Vector2(200, 100), alphaWhite, 0, Vector2.Zero, 1f, SpriteEffects.None, 0.50f);
                spriteBatch.DrawString(spriteFont, GalveTec.Properties.Strings.Courtesy, new Vector2(202, 102), alphaBlack, 0, Vector2.Zero, 1f, SpriteEffects.None, 0.60f);               
            }
            else if (StartScreenActive && startScreenStageTwo && !transitionActive)
            {
                spriteBatch.DrawString(spriteFont, GalveTec.Properties.Strings.StartToBegin, new Vector2(770, 350), Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, 0.50f);
                spriteBatch.DrawString(spriteFont, GalveTec.Properties.Strings.StartToBegin, new Vector2(772, 352), Color.Black, 0, Vector2.Zero, 1f, SpriteEffects.None, 0.60f);
            }
            #endregion
            #region terrain select

            // Captions wait for the menu picture fade to finish. The highlighted option is drawn
            // at full scale with a green arrow beside it. In trial mode the large-map caption is
            // grey and, when selected, gets a red arrow instead.
            if (terrainSelectActive && !transitionActive)
            {
                // info for selection options
                spriteBatch.DrawString(spriteFont, GalveTec.Properties.Strings.SelectTerrain, new Vector2(180, 60), Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, 0.50f);
                spriteBatch.DrawString(spriteFont, GalveTec.Properties.Strings.SelectTerrain, new Vector2(182, 62), Color.Black, 0, Vector2.Zero, 1f, SpriteEffects.None, 0.60f);

                if (terrainSelectSmall)
                {
                    spriteBatch.DrawString(spriteFont, GalveTec.Properties.Strings.SmallMap, new Vector2(890, 244), Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, 0.50f);
                    spriteBatch.DrawString(spriteFont, GalveTec.Properties.Strings.SmallMap, new Vector2(892, 246), Color.Black, 0, Vector2.Zero, 1f, SpriteEffects.None, 0.60f);
                    if (trialMode)
                    {
                        spriteBatch.DrawString(spriteFont, GalveTec.Properties.Strings.LargeMap,
                        new Vector2(890, 515), Color.Gray, 0, Vector2.Zero, 0.8f, SpriteEffects.None, 0.50f);
                        spriteBatch.DrawString(spriteFont, GalveTec.Properties.Strings.LargeMap,
                            new Vector2(892, 517), Color.Black, 0, Vector2.Zero, 0.8f, SpriteEffects.None, 0.60f);

                    }
                    else
                    {
                        spriteBatch.DrawString(spriteFont, GalveTec.Properties.Strings.LargeMap,
                          new Vector2(890, 515), Color.White, 0, Vector2.Zero, 0.8f, SpriteEffects.None, 0.50f);
                        spriteBatch.DrawString(spriteFont, GalveTec.Properties.Strings.LargeMap,
                            new Vector2(892, 517), Color.Black, 0, Vector2.Zero, 0.8f, SpriteEffects.None, 0.60f);
                    }

                    // With a position and a 0.5 scale, the 50×46 arrow source is drawn as 25×23
                    // pixels beside the small-map caption.
                    spriteBatch.Draw(UiItems,
                        new Vector2(855, 249),
                        ReplayArrowGreen,
                        Color.White, 0.0f, new Vector2(0.0f, 0.0f), .5f,
                        SpriteEffects.None, 0.0f);
                }
                else
                {
                    spriteBatch.DrawString(spriteFont, GalveTec.Properties.Strings.SmallMap, new Vector2(890, 244), Color.White, 0, Vector2.Zero, 0.80f, SpriteEffects.None, 0.50f);
                    spriteBatch.DrawString(spriteFont, GalveTec.Properties.Strings.SmallMap, new Vector2(892, 246), Color.Black, 0, Vector2.Zero, 0.80f, SpriteEffects.None, 0.60f);

                    if (trialMode)
                    {
                        spriteBatch.DrawString(spriteFont, GalveTec.Properties.Strings.LargeMap,
                        new Vector2(890, 515), Color.Gray, 0, Vector2.Zero, 1f, SpriteEffects.None, 0.50f);
                        spriteBatch.DrawString(spriteFont, GalveTec.Properties.Strings.LargeMap,
                            new Vector2(892, 517), Color.Black, 0, Vector2.Zero, 1f, SpriteEffects.None, 0.60f);

                        spriteBatch.Draw(UiItems,
                        new Vector2(855, 520),
                        ReplayArrowRed,
                        Color.White, 0.0f, new Vector2(0.0f, 0.0f), .5f,
                        SpriteEffects.None, 0.0f);
                    }
                    else
                    {
                         spriteBatch.DrawString(spriteFont, GalveTec.Properties.Strings.LargeMap,
                        new Vector2(890, 515), Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, 0.50f);
                        spriteBatch.DrawString(spriteFont, GalveTec.Properties.Strings.LargeMap,
                            new Vector2(892, 517), Color.Black, 0, Vector2.Zero, 1f, SpriteEffects.None, 0.60f);

                        spriteBatch.Draw(UiItems,
                        new Vector2(855, 520),
                        ReplayArrowGreen,
                        Color.White, 0.0f, new Vector2(0.0f, 0.0f), .5f,
                        SpriteEffects.None, 0.0f);
                    }
                } 
           }
            #endregion
            #region terrain loading
            // Caption plus a four-layer heading sign. Depths 0.3, 0.2, 0.1 and 0 stack, from back
            // to front, the half-transparent shadow, the wheel base, the turning digits and the
            // fixed top overlay.
            if (terrainLoadingActive)
            {
                // info for selection options
                spriteBatch.DrawString(spriteFont, GalveTec.Properties.Strings.LoadingTerrain2+terrainLoadingPercentage, new Vector2(210, 100), Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, 0.50f);
                spriteBatch.DrawString(spriteFont, GalveTec.Properties.Strings.LoadingTerrain2+terrainLoadingPercentage, new Vector2(212, 102), Color.Black, 0, Vector2.Zero, 1f, SpriteEffects.None, 0.60f);

                                    // "Heading" Sign
                    // black outline
                    spriteBatch.Draw(UiItems, HeadingBase2, HeadingBaseOrigin,
                        new Color(Color.Black, 0.5f), 0.0f, new Vector2(0.0f, 0.0f),
                        SpriteEffects.None, 0.30f );
                    // background of wheel
                    spriteBatch.Draw(UiItems, HeadingBase, HeadingBaseOrigin,
                        Color.White, 0.0f, new Vector2(0.0f, 0.0f),
                        SpriteEffects.None, 0.20f );
                    // turning wheel digits around their center - which is 10 pixels away from defined origin
                    spriteBatch.Draw(UiItems, HeadingDigit, HeadingDigitOrigin,
                        Color.White, MathHelper.ToRadians(loadingPictureAngle), new Vector2(89, 90),
                        SpriteEffects.None, 0.10f );
                    // non-turning overlay in front
                    spriteBatch.Draw(UiItems, HeadingTop, HeadingTopOrigin,
                        Color.White, 0.0f, new Vector2(0.0f, 0.0f),
                        SpriteEffects.None, 0.0f);
                    // end: "Heading" Sign
            }
               
            #endregion
            #region sales screen
            // The buy and back-to-demo captions and their icons always show on the sales screen;
            // the marketplace line and its icon only when Update found a signed-in gamer allowed
            // to purchase.
            if (salesScreenActive)
            {
                spriteBatch.DrawString(spriteFont, GalveTec.Properties.Strings.BuyFullVersion, new Vector2(290, 100), Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, 0.50f);
                spriteBatch.DrawString(spriteFont, GalveTec.Properties.Strings.BuyFullVersion, new Vector2(292, 102), Color.Black, 0, Vector2.Zero, 1f, SpriteEffects.None, 0.60f);
                if (showGuideButton)
                {
                    spriteBatch.DrawString(spriteFont, GalveTec.Properties.Strings.ShowMarketplace,
                        new Vector2(320, 630), Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, 0.50f);
                    spriteBatch.DrawString(spriteFont, GalveTec.Properties.Strings.ShowMarketplace,
                        new Vector2(322, 632), Color.Black, 0, Vector2.Zero, 1f, SpriteEffects.None, 0.60f);

                    // At 0.3 scale the 78×80 source becomes about 23×24 pixels next to its
                    // caption.
                    spriteBatch.Draw(UiItems, 
                        new Vector2(290, 635), 
                        A, 
                        Color.White, 0.0f, new Vector2(0.0f, 0.0f), .3f,
                        SpriteEffects.None, 0.0f);
                }
                
                    spriteBatch.DrawString(spriteFont, GalveTec.Properties.Strings.BackToDemo, 
                        new Vector2(720, 630), Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, 0.50f);
                    spriteBatch.DrawString(spriteFont, GalveTec.Properties.Strings.BackToDemo, 
                        new Vector2(722, 632), Color.Black, 0, Vector2.Zero, 1f, SpriteEffects.None, 0.60f);

                    spriteBatch.Draw(UiItems, 
                        new Vector2(690, 635), 
                        B, 
                        Color.White, 0.0f, new Vector2(0.0f, 0.0f), .3f,
                        SpriteEffects.None, 0.0f);

                    // replay feature description art
                    spriteBatch.DrawString(spriteFont, SalesText1,
                       new Vector2(320, 490), Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, 0.50f);
                    spriteBatch.DrawString(spriteFont, SalesText1,
                        new Vector2(322, 492), Color.Black, 0, Vector2.Zero, 1f, SpriteEffects.None, 0.60f);

                    spriteBatch.DrawString(spriteFont, SalesText2,
                       new Vector2(390, 540), Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, 0.50f);
                    spriteBatch.DrawString(spriteFont, SalesText2,
                        new Vector2(392, 542), Color.Black, 0, Vector2.Zero, 1f, SpriteEffects.None, 0.60f);

            }
            #endregion


            // During a fade the old picture sits at layer depth 1.0 and the new one at 0.90; with
            // BackToFront sorting the lower depth is drawn later, so the new picture fades in over
            // the old one whatever the code order of these two passes.
            if (transitionActive)
            {
                // save current picture for future use
                transitionWasActive = true;

                #region First draw currentPicture
                // The outgoing picture is drawn opaque at depth 1.0. Sales pictures are drawn only
                // while the sales textures are loaded, so after unloading these branches draw
                // nothing.
                if (currentPicture != textureChoice.empty)
                    switch (currentPicture)
                    {
                        case textureChoice.l1:
                            spriteBatch.Draw(l1, new Rectangle(0, 0, 1280, 720),
                            null, Color.White, 0, new Vector2(0, 0), SpriteEffects.None, 1f);

                            break;
                        case textureChoice.l2:
                            spriteBatch.Draw(l2, new Rectangle(0, 0, 1280, 720),
                            null, Color.White, 0, new Vector2(0, 0), SpriteEffects.None, 1f);

                            break;
                        case textureChoice.l3:
                            spriteBatch.Draw(l3, new Rectangle(0, 0, 1280, 720),
                            null, Color.White, 0, new Vector2(0, 0), SpriteEffects.None, 1f);

                            break;

                        case textureChoice.l4:
                            spriteBatch.Draw(l4, new Rectangle(0, 0, 1280, 720),
                            null, Color.White, 0, new Vector2(0, 0), SpriteEffects.None, 1f);

                            break;
                        case textureChoice.l5:
                            spriteBatch.Draw(l5, new Rectangle(0, 0, 1280, 720),
                            null, Color.White, 0, new Vector2(0, 0), SpriteEffects.None, 1f);

                            break;
                        case textureChoice.s1:
                            if (salesTexturesArmed)
                                spriteBatch.Draw(s1, new Rectangle(0, 0, 1280, 720),
                                 null, Color.White, 0, new Vector2(0, 0), SpriteEffects.None, 1f);

                            break;
                        case textureChoice.s2:
                            if (salesTexturesArmed)
                                spriteBatch.Draw(s2, new Rectangle(0, 0, 1280, 720),
                            null, Color.White, 0, new Vector2(0, 0), SpriteEffects.None, 1f);

                            break;
                        case textureChoice.s3:
                            if (salesTexturesArmed)
                                spriteBatch.Draw(s3, new Rectangle(0, 0, 1280, 720),
                            null, Color.White, 0, new Vector2(0, 0), SpriteEffects.None, 1f);

                            break;

                        case textureChoice.s4:
                            if (salesTexturesArmed)
                                spriteBatch.Draw(s4, new Rectangle(0, 0, 1280, 720),
                            null, Color.White, 0, new Vector2(0, 0), SpriteEffects.None, 1f);

                            break;
                        case textureChoice.s5:
                            if (salesTexturesArmed)
                                spriteBatch.Draw(s5, new Rectangle(0, 0, 1280, 720),
                            null, Color.White, 0, new Vector2(0, 0), SpriteEffects.None, 1f);

                            break;
                        case textureChoice.s6:
                            if (salesTexturesArmed)
                                spriteBatch.Draw(s6, new Rectangle(0, 0, 1280, 720),
                            null, Color.White, 0, new Vector2(0, 0), SpriteEffects.None, 1f);

                            break;
                        case textureChoice.s7:
                            if (salesTexturesArmed)
                                spriteBatch.Draw(s7, new Rectangle(0, 0, 1280, 720),
                            null, Color.White, 0, new Vector2(0, 0), SpriteEffects.None, 1f);

                            break;

                        case textureChoice.s8:
                            if (salesTexturesArmed)
                                spriteBatch.Draw(s8, new Rectangle(0, 0, 1280, 720),
                            null, Color.White, 0, new Vector2(0, 0), SpriteEffects.None, 1f);

                            break;
                        case textureChoice.s9:
                            if (salesTexturesArmed)
                                spriteBatch.Draw(s9, new Rectangle(0, 0, 1280, 720),
                            null, Color.White, 0, new Vector2(0, 0), SpriteEffects.None, 1f);

                            break;

                        case textureChoice.startScreen:
                            spriteBatch.Draw(startScreen, new Rectangle(0, 0, 1280, 720),
                            null, Color.White, 0, new Vector2(0, 0), SpriteEffects.None, 1f);

                            break;

                        case textureChoice.menuScreen:
                            spriteBatch.Draw(menuScreen, new Rectangle(0, 0, 1280, 720),
                            null, Color.White, 0, new Vector2(0, 0), SpriteEffects.None, 1f);

                            break;

                        // Covers obvovan. The null test matters because terrain loading drops the
                        // Obvovan reference.
                        default:
                            // we assume, obvovan is ready,...
                            if (Obvovan != null)
                                spriteBatch.Draw(Obvovan, new Rectangle(0, 0, 1280, 720),
                                null, Color.White, 0, new Vector2(0, 0), SpriteEffects.None, 1f);

                            break;

                    }
                #endregion

                #region Second draw newPicture
                // The incoming picture goes one layer in front at 0.9, with alpha
                // transitionFactor, so it gradually covers the old one.
                if (newPicture != textureChoice.empty)
                    switch (newPicture)
                    {
                        case textureChoice.l1:
                            spriteBatch.Draw(l1, new Rectangle(0, 0, 1280, 720),
                            null, new Color(Color.White, transitionFactor), 0, new Vector2(0, 0), SpriteEffects.None, 0.90f);

                            break;
                        case textureChoice.l2:
                            spriteBatch.Draw(l2, new Rectangle(0, 0, 1280, 720),
                            null, new Color(Color.White, transitionFactor), 0, new Vector2(0, 0), SpriteEffects.None, 0.90f);

                            break;
                        case textureChoice.l3:
                            spriteBatch.Draw(l3, new Rectangle(0, 0, 1280, 720),
                            null, new Color(Color.White, transitionFactor), 0, new Vector2(0, 0), SpriteEffects.None, 0.90f);

                            break;

                        case textureChoice.l4:
                            spriteBatch.Draw(l4, new Rectangle(0, 0, 1280, 720),
                            null, new Color(Color.White, transitionFactor), 0, new Vector2(0, 0), SpriteEffects.None, 0.90f);

                            break;
                        case textureChoice.l5:
                            spriteBatch.Draw(l5, new Rectangle(0, 0, 1280, 720),
                            null, new Color(Color.White, transitionFactor), 0, new Vector2(0, 0), SpriteEffects.None, 0.90f);

                            break;

                         case textureChoice.s1:
                            if (salesTexturesArmed)
                            spriteBatch.Draw(s1, new Rectangle(0, 0, 1280, 720),
                            null, new Color(Color.White, transitionFactor), 0, new Vector2(0, 0), SpriteEffects.None, 0.90f);

                            break;
                        case textureChoice.s2:
                            if (salesTexturesArmed)
                            spriteBatch.Draw(s2, new Rectangle(0, 0, 1280, 720),
                            null, new Color(Color.White, transitionFactor), 0, new Vector2(0, 0), SpriteEffects.None, 0.90f);

                            break;
                        case textureChoice.s3:
                            if (salesTexturesArmed)
                            spriteBatch.Draw(s3, new Rectangle(0, 0, 1280, 720),
                            null, new Color(Color.White, transitionFactor), 0, new Vector2(0, 0), SpriteEffects.None, 0.90f);

                            break;

                        case textureChoice.s4:
                            if (salesTexturesArmed)
                            spriteBatch.Draw(s4, new Rectangle(0, 0, 1280, 720),
                            null, new Color(Color.White, transitionFactor), 0, new Vector2(0, 0), SpriteEffects.None, 0.90f);

                            break;
                        case textureChoice.s5:
                            if (salesTexturesArmed)
                            spriteBatch.Draw(s5, new Rectangle(0, 0, 1280, 720),
                            null, new Color(Color.White, transitionFactor), 0, new Vector2(0, 0), SpriteEffects.None, 0.90f);

                            break;

                        case textureChoice.s6:
                            if (salesTexturesArmed)

                            spriteBatch.Draw(s6, new Rectangle(0, 0, 1280, 720),
                            null, new Color(Color.White, transitionFactor), 0, new Vector2(0, 0), SpriteEffects.None, 0.90f);

                            break;
                        case textureChoice.s7:
                            if (salesTexturesArmed)
                            spriteBatch.Draw(s7, new Rectangle(0, 0, 1280, 720),
                            null, new Color(Color.White, transitionFactor), 0, new Vector2(0, 0), SpriteEffects.None, 0.90f);

                            break;
                        case textureChoice.s8:
                            if (salesTexturesArmed)
                                spriteBatch.Draw(s8, new Rectangle(0, 0, 1280, 720),
                            null, new Color(Color.White, transitionFactor), 0, new Vector2(0, 0), SpriteEffects.None, 0.90f);

                            break;
                        case textureChoice.s9:
                            if (salesTexturesArmed)

                                spriteBatch.Draw(s9, new Rectangle(0, 0, 1280, 720),
                            null, new Color(Color.White, transitionFactor), 0, new Vector2(0, 0), SpriteEffects.None, 0.90f);

                            break;

                        case textureChoice.startScreen:
                            spriteBatch.Draw(startScreen, new Rectangle(0, 0, 1280, 720),
                            null, new Color(Color.White, transitionFactor), 0, new Vector2(0, 0), SpriteEffects.None, 0.90f);

                            break;

                        case textureChoice.menuScreen:
                            spriteBatch.Draw(menuScreen, new Rectangle(0, 0, 1280, 720),
                            null, new Color(Color.White, transitionFactor), 0, new Vector2(0, 0), SpriteEffects.None, 0.90f);

                            break;

                        default:
                            // we assume, obvovan is ready,...
                            spriteBatch.Draw(Obvovan, new Rectangle(0, 0, 1280, 720),
                                null, new Color(Color.White, transitionFactor), 0, new Vector2(0, 0), SpriteEffects.None, 0.90f);

                            break;
                    }
                #endregion
            }
            else
            {
                // if still active, this will be
                // the designated picture
                if (transitionWasActive)
                    currentPicture = newPicture;
                // start new sequences by first assuring next one is a transition sequence
                transitionWasActive = false;

                #region Draw currentPicture
                // Outside a fade the settled picture is drawn opaque at 0.9, the same depth the
                // incoming picture used, so the end of a fade causes no jump in ordering.
                if (currentPicture != textureChoice.empty)
                    switch (currentPicture)
                    {
                        case textureChoice.l1:
                            spriteBatch.Draw(l1, new Rectangle(0, 0, 1280, 720),
                            null, Color.White, 0, new Vector2(0, 0), SpriteEffects.None, 0.90f);

                            break;
                        case textureChoice.l2:
                            spriteBatch.Draw(l2, new Rectangle(0, 0, 1280, 720),
                            null, Color.White, 0, new Vector2(0, 0), SpriteEffects.None, 0.90f);

                            break;
                        case textureChoice.l3:
                            spriteBatch.Draw(l3, new Rectangle(0, 0, 1280, 720),
                            null, Color.White, 0, new Vector2(0, 0), SpriteEffects.None, 0.90f);

                            break;

                        case textureChoice.l4:
                            spriteBatch.Draw(l4, new Rectangle(0, 0, 1280, 720),
                            null, Color.White, 0, new Vector2(0, 0), SpriteEffects.None, 0.90f);

                            break;
                        case textureChoice.l5:
                            spriteBatch.Draw(l5, new Rectangle(0, 0, 1280, 720),
                            null, Color.White, 0, new Vector2(0, 0), SpriteEffects.None, 0.90f);

                            break;

                        case textureChoice.s1:
                            if (salesTexturesArmed)
                                spriteBatch.Draw(s1, new Rectangle(0, 0, 1280, 720),
                             null, Color.White, 0, new Vector2(0, 0), SpriteEffects.None, 0.90f);

                            break;
                        case textureChoice.s2:
                            if (salesTexturesArmed)
                                spriteBatch.Draw(s2, new Rectangle(0, 0, 1280, 720),
                            null, Color.White, 0, new Vector2(0, 0), SpriteEffects.None, 0.90f);

                            break;
                        case textureChoice.s3:
                            if (salesTexturesArmed)
                                spriteBatch.Draw(s3, new Rectangle(0, 0, 1280, 720),
                            null, Color.White, 0, new Vector2(0, 0), SpriteEffects.None, 0.90f);

                            break;

                        case textureChoice.s4:
                            if (salesTexturesArmed)

                                spriteBatch.Draw(s4, new Rectangle(0, 0, 1280, 720),
                            null, Color.White, 0, new Vector2(0, 0), SpriteEffects.None, 0.90f);

                            break;
                        case textureChoice.s5:
                            if (salesTexturesArmed)

                                spriteBatch.Draw(s5, new Rectangle(0, 0, 1280, 720),
                            null, Color.White, 0, new Vector2(0, 0), SpriteEffects.None, 0.90f);

                            break;

                        case textureChoice.s6:
                            if (salesTexturesArmed)

                                spriteBatch.Draw(s6, new Rectangle(0, 0, 1280, 720),
                            null, Color.White, 0, new Vector2(0, 0), SpriteEffects.None, 0.90f);

                            break;
                        case textureChoice.s7:
                            if (salesTexturesArmed)

                                spriteBatch.Draw(s7, new Rectangle(0, 0, 1280, 720),
                            null, Color.White, 0, new Vector2(0, 0), SpriteEffects.None, 0.90f);

                            break;
                        case textureChoice.s8:
                            if (salesTexturesArmed)

                                spriteBatch.Draw(s8, new Rectangle(0, 0, 1280, 720),
                            null, Color.White, 0, new Vector2(0, 0), SpriteEffects.None, 0.90f);

                            break;
                        case textureChoice.s9:
                            if (salesTexturesArmed)

                                spriteBatch.Draw(s9, new Rectangle(0, 0, 1280, 720),
                            null, Color.White, 0, new Vector2(0, 0), SpriteEffects.None, 0.90f);

                            break;

                        case textureChoice.startScreen:
                            spriteBatch.Draw(startScreen, new Rectangle(0, 0, 1280, 720),
                            null, Color.White, 0, new Vector2(0, 0), SpriteEffects.None, 0.90f);

                            break;

                        case textureChoice.menuScreen:
                            spriteBatch.Draw(menuScreen, new Rectangle(0, 0, 1280, 720),
                            null, Color.White, 0, new Vector2(0, 0), SpriteEffects.None, 0.90f);

                            break;

                        default:
                            // we assume, obvovan is ready,...
                            spriteBatch.Draw(Obvovan, new Rectangle(0, 0, 1280, 720),
                                null, Color.White, 0, new Vector2(0, 0), SpriteEffects.None, 0.90f);

                            break;
                    }
                #endregion
            }
            // Every Draw path ends here, so Begin and End always pair up regardless of which scene
            // flags are set.
            spriteBatch.End();
        }
        #endregion

        #region Functions for Scene Switch Control... starting with: Begin Terrain Select, Loading, Sales Screen
        /// <summary>
        /// Reseeding with the caller's value makes the later sequence of loading pictures
        /// repeatable for a given seed. Clearing StartScreenActive stops the start-screen stage
        /// logic in Update.
        /// </summary>
        public void StartTerrainSelect(int randomSeed)
        {
            this.random = new Random(randomSeed);

            this.StartScreenActive = false;
            this.terrainSelectActive = true;

            // The stage-two title text disappears immediately because StartScreenActive is now
            // false, while the title picture fades out under the menu picture.
            this.LoadNextPicture(textureChoice.menuScreen);
        }

        /// <summary>
        /// Hides the terrain-select captions and shows the loading caption and heading sign from
        /// the next Draw on.
        /// </summary>
        public void StartTerrainLoading()
        {
            this.terrainSelectActive = false;
            this.terrainLoadingActive = true;

            // Picks the first loading picture at once instead of waiting for the 8-second timer in
            // Update.
            this.NextRandomLoadingTerrainPicture();

        }

        public void StartSalesScreen()
        {
            // aktiv
            this.salesScreenActive = true;

            // den timer wieder auf 0 bringen:
            this.SalesScreenTimer = TimeSpan.Zero;

            // wichtig ist nun, dass das currentPicture NICHT gesetzt wird,
            // ansonsten wird durch den Transitions-Effekt immer ein zu
            // grosses Bild angezeigt,
            // anstelle des aktuellen...

            this.currentPicture = textureChoice.empty;

            // Chooses the first picture immediately, continuing the cycle from wherever
            // salesScreenIndex stopped on an earlier sales screen.
            this.NextSalesPicture();
        }

        /// <summary>
        /// Only flips the highlight; Draw reads the flag each frame to decide which option is
        /// enlarged and where the arrow goes.
        /// </summary>
        public void TerrainSelectOtherOption()
        {
            // toggle between small and wide map:
            terrainSelectSmall = !terrainSelectSmall;
        }

        /// <summary>
        /// Leaves both picture choices as they are and only restarts the fade clock. After a
        /// completed fade currentPicture already equals newPicture, so the same picture fades in
        /// over itself for one second.
        /// </summary>
        public void ShowMapMenuPicture()
        {
            // Transition time reset ergibt automatisch den
            // wechsel zum angemeldeten Texture
            TransitionTime = TimeSpan.Zero;
        }


        /// <summary>
        /// Same effect as ShowMapMenuPicture: newPicture fades in again for one second, and the
        /// captions that wait for the fade to end are hidden meanwhile.
        /// </summary>
        public void ShowSalesPicture()
        {
            // just restart the transition
            TransitionTime = TimeSpan.Zero;
        }
        #endregion
    }
}
