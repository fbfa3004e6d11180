#region Using Statements
using System;
using System.Threading;
using System.IO;
using System.IO.IsolatedStorage;
using System.Globalization;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;
using ObroNex;
using GalveTec.Properties;
#endregion

namespace GalveTec
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Drives the trial-mode sales screen. It is Off until the aircraft climbs clear of the
        /// ground, Armed while it has been airborne, and On once an armed aircraft comes back near
        /// the ground in trial mode or the trial timer runs out. A crash puts it back to Off, and
        /// leaving the sales screen does the same.
        /// </summary>
        private enum SalesScreenTriggerStatus
        {
            /// <summary>
            /// No sales screen is pending; Update arms it when the aircraft rises more than 0.235
            /// above the terrain under it without a crash.
            /// </summary>
            Off,
            /// <summary>
            /// The aircraft has been airborne; in trial mode, dropping below 0.215 above the
            /// terrain turns it On, so the aircraft must come down 0.02 below the arming height
            /// before the screen appears.
            /// </summary>
            Armed,
            /// <summary>
            /// Update handles only the sales screen keys and Draw draws only the picture show until
            /// the player buys with A or dismisses with B.
            /// </summary>
            On,
        };

        /// <summary>
        /// Edge length of the full terrain in scene units. Aircraft and camera positions are
        /// clamped to this range widened by ViewDistance on each side, with the map running toward
        /// positive X and negative Z, so X stays in -3072 to 11264 and Z in -11264 to 3072.
        /// </summary>
        private const int fullMapSize = 8192;

        GraphicsDeviceManager graphics;
        GraphicsDevice device;
        SpriteBatch spriteBatch;
        /// <summary>
        /// Playing time gathered in trial mode; after 180 seconds, as soon as no settings or replay
        /// menu is open, it turns the sales screen on and restarts from zero.
        /// </summary>
        TimeSpan trialTime = TimeSpan.Zero;
        /// <summary>
        /// Set on every frame the window is not active, when all volumes are muted. The first later
        /// flying frame with a connected pad only restores the saved volumes and clears this flag;
        /// the rest of the flight update waits one frame.
        /// </summary>
        bool gameWasInactive = false;

        #region Controller, Guide and Settings

        /// <summary>
        /// Input of this frame and of the frame before. A button counts as a single press only when
        /// it is Pressed now and was Released in the last state, so holding it fires once. The last
        /// states are advanced only after the start screen is gone.
        /// </summary>
        KeyboardState currentKeyboardState;
        GamePadState currentGamePadState;
        KeyboardState lastKeyboardState;
        GamePadState lastGamePadState;
        /// <summary>
        /// Set when the controlling pad disconnects. It stays set, with the connection screen
        /// shown, until A is pressed on the reconnected pad, and while it is set the rest of the
        /// flight update does not run.
        /// </summary>
        bool reconnectRequest = false;

        /// <summary>
        /// Frame counters for stick auto-repeat in menus and terrain selection. A deflection past
        /// 0.2 fires at once and reloads the counter with 4, then the counter counts down on each
        /// held frame, so the step fires again on every fifth frame. They only count down while the
        /// stick is held, so a new deflection may first use up a leftover count.
        /// </summary>
        int stickInputUp = 0;
        int stickInputDown = 0;
        int stickInputLeft = 0;
        int stickInputRight = 0;
        /// <summary>
        /// One-step navigation flags, cleared at the start of every frame after the start screen
        /// and set by D-pad presses or stick repeat; the menu code further down reads them to move
        /// one item or change a value by one step.
        /// </summary>
        bool upSingle = false, downSingle = false, leftSingle = false, rightSingle = false;

        /// <summary>
        /// Culture read at construction and passed to the HUD's Draw call each frame.
        /// </summary>
        CultureInfo culture;
        /// <summary>
        /// Holds the controlling player, sign-in, storage device and queued Guide messages. Update
        /// calls its Update every frame and checks its busy and pauseForGuide flags before acting
        /// on device, save or load requests.
        /// </summary>
        GuideInteraction guideInteraction;

        /// <summary>
        /// Current sales-screen state; it starts at Off, the enum's default value.
        /// </summary>
        SalesScreenTriggerStatus SalesScreenTrigger;
        /// <summary>
        /// Makes the sales picture start only on the first frame of a showing; it is cleared again
        /// when the screen is left by A or B.
        /// </summary>
        bool salesScreenStarted = false;

        /// <summary>
        /// True while the start, terrain-select or loading screens own Update and Draw. It is
        /// cleared when the loader thread reports finished and set again by LoadTerrain, so an
        /// island switch in flight returns to the loading screen.
        /// </summary>
        bool menusRunning = true;
        /// <summary>
        /// True until Start is pressed on the start screen; while set, Update only handles music,
        /// the courtesy skip and Start, and Draw only the picture show.
        /// </summary>
        bool startScreenActive = true;
        /// <summary>
        /// Set until settings are first loaded successfully: the first load applies them and resets
        /// the flight, later loads apply without a reset. It is also cleared when the player starts
        /// without a valid sign-in, so a later load never resets the flight.
        /// </summary>
        bool firstSettingsLoad = true;
        /// <summary>
        /// Settings and menu state shared with the HUD and the replay code; Update drives its menu
        /// and editing flags directly and reads its volumes, layouts and start position.
        /// </summary>
        UserSettings settings;

        #endregion

        #region Terrain loading

        /// <summary>
        /// Worker thread running BackgroundLoader; every LoadTerrain call creates and starts a new
        /// one.
        /// </summary>
        Thread backgroundLoadingThread;
        /// <summary>
        /// Chooses the large or small island for BackgroundLoader and PositionAircraft; it is
        /// toggled from the graphics menu and passed to replay save and load calls.
        /// </summary>
        bool loadLargeMap = false;
        /// <summary>
        /// Set by LoadTerrain so the menu branch of Update polls the loader's progress and finish
        /// flags.
        /// </summary>
        bool loadingTerrain = false;
        /// <summary>
        /// Progress shown as current / max. BackgroundLoader and its file readers add one per file
        /// read, and LoadTerrain sets the maximum to the number of files for the chosen island.
        /// </summary>
        int maxLoadingValue = 0;
        int currentLoadingValue = 0;
        /// <summary>
        /// Written by the loader thread and read by Update, hence volatile. The first says the
        /// counter changed and is cleared once the screen text is rebuilt; the second is the
        /// loader's last write and ends the loading screen.
        /// </summary>
        volatile bool newLoadingValueAvailable = false;
        volatile bool terrainLoadingFinished = false;

        #endregion

        #region Sound
        // AUDIO
        AudioEngine AudioEngine;
        /// <summary>
        /// Engine and stall sounds of the aircraft, placed in 3D each frame with Apply3DSound; its
        /// volume is zero while the window is inactive or the sales screen shows.
        /// </summary>
        VDAudioAircraft ObroNexAudio;
        VDAudioMusic VDAudioMusic;
        VDAudioFX VDAudioFX;
        /// <summary>
        /// Listener follows camera1 and emitter follows the aircraft; both positions are multiplied
        /// by 10 into physics units before Apply3DSound.
        /// </summary>
        AudioEmitter audioEmitter;
        AudioListener audioListener;
        /// <summary>
        /// Guards the start screen so its music is started only on its first frame.
        /// </summary>
        bool startMusic = false;
#endregion

        #region Scene Settings

        /// <summary>
        /// Sky colour used to clear the back buffer outside wireframe mode; it has the same values
        /// as the effect's BrightSky parameter.
        /// </summary>
        Color backgroundColor;

        // CAMERA
        CameraObject camera1;
        CameraObject cameraHead;
        /// <summary>
        /// Set while the follow camera was pushed out of the terrain in the last frame. While it is
        /// set, cameraValidAircraftZ is not refreshed from the camera, so each contact frame
        /// restores the camera elevation from it and lowers it by 0.3.
        /// </summary>
        bool cameraGroundContact;
        float cameraValidAircraftZ;
        /// <summary>
        /// Second camera, moved by the sticks instead of camera1 when moveDebuggingCamera is set
        /// and used for drawing when debuggingCameraActive is set.
        /// </summary>
        CameraObject camera2;
        /// <summary>
        /// Sun cameras for the three shadow maps; LoadContent gives them shadow levels 1 to 3, and
        /// each frame they sit at sunPosition and look at sunLookAt1 to sunLookAt3.
        /// </summary>
        CameraObject cameraSunShadow1;
        CameraObject cameraSunShadow2;
        CameraObject cameraSunShadow3;
        /// <summary>
        /// Free-camera speed toggle on the left stick click: translation per unit of stick
        /// deflection becomes 0.05 instead of 2.
        /// </summary>
        bool slowMoveMode;
        /// <summary>
        /// Camera flags derived from camera1Mode in the camera configuration switch each frame; the
        /// camera update and Draw read these flags rather than the mode itself.
        /// </summary>
        bool followAircraftModeStatic;
        bool followAircraftModeStableHor;
        bool freeCam;
        bool insideAircraft;
        bool debuggingCameraActive;
        bool moveDebuggingCamera;

        // DEBUGGING
        bool debugMode; // TRUE = NO TEXTURE, ONLY NORMAL VALUES 

        // MODELL DATA
        CameraMode camera1Mode = CameraMode.InsideAircraft;
        /// <summary>
        /// True in every follow and inside mode; only then does stick input steer the aircraft, and
        /// it selects the follow branch of the camera update.
        /// </summary>
        bool followAircraftMode = true;
        AircraftObject aircraft;
        /// <summary>
        /// Physics model of the aircraft. Its positions are ten times the scene's, so Position_wd
        /// is divided by 10 for the scene and start positions are multiplied by 10 before
        /// InitializeSimulation.
        /// </summary>
        ObroNex.Aircraft planePhysics;
        /// <summary>
        /// Frames left to keep the last non-zero vibration once rumble has dropped to zero;
        /// SetControllerRumble reloads it with 6 on every non-zero frame.
        /// </summary>
        int rumbleCounter = 0;
        TowerObject tower;
        Building hangar1;
        Trees IslandTrees;
        /// <summary>
        /// Crash effect (dirt or water) with its timers and water ring positions; its state is
        /// saved into replayRecoverData when a replay starts and written back when it ends.
        /// </summary>
        Crash planeCrash;
        bool forceCrash = false;
        int crashReason = 0; // 1 - tree, 2- Ground, 3 - wheels//

        float cameraSpeed = 0.5f;
        /// <summary>
        /// Thrust vector handed to the physics model; only X is written, as the power fraction
        /// times the model's maximum X thrust.
        /// </summary>
        Vector3 planeThrustVector = Vector3.Zero;

        //	WORLD DATA
        Replay replay;
        /// <summary>
        /// True while the replay player moves the aircraft; Back toggles it, and ResetFlight or a
        /// failed replay load clears it.
        /// </summary>
        bool replayActive;
        /// <summary>
        /// Values recorded with every live flying frame: crash and crashed-aircraft visibility and
        /// the displayed speed.
        /// </summary>
        ReplayInfo replayInfo;
        /// <summary>
        /// Crash state, power, flaps and trim saved when a replay starts and written back when it
        /// ends, or in part when a replay load fails or the flight is reset.
        /// </summary>
        ReplayRecoverData replayRecoverData;
        Terrain terrain;
        SkyBox skyBox;
        /// <summary>
        /// World position of the sun: a point 8000 units away in the direction of sunAngles,
        /// re-offset by the camera position every frame. It is used both for lighting and as the
        /// eye point of the three sun cameras.
        /// </summary>
        Vector3 sunPosition;
        /// <summary>
        /// Look-at targets of the three sun cameras: the first is the aircraft, the other two are
        /// ground points ahead of camera1.
        /// </summary>
        Vector3 sunLookAt1;
        Vector3 sunLookAt2;
        Vector3 sunLookAt3;
        /// <summary>
        /// Sun elevation (X) and heading (Y) in radians. The sun menu keeps X roughly between -0.87
        /// and -0.22 in steps of 0.05 and wraps Y into 0 to 2π.
        /// </summary>
        Vector2 sunAngles;

        Vector3 vR;		// Up vector for camera
        Vector3 vVs;	        // direction vector shadow
        /// <summary>
        /// Vector from camera1 to a ground point: the view direction tilted 22.5° about vR,
        /// stretched until it drops by the camera's height above the terrain.
        /// </summary>
        Vector3 vG;
        /// <summary>
        /// Horizontal forward direction of camera1, used to push the centres of shadow maps 2 and 3
        /// half their size beyond the ground point.
        /// </summary>
        Vector3 vD;
        Vector3 sunCamUp;
        float vGfactor;
        Horizon horizon;
        VectorAirport airport;
        /// <summary>
        /// Only the first arrow is used: it is kept on the terrain two units ahead of camera1, and
        /// the HUD uses its height as the ground level for the second altitude value.
        /// </summary>
        List<Arrow> arrows;
        TestQuad TextureTest;

        // EFFECTS and Render Targets
        DepthStencilBuffer oldBuffer;
        /// <summary>
        /// Shadow render targets with their depth buffers: 2048 × 2048 for level 1 and 1024 × 1024
        /// for levels 2 and 3. Each target gets a depth buffer of its own size, so the bound depth
        /// buffer is never smaller than the target.
        /// </summary>
        RenderTarget2D renderTargetShadow1;
        DepthStencilBuffer stencilBufferShadow1;
        RenderTarget2D renderTargetShadow2;
        DepthStencilBuffer stencilBufferShadow2;
        RenderTarget2D renderTargetShadow3;
        DepthStencilBuffer stencilBufferShadow3;
        /// <summary>
        /// Resolved shadow maps, taken from the targets each frame after they are unbound and
        /// passed to the terrain and airport effects.
        /// </summary>
        Texture2D shadowTexture1;
        Texture2D shadowTexture2;
        Texture2D shadowTexture3;
        /// <summary>
        /// Shared effect for terrain, horizon and sky, switched between its SimpleLight and Sky
        /// techniques; a clone of it renders the airport.
        /// </summary>
        Effect environmentEffect;
        /// <summary>
        /// Terrain surface textures for three surface kinds, a detail texture and water, bound to
        /// both the terrain and the airport effects in Draw.
        /// </summary>
        Texture2D envTexture1;
        Texture2D envTexture2;
        Texture2D envTexture3;
        Texture2D envTexture1_Detail;
        Texture2D envTexture_Water;
        /// <summary>
        /// Phase of the water animation: it grows by 0.1 per flying frame and wraps to zero at
        /// 1000π, or is taken from the replay while one plays.
        /// </summary>
        float virtualTime;

        // DRAW 2D
        HUD hud;
        StatusMessage statusMessage;
        PictureShow pictureShow;
        /// <summary>
        /// True while the aircraft is crashed: the physics step is skipped, the aircraft is hidden
        /// and speed reads zero. crashLastFrame keeps the previous frame's value, so Update can
        /// find the frames where a crash begins or ends.
        /// </summary>
        bool crash;
        bool crashLastFrame;

        // DEBG
        float Xcorr;
        float Ycorr;
        float Zcorr;
        bool stopTrigger;
        bool stopTest;
        /// <summary>
        /// Camera that Draw renders through: camera1, or camera2 when the debugging camera is
        /// active.
        /// </summary>
        CameraObject cam;
        public int planePart;

        Vector3 testPosition = new Vector3(5369.48f, 25.136f, -3788.90f);

        /// <summary>
        /// Margin in scene units added around the map for the aircraft and camera clamps; it is
        /// also passed to the horizon.
        /// </summary>
        int ViewDistance = 3072;

        #endregion

        /// <summary>
        /// Coordinates of the last terrain cell read by BackgroundLoaderSetTerrainData_File.
        /// </summary>
        int currentLoadingValueX;
        int currentLoadingValueY;

        #region Methods

        /// <summary>
        /// Sets up a 1280 × 720 multisampled window with vertical sync, the gamer services
        /// component, the culture for localised strings, the HUD and status message, and a fixed
        /// update rate of 30 a second.
        /// </summary>
        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            graphics.PreferMultiSampling = true;
            graphics.IsFullScreen = false;

            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;

            GamerServicesComponent gamerServices = new GamerServicesComponent(this);
            Components.Add(gamerServices);

            // Localised resource strings follow the system culture.
            Strings.Culture = System.Globalization.CultureInfo.CurrentCulture;
            culture = System.Globalization.CultureInfo.CurrentCulture;
            hud = new HUD();
            statusMessage = new StatusMessage();

            // Fixed step of 1/30 s: the physics step in Update is set to the same 0.0333 s and
            // virtualTime advances per frame, so changing this rate changes the speed of the
            // simulation and the water.
            this.IsFixedTimeStep = true;
            this.TargetElapsedTime = System.TimeSpan.FromSeconds(1.0 / 30.0);
            graphics.SynchronizeWithVerticalRetrace = true;
        }

        /// <summary>
        /// Creates every scene object and the audio engine. base.Initialize then calls LoadContent,
        /// which configures these objects, so they must exist before it; music starts only after
        /// it.
        /// </summary>
        protected override void Initialize()
        {
            guideInteraction = new GuideInteraction();
            guideInteraction.playerIndex = PlayerIndex.One;

            camera1 = new CameraObject();
            camera2 = new CameraObject();
            cameraHead = new CameraObject();
            cameraSunShadow1 = new CameraObject();
            cameraSunShadow2 = new CameraObject();
            cameraSunShadow3 = new CameraObject();
            terrain = new Terrain();
            aircraft = new AircraftObject();
            planePhysics = new ObroNex.Aircraft();
            airport = new VectorAirport();
            skyBox = new SkyBox();
            horizon = new Horizon();
            tower = new TowerObject();
            hangar1 = new Building();
            IslandTrees = new Trees();
            planeCrash = new Crash();
            replay = new Replay();
            // Replay buffer is prepared before any frame can be recorded.
            replay.Init();
            replayActive = false;
            replayInfo = new ReplayInfo();
            replayRecoverData = new ReplayRecoverData();
            arrows = new List<Arrow>();
            arrows.Add(new Arrow());
            TextureTest = new TestQuad();
            // Starting sun angles; ApplySettingsToGame later replaces them with the saved ones.
            sunAngles = new Vector2(-0.47f, -1.518f);
            sunPosition = new Vector3(3000,
                                      0,
                                      0);
            sunLookAt1 = new Vector3(0,
                                    0,
                                    0);
            backgroundColor = new Color(new Vector3(0.68f, 0.85f, 0.9f));
            menusRunning = true;
            startScreenActive = true;
            settings = new UserSettings();

            // XACT project shared by the three audio wrappers; Update calls AudioEngine.Update
            // once per frame.
            AudioEngine = new AudioEngine("Content\\Audio\\Aircraft_16.xgs");
            ObroNexAudio = new VDAudioAircraft();
            ObroNexAudio.Initialize(AudioEngine);
            ObroNexAudio.VolumeInside = 1.0f;
            VDAudioMusic = new VDAudioMusic();
            VDAudioMusic.Initialize(AudioEngine);
            VDAudioFX = new VDAudioFX();
            VDAudioFX.Initialize(AudioEngine);
            audioListener = new AudioListener();
            audioEmitter = new AudioEmitter();
            base.Initialize();

            VDAudioMusic.PlayMusic(VDAudioMusic.MusicTitle.AngelicDisko);
            VDAudioMusic.Volume = 1.0f;
        }
        /// <summary>
        /// Loads fonts, textures, effects and models, builds the shadow render targets and starts
        /// the physics model at the configured start position. The aircraft effect is cloned for
        /// the tower, hangar and test quad, the tree effect for the arrow and the environment
        /// effect for the airport, so each object keeps its own parameter values.
        /// </summary>
        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            device = graphics.GraphicsDevice;
            pictureShow = new PictureShow();
            // The picture show draws the start, terrain-select, loading and sales screens and
            // needs the trial state for them.
            pictureShow.Init(ref device, Content, Guide.IsTrialMode);

            spriteBatch = new SpriteBatch(device);
            hud.spriteBatch = new SpriteBatch(device);
            hud.spriteFont = Content.Load<SpriteFont>("ScreenFont");
            hud.Instruments = Content.Load<Texture2D>("Instruments13");
            hud.Init();
            // false selects the instrument layout for the cockpit view, the starting camera mode.
            hud.SetInstrumentPosition(false, ref settings);

            statusMessage.spriteBatch = new SpriteBatch(device);
            statusMessage.spriteFont = Content.Load<SpriteFont>("ScreenFont");

            // Main and debugging cameras are set up with true, the sun cameras with false and a
            // shadow level 1 to 3 matching the three render targets.
            camera1.Init(device, true);
            camera1.followAircraft = true;
            camera2.Init(device, true);
            cameraSunShadow1.Init(device, false);
            cameraSunShadow1.SetShadowLevel(1);
            cameraSunShadow2.Init(device, false);
            cameraSunShadow2.SetShadowLevel(2);
            cameraSunShadow3.Init(device, false);
            cameraSunShadow3.SetShadowLevel(3);
            skyBox.Init(device, 3000);
            TextureTest.Init(device, false);

            environmentEffect = Content.Load<Effect>("EnvironmentShadowShader");

            // Fixed lighting colours of the environment effect; Draw sets the per-frame
            // parameters.
            environmentEffect.CurrentTechnique = environmentEffect.Techniques["SimpleLight"];
            environmentEffect.Parameters["MaterialColor"].SetValue(new Vector3(0.8f, 0.3f, 0.1f));
            environmentEffect.Parameters["AmbientColor"].SetValue(new Vector3(0.1f, 0.1f, 0.1f));
            environmentEffect.Parameters["SpecularColor"].SetValue(new Vector3(1f, 0.9f, 0.9f));
            environmentEffect.Parameters["BrightSky"].SetValue(new Vector3(0.68f, 0.85f, 0.9f));
            environmentEffect.Parameters["DarkSky"].SetValue(new Vector3(0.0f, 0.025f, 0.1f));

            envTexture1 = Content.Load<Texture2D>("Gras_256_2");
            envTexture2 = Content.Load<Texture2D>("Fels_top_256_2");
            envTexture3 = Content.Load<Texture2D>("Fels_256_3");
            envTexture1_Detail = Content.Load<Texture2D>("Gras_256_mono2");
            envTexture_Water = Content.Load<Texture2D>("WasserTest512_6");

            PresentationParameters pp = device.PresentationParameters;

            renderTargetShadow1 = new RenderTarget2D(device, 2048, 2048, 1, SurfaceFormat.Color);
            stencilBufferShadow1 = new DepthStencilBuffer(device, 2048, 2048, device.DepthStencilBuffer.Format);

            renderTargetShadow2 = new RenderTarget2D(device, 1024, 1024, 1, SurfaceFormat.Color);
            stencilBufferShadow2 = new DepthStencilBuffer(device, 1024, 1024, device.DepthStencilBuffer.Format);

            renderTargetShadow3 = new RenderTarget2D(device, 1024, 1024, 1, SurfaceFormat.Color);
            stencilBufferShadow3 = new DepthStencilBuffer(device, 1024, 1024, device.DepthStencilBuffer.Format);

            aircraft.model = Content.Load<Model>("grob26_conv");
            aircraft.texture = Content.Load<Texture2D>("G115MainTexture6");
            aircraft.objectEffect = Content.Load<Effect>("AircraftShader");
            aircraft.position = new Vector3(5377.2f, 25.136f, -3779.2f);
            aircraft.scale = 1.0f;
            aircraft.Init();

            // Starting power fraction, the same value ResetFlight uses.
            aircraft.powerPercentage = 0.01f;

            // Physics data is stored as texture pixels; GetTextureBytes unpacks them into B, G, R,
            // A bytes for planePhysics.Init.
            Texture2D t2dData = Content.Load<Texture2D>("VDData_202");
            byte[] tempData = GetTextureBytes(t2dData);
            planePhysics.Init(ref tempData, 0);

           
            // Position for Dev
            Quaternion orientation = new Quaternion();
            orientation = Quaternion.Identity;
            Vector3 startVelocity = Vector3.Zero;

            // Same start sequence as ResetPhysics: PositionAircraft writes power, flaps and trim
            // straight into the aircraft fields through ref, so airborne starts reach the physics
            // below, and the start position is multiplied by 10 into physics units.
            Vector3 startPosition = PositionAircraft(ref settings, ref aircraft.powerPercentage, ref aircraft.flaps, ref aircraft.trim, ref startVelocity, out orientation);

            planePhysics.InitializeSimulation(startVelocity, Vector3.Zero, startPosition * 10.0f, orientation);
            // Flaps are stored negative in the aircraft and handed to physics with the sign
            // flipped.
            planePhysics.FlapsDeflection =-aircraft.flaps;
            planePhysics.ElevatorDeflection = 0;
            // Thrust along the aircraft X axis as a fraction of the maximum: 0.01 of full thrust,
            // or 0.02 if PositionAircraft chose an airborne start.
            planeThrustVector.X=aircraft.powerPercentage * planePhysics.ThrustMax_ac.X;
            planePhysics.Thrust_ac = planeThrustVector;
            planePhysics.Trim = aircraft.trim;
            // Aircraft object takes its centre of gravity from the physics model.
            aircraft.centerOfGravity = planePhysics.CoG_ac;

            // Tower and hangar get their own clones of the aircraft effect, so setting parameters
            // for one does not change the others.
            tower.effect = aircraft.objectEffect.Clone(device);
            tower.texture = Content.Load<Texture2D>("TowerTexture2");
            tower.Init(device);
            tower.position = new Vector3(5404.8f, 25f, -3770.64f);
            tower.rotation = new Vector3(0, MathHelper.ToRadians(36f), 0);

            hangar1.model = Content.Load<Model>("Hangar N2_conv");
            hangar1.effect = aircraft.objectEffect.Clone(device);
            hangar1.texture = Content.Load<Texture2D>("Textur Hangar VII");
            hangar1.Init(device);
            // One hangar model is drawn at two positions with the same rotation.
            hangar1.position[0] = new Vector3(5419.4f, 25.5f, -3749.27f);
            hangar1.position[1] = new Vector3(5427f, 25.5f, -3738.96f);
            hangar1.rotation = new Vector3(0, MathHelper.ToRadians(306f), 0);
            hangar1.scale = 0.5f;

            planeCrash.effect = Content.Load<Effect>("AircraftShader");
            planeCrash.textureCrashDirt = Content.Load<Texture2D>("Dirt3");
            planeCrash.textureCrashWater = Content.Load<Texture2D>("Water1");
            planeCrash.textureSmoke = Content.Load<Texture2D>("smoke5");
            planeCrash.textureWaterRings = Content.Load<Texture2D>("Multiplecircle2_NormalMap");
            planeCrash.Init(device);

            IslandTrees.effect = Content.Load<Effect>("AircraftShader");
            IslandTrees.texture = Content.Load<Texture2D>("BaumArray_Square_Rotation_4");
            IslandTrees.position = new Vector3(0f, 0f, 0f);
            IslandTrees.rotation = new Vector3(0f, 0f, 0f);
            IslandTrees.scale = 0.1f;

            // Arrow gets its own clone of the tree effect.
            arrows[0].effect = IslandTrees.effect.Clone(device);
            arrows[0].texture = Content.Load<Texture2D>("Dirt3");
            arrows[0].Init(device);

            TextureTest.QuadEffect = aircraft.objectEffect.Clone(device);

            airport.model = Content.Load<Model>("airport20_conv");
            // Airport uses a clone of the environment effect and receives the terrain textures in
            // Draw, so its ground matches the surrounding terrain.
            airport.effect = environmentEffect.Clone(device);
            airport.texture = Content.Load<Texture2D>("Airport_Basics_marker5");
            airport.textureCoarse = Content.Load<Texture2D>("Airport_D_Texture6");
            airport.position = new Vector3(5352f, 25, -3808f);
            airport.rotation = new Vector3(0, 0, 0);
            airport.scale = 8.0f;
            airport.Init(device);
        }

        /// <summary>
        /// Initializes an aircraft physics simulation with the given configuration of the aircraft.
        /// </summary>
        /// <param name="power">thrust (0..1), normally in direction of the plane's x axis</param>
        /// <param name="flaps">flaps deflection angle in degrees (angle becomes negative for initialization)</param>
        /// <param name="trim">trim value in degree [-5..5]</param>
        private void ResetPhysics(ref UserSettings settings, ref float power, ref float flaps, ref float trim)
        {
            // Builds a new physics model from the same data as LoadContent, so all simulation
            // state of the last flight is dropped. In the shown caller the power, flaps and trim
            // references are the aircraft's own fields, so values PositionAircraft writes through
            // them are the ones read back below.
            planePhysics = new ObroNex.Aircraft();

            Texture2D t2dData = Content.Load<Texture2D>("VDData_202");
            byte[] tempData = GetTextureBytes(t2dData);
            planePhysics.Init(ref tempData, 0);

            // Position for Dev
            Quaternion orientation = new Quaternion();
            orientation = Quaternion.Identity;
            Vector3 startVelocity = Vector3.Zero;

            // Airborne starts overwrite power, flaps, trim and start velocity; ground starts leave
            // them as passed and keep zero velocity.
            Vector3 startPosition = PositionAircraft(ref settings, ref power, ref flaps, ref trim, ref startVelocity, out orientation);

	        // Scene position times 10 gives physics units; the start velocity is passed unscaled.
	        planePhysics.InitializeSimulation(startVelocity, Vector3.Zero, startPosition * 10.0f, orientation); 
            planePhysics.FlapsDeflection = -aircraft.flaps;
            planePhysics.ElevatorDeflection = 0;
            planeThrustVector.X = aircraft.powerPercentage * planePhysics.ThrustMax_ac.X;
            planePhysics.Thrust_ac = planeThrustVector;
            planePhysics.Trim = aircraft.trim;
            planePhysics.ElevatorDeflection = 0f;
        }

        protected override void UnloadContent()
        {
        }


        void MenuInput(KeyboardState currentKeybState, GamePadState currentGamePadState)
        {
           
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // Set when the graphics menu switches islands in this frame; the scene calculations
            // and the audio engine update are then skipped for the rest of the frame while the
            // terrain is being replaced.
            bool terrainLoaded = false;
            // Guide and picture show update before the active check, so Guide messages and picture
            // timing go on while the window is inactive.
            guideInteraction.Update();
            pictureShow.Update(gameTime, ref guideInteraction, Guide.IsTrialMode);

            // While the window is inactive every volume goes to zero and rumble stops; the saved
            // volumes come back on the first later flying frame through gameWasInactive.
            if (!this.IsActive)
            {
                gameWasInactive = true;
                VDAudioFX.Volume = 0.0f;
                VDAudioMusic.Volume = 0.0f;
                ObroNexAudio.VolumeInside = 0f;
                if (guideInteraction.validPlayerIndex)
                {
                    SetControllerRumble(guideInteraction.playerIndex, ref aircraft, false);
                }
            }
            else
            {
                #region Start Screen Active
                // Start screen: start music once, let A on any pad skip the courtesy screen, and,
                // once stage two shows, let Start on any pad choose the controlling player.
                if (startScreenActive)
                {
                    #region Start Music
                    if (!startMusic)
                    {
                        startMusic = true;
                        VDAudioMusic.PlayMusic(VDAudioMusic.MusicTitle.AngelicDisko);
                        VDAudioMusic.Volume = 1.0f;
                    }
                    #endregion

                    #region Check Courtesy Skip
                    // All four pads are polled because the controlling player is not known yet.
                    for (PlayerIndex playerIndex = PlayerIndex.One; playerIndex <= PlayerIndex.Four; playerIndex++)
                    {
                        GamePadState gamePadState = GamePad.GetState(playerIndex);
                        GamePadButtons buttonsT = gamePadState.Buttons;
                        if (buttonsT.A == ButtonState.Pressed)
                        {
                            pictureShow.CourtesySeconds = 0;
                        }
                    }
                    #endregion

                    #region Check If Start Button Is Pressed
                    if (pictureShow.startScreenStageTwo)
                    {
                        for (PlayerIndex playerIndex = PlayerIndex.One; playerIndex <= PlayerIndex.Four; playerIndex++)
                        {
                            GamePadState gamePadState = GamePad.GetState(playerIndex);
                            GamePadButtons buttonsT = gamePadState.Buttons;
                            if (buttonsT.Start == ButtonState.Pressed)
                            {
                                // The pad that pressed Start becomes the player. With a valid
                                // sign-in a storage device is requested to load settings; without
                                // one firstSettingsLoad is cleared, so a later settings load does
                                // not reset the flight.
                                guideInteraction.validPlayerIndex = true;
                                guideInteraction.playerIndex = playerIndex;
                                guideInteraction.gamer = Gamer.SignedInGamers[playerIndex];
                                if (guideInteraction.validSignIn)
                                {
                                    guideInteraction.EnsureDeviceSelected(new GuideMessageInfo(guideInteraction.playerIndex, Strings.LoadingSettings, Strings.SelectStorageSettings, MessageBoxIcon.Warning));
                                }
                                else
                                {
                                    firstSettingsLoad = false;
                                }
                                startScreenActive = false;
                                // Terrain select starts with the 0 to 999 milliseconds part of the
                                // total game time.
                                pictureShow.StartTerrainSelect(gameTime.TotalGameTime.Milliseconds);
                            }
                        }
                    }
                    #endregion
                }
                #endregion
                #region Start Screen InActive
                else
                {
                    #region Update HUD And Status Message
                    // HUD and status message timers run on every frame after the start screen,
                    // whatever screen is active.
                    this.hud.Update(gameTime);
                    this.statusMessage.Update(gameTime);
                    #endregion

                    #region Update Keyboard, Gamepad And Set Bolean
                    // Previous states are saved before reading new ones, and the one-step flags
                    // start cleared every frame.
                    lastKeyboardState = currentKeyboardState;
                    lastGamePadState = currentGamePadState;
                    currentKeyboardState = Keyboard.GetState();
                    // From here on only the controlling player's pad is read.
                    currentGamePadState = GamePad.GetState(guideInteraction.playerIndex);
                    upSingle = false;
                    downSingle = false;
                    leftSingle = false;
                    rightSingle = false;
                    #endregion

                    #region Handling Gamepad Disconnect
                    // The checks below form one chain: a disconnected pad, a pending reconnect, a
                    // return from inactivity and each screen state take the whole frame, so the
                    // flight update runs only when none of them applies.
                    if (!currentGamePadState.IsConnected)
                    {
                        reconnectRequest = true;
                        hud.showConnectionScreen = true;
                    }
                    else if (reconnectRequest)
                    {
                        // A on the reconnected pad dismisses the connection screen; nothing else
                        // runs until then.
                        GamePadButtons buttonsT = currentGamePadState.Buttons;
                        if (buttonsT.A == ButtonState.Pressed)
                        {
                            reconnectRequest = false;
                            hud.showConnectionScreen = false;
                        }
                    }
                    #endregion
                    #region Controller Reconnected

                    else if (gameWasInactive)
                    {
                        // The settings hold volumes from 0 to 1 and the audio engine gets twice
                        // that, so full volume is 2.
                        gameWasInactive = false;
                        VDAudioFX.Volume = settings.volumeFX * 2f;
                        VDAudioMusic.Volume = settings.volumeMusic * 2f;
                        ObroNexAudio.VolumeInside = settings.volumeFX * 2f;
                    }
                    #endregion
                    #region Menus

                    #region Menu Running
                    else if (menusRunning)
                    {
                        #region Terrain Select Active
                        // Up and down on the D-pad or the left stick both call
                        // TerrainSelectOtherOption; D-pad presses count once per press and the
                        // stick repeats every fifth frame while held.
                        if (pictureShow.terrainSelectActive)
                        {
                            // Change menu Item to other state
                            if (currentGamePadState.DPad.Down == ButtonState.Pressed)
                            {
                                if (lastGamePadState.DPad.Down == ButtonState.Released)
                                {
                                    pictureShow.TerrainSelectOtherOption();
                                }
                            }
                            if (currentGamePadState.DPad.Up == ButtonState.Pressed)
                            {
                                if (lastGamePadState.DPad.Up == ButtonState.Released)
                                {
                                    pictureShow.TerrainSelectOtherOption();
                                }
                            }
                            float gamepadPositionYT = 0;
                            gamepadPositionYT = currentGamePadState.ThumbSticks.Left.Y;
                            int stickInputWaitT = 4;

                            if (gamepadPositionYT > 0.2f)
                            {
                                if (stickInputUp <= 0)
                                {
                                    pictureShow.TerrainSelectOtherOption();
                                    stickInputUp = stickInputWaitT;
                                }
                                else
                                {
                                    stickInputUp--;
                                }
                            }
                            if (gamepadPositionYT < -0.2f)
                            {
                                if (stickInputDown <= 0)
                                {
                                    pictureShow.TerrainSelectOtherOption();
                                    stickInputDown = stickInputWaitT;
                                }
                                else
                                {
                                    stickInputDown--;
                                }
                            }

                            // State is confirmed
                            if (currentGamePadState.Buttons.A == ButtonState.Pressed)
                            {
                                if (lastGamePadState.Buttons.A == ButtonState.Released)
                                {
                                    // The small island always loads; the large one needs the full
                                    // game, and in trial mode a Guide message asks the player to
                                    // buy it instead.
                                    bool evaluationOK = false;
                                    // enough time for evaluation... start normaly
                                    if (pictureShow.terrainSelectSmall)
                                    {
                                        evaluationOK = true;
                                    }
                                    // if big terrain, verify that game is bought
                                    else
                                    {
                                        if (!Guide.IsTrialMode)
                                        {
                                            evaluationOK = true;
                                        }
                                        else
                                        {
                                            guideInteraction.AddMessage(new GuideMessageInfo(guideInteraction.playerIndex, Strings.LoadingTerrain, Strings.BuyForLargeIsland, MessageBoxIcon.Warning));
                                        }
                                    }
                                    if (evaluationOK)
                                    {
                                        // loadLargeMap must be set before LoadTerrain, because the
                                        // loader thread reads it.
                                        loadLargeMap = !pictureShow.terrainSelectSmall;
                                        LoadTerrain();
                                    }
                                }
                            }
                        }
                        #endregion
                        #region Terrain Loading Active
                        // Polls the loader thread's flags; the progress text is rebuilt only when
                        // the loader has marked a change.
                        if (loadingTerrain)
                        {
                            // if there is new info on terrain loading, update screen
                            if (newLoadingValueAvailable)
                            {
                                newLoadingValueAvailable = false;
                                // Example: after two of the small island's three files this reads
                                // " 2 / 3 ...".
                                pictureShow.terrainLoadingPercentage = " " + currentLoadingValue.ToString() + " / " + maxLoadingValue.ToString() + " ...";
                            }
                            // if loading is finished, start flying!
                            if (terrainLoadingFinished)
                            {
                                // Loading finished: clearing menusRunning lets the flight branch
                                // run from the next frame, and depth testing is switched back on
                                // for the 3D scene.
                                pictureShow.terrainLoadingActive = false;
                                menusRunning = false;
                                device.RenderState.DepthBufferEnable = true;
                            }
                        }
                        #endregion
                    }
                    #endregion
                    #region Replay Saving Or Loading Active
                    else if (replay.savingActive || replay.loadingActive)
                    {
                        // Replay save and load are polled here until the replay reports them
                        // finished; the rest of the flight update waits meanwhile.
                        if (replay.savingActive)
                        {
                            replay.CheckSavingFinished(ref guideInteraction);
                        }
                        if (replay.loadingActive)
                        {
                            replay.CheckLoadingFinished(ref guideInteraction);
                            if (!replay.loadingActive)
                            {
                                replay.replayLoadScreenActive = false;
                                replay.optionsMenuActive = false;
                                // A failed load leaves replay mode, shows an error and restores
                                // the saved crash state, crash time, power and flaps; a good load
                                // unpauses playback.
                                if (replay.loadingOK)
                                {
                                    replay.paused = false;
                                }
                                else
                                {
                                    guideInteraction.AddMessage(new GuideMessageInfo(guideInteraction.playerIndex, Strings.LoadingReplay, Strings.ReplayModeLeft, MessageBoxIcon.Error));
                                    crash = replayRecoverData.crash;
                                    planeCrash.crashTime = replayRecoverData.crashTime;
                                    aircraft.powerPercentage = replayRecoverData.powerSetting;
                                    aircraft.flaps = replayRecoverData.flapsSetting;
                                    if (camera1Mode == CameraMode.Free)
                                    {
                                        camera1.ResetZoom();
                                    }
                                    replay.paused = true;
                                    replayActive = false;
                                }
                            }
                        }
                    }
                    #endregion
                    #region Sales Screen Active
                    else if (SalesScreenTrigger == SalesScreenTriggerStatus.On)
                    {
                        #region Update HUD Settings
                        // The sales picture starts on the first frame only; engine and effect
                        // sounds are silenced on every frame while it shows, music keeps playing.
                        if (!salesScreenStarted)
                        {
                            salesScreenStarted = true;
                            pictureShow.StartSalesScreen();
                        }
                        VDAudioFX.Volume = 0.0f;
                        ObroNexAudio.VolumeInside = 0.0f;
                        #endregion

                        if (currentGamePadState.Buttons.A == ButtonState.Pressed)
                        {
                            if (lastGamePadState.Buttons.A == ButtonState.Released)
                            {
                                // The marketplace opens only with the Guide closed and a
                                // Live-signed-in profile allowed to purchase. The trigger is
                                // cleared and the flight reset before the call, so if
                                // GuideAlreadyVisibleException is thrown and swallowed the sales
                                // screen is already gone.
                                if ((!Guide.IsVisible) && guideInteraction.validSignIn && guideInteraction.gamer.IsSignedInToLive && guideInteraction.gamer.Privileges.AllowPurchaseContent)
                                {
                                    try
                                    {
                                        SalesScreenTrigger = SalesScreenTriggerStatus.Off;
                                        pictureShow.salesScreenActive = false;
                                        ResetFlight(true);
                                        salesScreenStarted = false;
                                        Guide.ShowMarketplace(guideInteraction.playerIndex);
                                    }
                                    catch (GuideAlreadyVisibleException) { }
                                }
                            }
                        }
                        if (currentGamePadState.Buttons.B == ButtonState.Pressed)
                        {
                            if (lastGamePadState.Buttons.B == ButtonState.Released)
                            {
                                // B dismisses the sales screen and restarts the trial timer, so
                                // the screen returns after another 180 seconds of trial play.
                                SalesScreenTrigger = SalesScreenTriggerStatus.Off;
                                pictureShow.salesScreenActive = false;
                                trialTime = TimeSpan.Zero;
                                this.ResetFlight(true);
                                salesScreenStarted = false;
                            }
                        }
                    }
                    #endregion
                    #region Active For Guide User Requests
                    else
                    {
                        #region Handle Device And Sign in Requests
                        // Requests that go through the Guide are handled only when it is not busy;
                        // a pending device selection loads the settings.
                        if (guideInteraction.requestForDeviceActive && !guideInteraction.busy)
                        {
                            this.TryToLoadSettings();
                            guideInteraction.requestForDeviceActive = false;
                        }
                        #region Handle Replay Sign in Requests for Save and Load
                        // Replay save and load screens need a signed-in profile and a storage
                        // device; without them the request is dropped and the replay options menu
                        // is shown again.
                        if (replay.SignInRequestForSave && !guideInteraction.busy)
                        {
                            if (guideInteraction.validSignIn && guideInteraction.validDevice)
                            {
                                replay.SignInRequestForSave = false;
                                replay.ShowSaveScreen(ref guideInteraction, settings.currentLanguage);
                            }
                            else
                            {
                                replay.SignInRequestForSave = false;
                                replay.optionsMenuActive = true;
                                replay.replaySaveScreenActive = false;
                            }
                        }
                        if (replay.SignInRequestForLoad && !guideInteraction.busy)
                        {
                            if (guideInteraction.validSignIn && guideInteraction.validDevice)
                            {
                                replay.SignInRequestForLoad = false;
                                replay.ShowLoadScreen(ref guideInteraction, settings.currentLanguage);
                            }
                            else
                            {
                                replay.SignInRequestForLoad = false;
                                replay.optionsMenuActive = true;
                                replay.replayLoadScreenActive = false;
                            }
                        }
                        // Once the player has entered a replay name, the replay is written to the
                        // current slot.
                        if (replay.replayNameRequestActive && !guideInteraction.busy)
                        {
                            replay.SaveInCurrentSlot(ref guideInteraction, this.loadLargeMap, settings.currentLanguage);
                            replay.replayNameRequestActive = false;
                        }
                        #endregion
                        if (replay.optionsMenuActive)
                        {
                            if (replay.replaySaveScreenActive || replay.replayLoadScreenActive)
                            {
                                // Save and load screens close if sign-in or device were lost while
                                // they were open.
                                if ((!guideInteraction.validSignIn) || (!guideInteraction.validDevice))
                                {
                                    replay.replayLoadScreenActive = false;
                                    replay.replaySaveScreenActive = false;
                                }
                            }
                        }
                        #endregion
                        #region  Game Running
                        // Everything below stops while the Guide holds the game paused.
                        if (!guideInteraction.pauseForGuide)
                        {
                            #region  Check Trial Mode For Selling
                            if (Guide.IsTrialMode)
                            {
                                // Trial time counts only in trial mode and only while the Guide
                                // does not pause the game. When it passes 180 seconds the sales
                                // screen waits until both menus are closed, then shows and the
                                // timer restarts.
                                trialTime += gameTime.ElapsedGameTime;
                                if (trialTime > TimeSpan.FromSeconds(180.00))
                                {
                                    if ((!settings.settingsMenuActive) && (!replay.optionsMenuActive))
                                    {
                                        trialTime = TimeSpan.Zero;
                                        SalesScreenTrigger = SalesScreenTriggerStatus.On;
                                    }
                                }
                            }
                            #endregion
                            #region Check Various Buttons
                            // Set below while B is held in a stable-horizon follow mode; the
                            // shoulder buttons then change the camera distance instead of trim. It
                            // is a local, so it starts false every frame.
                            bool validStickmovement = false;
                            bool stickCorrectionActive = false;
                            #region Start Button
                            if (currentGamePadState.Buttons.Start == ButtonState.Pressed)
                            {
                                if (lastGamePadState.Buttons.Start == ButtonState.Released)
                                {
                                    // Start only opens the settings menu and pauses the flight; B
                                    // at the top menu level closes it.
                                    if (!settings.settingsMenuActive)
                                    {
                                        settings.settingsMenuActive = true;
                                        settings.pauseForMenu = true;
                                    }
                                }
                            }
                            #endregion
                            #region Back Button
                            // Back toggles replay mode, except while the settings menu or, during
                            // a replay, the replay menu is open.
                            if (currentGamePadState.Buttons.Back == ButtonState.Pressed)
                            {
                                if (lastGamePadState.Buttons.Back == ButtonState.Released)
                                {
                                    // performe back action only if no replay menu, no settings menu active
                                    if ((!replayActive || (!replay.optionsMenuActive)) && !settings.settingsMenuActive)
                                    {
                                        if (!replayActive)
                                        {
                                            // save crash status for switching back from replay
                                            replayRecoverData.crash = crash;
                                            replayRecoverData.crashActive = planeCrash.crashActive;
                                            replayRecoverData.impactActive = planeCrash.impactActive;
                                            replayRecoverData.crashTime = planeCrash.crashTime;
                                            replayRecoverData.crashPosition = planeCrash.initPosition;
                                            replayRecoverData.powerSetting = aircraft.powerPercentage;
                                            replayRecoverData.flapsSetting = aircraft.flaps;
                                            replayRecoverData.trimSetting = aircraft.trim;

                                            // The water phase at the moment of entry is handed to
                                            // the replay.
                                            replay.waterTimer = virtualTime;

                                            // Playback starts at the start of the marked region if
                                            // one is defined, otherwise at replayRegionEnd.
                                            if (replay.replayRegionDefined)
                                            {
                                                replay.currentReplayFrame = replay.replayRegionStart;
                                            }
                                            else
                                            {
                                                replay.currentReplayFrame = replay.replayRegionEnd;

                                            }
                                            // Cleared so the explosion test does not fire on the
                                            // first replay frame.
                                            replay.lastFrameNoCrash = false;
                                        }
                                        else
                                        {
                                            // recover crash status from replay
                                            replay.StopReplay();
                                            crash = replayRecoverData.crash;
                                            planeCrash.crashActive = replayRecoverData.crashActive;
                                            planeCrash.impactActive = replayRecoverData.impactActive;
                                            planeCrash.crashTime = replayRecoverData.crashTime;
                                            planeCrash.initPosition = replayRecoverData.crashPosition;
                                            aircraft.powerPercentage = replayRecoverData.powerSetting;
                                            aircraft.flaps = replayRecoverData.flapsSetting;
                                            aircraft.trim = replayRecoverData.trimSetting;

                                            if (camera1Mode == CameraMode.Free)
                                            {
                                                camera1.ResetZoom();
                                            }
                                            // The replay is paused on exit, so the next entry
                                            // starts paused.
                                            replay.paused = true;
                                            replay.lastFrameNoCrash = false;
                                        }
                                        // Flipped last, so the branch above was chosen by the
                                        // state before the toggle.
                                        replayActive = !replayActive;
                                    }

                                }
                            }
                            #endregion
                            #region A Button Or Space Key Pressed
                            // A or Space confirms; what it does depends first on the open settings
                            // menu, then on live flight, then on the replay menu, then on
                            // playback.
                            if ((currentKeyboardState.IsKeyDown(Keys.Space) && lastKeyboardState.IsKeyUp(Keys.Space)) || ((currentGamePadState.Buttons.A == ButtonState.Pressed && (lastGamePadState.Buttons.A == ButtonState.Released))))
                            {

                                // In the settings menu A first ends an open adjustment (plane
                                // visibility, head position, sun, volumes) and otherwise activates
                                // the selected item.
                                if (settings.settingsMenuActive)
                                {
                                    if (!settings.setControllerLayout)
                                    {
                                        if (settings.settingsMenuPlaneSectionActive)
                                        {
                                            if (settings.setPlaneVisibility)
                                            {
                                                settings.setPlaneVisibility = false;
                                            }
                                            else if (settings.setHeadPositionActive)
                                            {
                                                settings.setHeadPositionActive = false;
                                            }
                                            else
                                            {
                                                switch (settings.settingsMenuPlaneSectionIndex)
                                                {
                                                    // Head editing switches to the cockpit view and
                                                    // remembers the current head position, so B can
                                                    // restore it.
                                                    case 0:
                                                        settings.setHeadPositionActive = true;
                                                        camera1Mode = CameraMode.InsideAircraft;
                                                        settings.restoreHeadPosition = aircraft.Pilot1HeadOriginalPosition;
                                                        break;
                                                    case 1:
                                                        settings.SetNextPlaneStartPosition();
                                                        break;
                                                    case 2:
                                                        settings.SetNextInstrumentDisplay();
                                                        // The instrument layout is reapplied at once; the
                                                        // flag is true outside the cockpit view.
                                                        this.hud.SetInstrumentPosition(!(camera1Mode == CameraMode.InsideAircraft), ref settings);
                                                        break;
                                                    case 3:
                                                        settings.rumbleEnabled = !(settings.rumbleEnabled);
                                                        break;
                                                    case 4:
                                                        settings.setPlaneVisibility = true;
                                                        break;
                                                }
                                            }
                                        }
                                        else if (settings.settingsMenuGraphicsSectionActive)
                                        {
                                            if (settings.setSunPosition)
                                            {
                                                settings.setSunPosition = false;
                                            }
                                            else
                                            {
                                                switch (settings.settingsMenuGraphicsSectionIndex)
                                                {
                                                    case 0:
                                                        // Sun editing remembers the current angles, so B can
                                                        // restore them.
                                                        settings.setSunPosition = true;
                                                        settings.restoreSunPosition = this.sunAngles;
                                                        break;
                                                    case 1:
                                                        settings.wireFrame = !settings.wireFrame;
                                                        break;
                                                    case 2:
                                                        // Switching islands is only for the full game: the
                                                        // replay is cleared, the engine sound stopped with
                                                        // -1, the flight reset and a new load started.
                                                        // terrainLoaded then skips the rest of this frame's
                                                        // scene work, and the graphics section closes.
                                                        if (!Guide.IsTrialMode)
                                                        {
                                                            // STep back in replay, stop replay, to avoid confusion
                                                            this.replayActive = false;
                                                            this.replay.ResetReplay();
                                                            //Turn Terrain ON/OFF
                                                            loadLargeMap = !loadLargeMap;
                                                            ObroNexAudio.SoundEngine(-1, true);
                                                            ResetFlight(true);
                                                            this.LoadTerrain();

                                                            terrainLoaded = true;
                                                            settings.settingsMenuGraphicsSectionActive = false; // Step back in settings menu
                                                        }
                                                        else
                                                        {
                                                            guideInteraction.AddMessage(new GuideMessageInfo(guideInteraction.playerIndex, Strings.LoadingTerrain, Strings.BuyForSwitch, MessageBoxIcon.Warning));
                                                        }
                                                        break;
                                                }
                                            }
                                        }
                                        else if (settings.settingsMenuSoundSectionActive)
                                        {
                                            if (settings.setVolumeFX)
                                            {
                                                settings.setVolumeFX = false;
                                            }
                                            else if (settings.setVolumeMusic)
                                            {
                                                settings.setVolumeMusic = false;
                                            }
                                            else
                                            {
                                                switch (settings.settingsMenuSoundSectionIndex)
                                                {
                                                    case 0:
                                                        settings.setVolumeFX = true;
                                                        break;
                                                    case 1:
                                                        settings.setVolumeMusic = true;
                                                        break;
                                                    case 2:
                                                        // The next music title starts at once; Off or any
                                                        // other value stops the music.
                                                        settings.SetNextMusicTitle();
                                                        switch (settings.music)
                                                        {
                                                            case musicTitles.Track1:
                                                                VDAudioMusic.PlayMusic(VDAudioMusic.MusicTitle.AngelicDisko);
                                                                break;
                                                            case musicTitles.Track2:
                                                                VDAudioMusic.PlayMusic(VDAudioMusic.MusicTitle.DemoOrch);
                                                                break;
                                                            case musicTitles.Track3:
                                                                VDAudioMusic.PlayMusic(VDAudioMusic.MusicTitle.Fairies);
                                                                break;
                                                            case musicTitles.Track4:
                                                                VDAudioMusic.PlayMusic(VDAudioMusic.MusicTitle.HourOfTriumph);
                                                                break;
                                                            case musicTitles.Track5:
                                                                VDAudioMusic.PlayMusic(VDAudioMusic.MusicTitle.OrchestralBuilder);
                                                                break;
                                                            case musicTitles.Off:
                                                            default:
                                                                VDAudioMusic.StopMusic();
                                                                break;
                                                        }
                                                        break;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Main menu items 0 to 6: controller, plane, graphics
                                            // and sound sections, on-screen help toggle, flight
                                            // reset, and save then exit.
                                            switch (settings.settingsMenuSelectionIndex)
                                            {
                                                case 0:
                                                    settings.setControllerLayout = true;
                                                    break;
                                                case 1:
                                                    settings.settingsMenuPlaneSectionActive = true;
                                                    break;
                                                case 2:
                                                    settings.settingsMenuGraphicsSectionActive = true;
                                                    break;
                                                case 3:
                                                    settings.settingsMenuSoundSectionActive = true;
                                                    break;
                                                case 4:
                                                    settings.hideOnScreenInstructions = !settings.hideOnScreenInstructions;
                                                    break;
                                                case 5:
                                                    ResetFlight(true);
                                                    break;
                                                case 6:
                                                    // Settings are saved before Exit, so the changes
                                                    // survive quitting.
                                                    settings.SaveSettings(ref guideInteraction);
                                                    this.Exit();
                                                    break;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Controller layout section: stick layout, elevator
                                        // inversion and view inversion.
                                        switch (settings.setControllerLayoutIndex)
                                        {
                                            case 0:
                                                settings.SetNextStickLayout();
                                                break;
                                            case 1:
                                                settings.InvertYElevator = !settings.InvertYElevator;
                                                break;
                                            case 2:
                                                settings.InvertYView = !settings.InvertYView;
                                                break;
                                        }
                                    }
                                }
                                // not in settings menu, not in crash mode,
                                else if (!replayActive)
                                {
                                    // In live flight A only acts after a crash: it clears the
                                    // crash and resets the flight without stopping the crash
                                    // display, so the wreck effects keep running.
                                    if (crash)
                                    {
                                        crash = false;
                                        this.ResetFlight(false);
                                    }
                                }
                                // Menu item selected
                                else if (replay.optionsMenuActive)
                                {
                                    // Replay menu: A saves or loads the current slot, resets the
                                    // marked region, or selects the highlighted option; loading
                                    // needs a slot that loadPossible allows.
                                    if (replay.replaySaveScreenActive)
                                    {
                                        replay.SaveInCurrentSlot(ref guideInteraction, loadLargeMap, settings.currentLanguage);
                                    }
                                    else if (replay.replayLoadScreenActive)
                                    {
                                        if (replay.loadPossible)
                                        {
                                            replay.LoadCurrentSlot(ref guideInteraction, loadLargeMap, settings.currentLanguage);
                                        }
                                    }
                                    else if (replay.replayRegionSetActive)
                                    {
                                        replay.ResetReplayRegion();
                                    }
                                    else
                                    {
                                        replay.SelectCurrentMenuOption(ref guideInteraction, Guide.IsTrialMode);
                                    }
                                }
                                // In Replay Mode .. Start / Stop Replay
                                else
                                {
                                    // During playback outside the replay menu, A toggles play and
                                    // pause.
                                    if (replay.paused)
                                    {
                                        replay.Play();
                                    }
                                    else
                                    {
                                        replay.Pause();
                                    }
                                }
                            }
                            #endregion
                            #region B Button Or Studio

                            // B steps back one level: it ends the controller layout, cancels head
                            // or sun editing by restoring the saved value, or closes a section; at
                            // the top level it saves the settings and closes the menu.
                            if (currentGamePadState.Buttons.B == ButtonState.Pressed)
                            {
                                if (lastGamePadState.Buttons.B == ButtonState.Released)
                                {
                                    if (settings.settingsMenuActive)
                                    {
                                        if (settings.setControllerLayout)
                                        {
                                            settings.setControllerLayout = false;
                                        }
                                        else if (settings.settingsMenuPlaneSectionActive)
                                        {
                                            if (settings.setHeadPositionActive)
                                            {
                                                // Cancel restores the head position saved when
                                                // editing began; aircraft.Update applies it.
                                                aircraft.Pilot1HeadOriginalPosition = settings.restoreHeadPosition;
                                                settings.headPosition = settings.restoreHeadPosition;
                                                aircraft.Update();
                                                settings.setHeadPositionActive = false;
                                            }
                                            else if (!settings.setPlaneVisibility)
                                            {
                                                settings.settingsMenuPlaneSectionActive = false;
                                            }
                                        }
                                        else if (settings.settingsMenuGraphicsSectionActive)
                                        {
                                            if (settings.setSunPosition)
                                            {
                                                sunAngles = settings.restoreSunPosition;
                                                settings.sunPosition = settings.restoreSunPosition;
                                                settings.setSunPosition = false;
                                            }
                                            else
                                            {
                                                settings.settingsMenuGraphicsSectionActive = false;
                                            }

                                        }
                                        else if (settings.settingsMenuSoundSectionActive)
                                        {
                                            // The sound section closes only when no volume is
                                            // being edited; A ends volume editing.
                                            if ((!settings.setVolumeFX) && (!settings.setVolumeMusic))
                                            {
                                                settings.settingsMenuSoundSectionActive = false;
                                            }
                                        }
                                        else
                                        {
                                            // Save errors are swallowed, and finally closes the
                                            // menu and unpauses in every case.
                                            try
                                            {
                                                settings.SaveSettings(ref guideInteraction);
                                            }
                                            catch
                                            { }
                                            finally
                                            {
                                                settings.settingsMenuActive = false;
                                                settings.pauseForMenu = false;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Aircraft in crash...press B not start studio or stop replay, but reset crashmode...
                                        if (!replayActive && crash)
                                        {
                                            // Unlike A, B after a crash stops the wreck effects
                                            // before resetting the flight.
                                            this.planeCrash.Stop();
                                            crash = false;
                                            this.ResetFlight(true);
                                        }
                                        else
                                        {
                                            // Function for Aircrafts in Studio 3D Mode
                                            if (camera1Mode == CameraMode.Free && !replay.optionsMenuActive)
                                            {
                                                // In free camera mode B toggles looking at the
                                                // aircraft; switching that off resets the zoom.
                                                camera1.freeCamLookAtAircraft = !camera1.freeCamLookAtAircraft;
                                                if (!camera1.freeCamLookAtAircraft)
                                                {
                                                    camera1.ResetZoom();
                                                }
                                            }
                                            // In the replay menu B closes the open sub-screen, or
                                            // the menu itself when none is open.
                                            if (replayActive && replay.optionsMenuActive)
                                            {
                                                if (replay.replaySaveScreenActive)
                                                {
                                                    replay.replaySaveScreenActive = false;
                                                }
                                                else if (replay.replayLoadScreenActive)
                                                {
                                                    replay.replayLoadScreenActive = false;
                                                }
                                                else if (replay.replayRegionSetActive)
                                                {
                                                    replay.replayRegionSetActive = false;
                                                }
                                                else
                                                {
                                                    replay.optionsMenuActive = false;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            #endregion
                            #region B Button Held
                            // Holding B, not just pressing it, turns the shoulder buttons into
                            // camera distance controls in the two stable-horizon follow modes,
                            // outside all menus.
                            if (currentGamePadState.Buttons.B == ButtonState.Pressed)
                            {
                                if (camera1Mode == CameraMode.FollowAircraftDynamicCamStableHorizon || camera1Mode == CameraMode.FollowAircraftStaticCamStableHorizon)
                                {
                                    if (!replay.optionsMenuActive && !settings.settingsMenuActive)
                                    {
                                        stickCorrectionActive = true;
                                    }
                                }
                            }
                            #endregion
                            #region B Button Released
                            if (currentGamePadState.Buttons.B == ButtonState.Released)
                            {
                                if (stickCorrectionActive)
                                {
                                    stickCorrectionActive = false;
                                }
                            }
                            #endregion
                            #region Y Button
                            // Y resets head or sun to their original defaults while they are
                            // edited; outside menus it sets region point B while the replay region
                            // is set, and otherwise cycles the camera mode.
                            if (currentGamePadState.Buttons.Y == ButtonState.Pressed)
                            {
                                if (lastGamePadState.Buttons.Y == ButtonState.Released)
                                {
                                    if (settings.settingsMenuActive)
                                    {
                                        if (settings.settingsMenuPlaneSectionActive)
                                        {
                                            if (settings.setHeadPositionActive)
                                            {
                                                aircraft.Pilot1HeadOriginalPosition = settings.originalHeadPosition;
                                                settings.headPosition = aircraft.Pilot1HeadOriginalPosition;
                                                aircraft.Update();
                                            }
                                        }
                                        else if (settings.settingsMenuGraphicsSectionActive)
                                        {
                                            if (settings.setSunPosition)
                                            {
                                                this.sunAngles = settings.originalSunPosition;
                                                this.settings.sunPosition = this.sunAngles;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (replay.replayRegionSetActive)
                                        {
                                            replay.SetB();
                                        }

                                        else
                                        {
                                            // Change Camera Mode
                                            camera1Mode = camera1Mode + 1;
                                            // Wraps after the last mode. Whichever mode has value
                                            // 0 and the plain static follow mode are then replaced
                                            // by their stable-horizon variants, so cycling passes
                                            // over them.
                                            if (camera1Mode == CameraMode.End)
                                            {
                                                camera1Mode = CameraMode.FollowAircraftDynamicCam;
                                            }
                                            // Every mode but Free starts with its zoom reset to 0.
                                            if (camera1Mode != CameraMode.Free)
                                            {
                                                camera1.ResetZoom();
                                                camera1.zoom = 0;
                                            }
                                            if (camera1Mode == 0)
                                            {
                                                camera1Mode = CameraMode.FollowAircraftDynamicCamStableHorizon;
                                            }
                                            if (camera1Mode == CameraMode.FollowAircraftStaticCam)
                                            {
                                                camera1Mode = CameraMode.FollowAircraftStaticCamStableHorizon;
                                            }
                                            // The instrument layout follows the view: cockpit
                                            // layout inside, the other layout in all other modes.
                                            if (camera1Mode == CameraMode.InsideAircraft)
                                            {
                                                this.hud.SetInstrumentPosition(false, ref settings);
                                            }
                                            else
                                            {
                                                this.hud.SetInstrumentPosition(true, ref settings);
                                            }
                                            string statusMsg = "";
                                            switch (this.camera1Mode)
                                            {
                                                case CameraMode.FollowAircraftDynamicCam:
                                                    statusMsg = Strings.ViewDynCamera;
                                                    break;
                                                case CameraMode.FollowAircraftDynamicCamStableHorizon:
                                                    statusMsg = Strings.ViewDynCameraStHor;
                                                    break;
                                                case CameraMode.FollowAircraftStaticCam:
                                                    statusMsg = Strings.ViewStCamera;
                                                    break;
                                                case CameraMode.FollowAircraftStaticCamStableHorizon:
                                                    statusMsg = Strings.ViewStCameraStHor;
                                                    break;
                                                case CameraMode.Free:
                                                    statusMsg = Strings.ViewFree;
                                                    // The free camera starts at the aircraft position
                                                    // minus twice its look direction.
                                                    camera1.cameraPosition = this.aircraft.position - aircraft.lookAt * 2f;
                                                    break;
                                                case CameraMode.InsideAircraft:
                                                    if (crash)
                                                    {
                                                        statusMsg = Strings.ViewCrash;
                                                    }
                                                    else
                                                    {
                                                        statusMsg = Strings.ViewInside;
                                                    }
                                                    break;
                                            }
                                            // The mode name shows for 2 seconds.
                                            statusMessage.ShowMessage(statusMsg, 2f);
                                        }
                                        if (stopTrigger)
                                        {
                                            stopTest = true;
                                        }
                                    }
                                }
                            }
                            #endregion
                            #region X Button
                            if (currentGamePadState.Buttons.X == ButtonState.Pressed)
                            {
                                if (lastGamePadState.Buttons.X == ButtonState.Released)
                                {
                                    // X only acts in replay: it opens the replay menu, or sets
                                    // region point A while the region is being set.
                                    if (replayActive)
                                    {
                                        if (!replay.optionsMenuActive)
                                        {
                                            replay.optionsMenuActive = true;
                                        }
                                        else if (replay.replayRegionSetActive)
                                        {
                                            replay.SetA();
                                        }
                                    }
                                }
                            }
                            #endregion
                            #region LeftStick Button
                            // Left stick click toggles slow camera movement, only in free mode.
                            if (currentGamePadState.Buttons.LeftStick == ButtonState.Pressed)
                            {
                                if (lastGamePadState.Buttons.LeftStick == ButtonState.Released)
                                {
                                    if (camera1Mode == CameraMode.Free)
                                    {
                                        slowMoveMode = !slowMoveMode;
                                    }
                                }
                            }
                            #endregion
                            #region RightShoulder Button
                            // Shoulder buttons act on every frame they are held: they move the
                            // head along X by 0.005 while editing it, change the camera distance
                            // while B is held, and otherwise change trim by 0.025 per frame within
                            // about ±5, except in free mode.
                            if (currentGamePadState.Buttons.RightShoulder == ButtonState.Pressed)
                            {
                                if (settings.settingsMenuActive && settings.setHeadPositionActive)
                                {
                                    if (aircraft.Pilot1HeadOriginalPosition.X < 3.059f)
                                    {
                                        aircraft.Pilot1HeadOriginalPosition.X += 0.005f;
                                    }
                                    settings.headPosition = aircraft.Pilot1HeadOriginalPosition;
                                    aircraft.Update();
                                }

                                else if (stickCorrectionActive)
                                {
                                    // The step of 0.1 is scaled by distance / 3 beyond 2 units, so
                                    // far cameras move faster. Example: at distance 30 each frame
                                    // changes it by 0.1 × 10 = 1 unit.
                                    float corrZoom = -0.1f;
                                    if (camera1.aircraftDistance > 2)
                                    {
                                        corrZoom *= camera1.aircraftDistance / 3;
                                    }
                                    camera1.aircraftDistance += corrZoom;
                                }
                                else if (camera1Mode != CameraMode.Free)
                                {
                                    if (aircraft.trim < 5)
                                    {
                                        aircraft.trim += 0.025f;
                                    }
                                }
                                Zcorr++;
                            }
                            #endregion
                            #region LeftShoulder Button
                            if (currentGamePadState.Buttons.LeftShoulder == ButtonState.Pressed)
                            {
                                if (settings.settingsMenuActive && settings.setHeadPositionActive)
                                {
                                    if (aircraft.Pilot1HeadOriginalPosition.X > 2.534f)
                                    {
                                        aircraft.Pilot1HeadOriginalPosition.X += -0.005f;
                                    }
                                    settings.headPosition = aircraft.Pilot1HeadOriginalPosition;
                                    aircraft.Update();
                                }

                                else if (stickCorrectionActive)
                                {
                                    float corrZoom = 0.1f;
                                    if (camera1.aircraftDistance > 2)
                                    {
                                        corrZoom *= camera1.aircraftDistance / 3;
                                    }
                                    camera1.aircraftDistance += corrZoom;
                                    // Moving the camera away stops at 100 units.
                                    if (camera1.aircraftDistance > 100)
                                    {
                                        camera1.aircraftDistance = 100;
                                    }
                                }
                                else if (camera1Mode != CameraMode.Free)
                                {
                                    if (aircraft.trim > -5)
                                    {
                                        aircraft.trim -= 0.025f;
                                    }
                                }
                                Zcorr--;
                            }
                            #endregion
                            #region DPad Down
                            // D-pad down repeats while held: it lowers the edited head, raises sun
                            // elevation toward -0.22, lowers power by 0.02 to a floor of 0.02, or
                            // lowers the replay free-camera zoom by 0.5, not below 0.
                            if (currentGamePadState.DPad.Down == ButtonState.Pressed)
                            {
                                if (settings.settingsMenuActive)
                                {
                                    if (settings.setHeadPositionActive)
                                    {
                                        if (aircraft.Pilot1HeadOriginalPosition.Y > 0.324f)
                                        {
                                            aircraft.Pilot1HeadOriginalPosition.Y += -0.005f;
                                        }
                                        settings.headPosition = aircraft.Pilot1HeadOriginalPosition;
                                        aircraft.Update();
                                    }

                                    else if (settings.setSunPosition)
                                    {
                                        if (this.sunAngles.X < -0.22f)
                                        {
                                            this.sunAngles.X += 0.05f;
                                        }
                                        settings.sunPosition = this.sunAngles;
                                    }
                                }
                                else if (!replayActive || (!replay.optionsMenuActive))
                                {
                                    if (!replayActive)
                                    {
                                        if (camera1Mode != CameraMode.Free)
                                        {
                                            // At 30 frames a second, one second of holding changes
                                            // power by 0.6.
                                            aircraft.powerPercentage -= 0.02f;
                                            if (aircraft.powerPercentage < 0.02f)
                                            {
                                                aircraft.powerPercentage = 0.02f;
                                            }
                                        }
                                    }
                                    // In free mode the aircraft is not steered, and a short
                                    // message says so.
                                    if (!replayActive && !settings.settingsMenuActive && (camera1Mode == CameraMode.Free))
                                    {
                                        statusMessage.ShowMessage(Strings.FreeCamNoControl, 0.5f);
                                    }
                                    if (replayActive && (camera1Mode == CameraMode.Free) && camera1.freeCamLookAtAircraft)
                                    {
                                        camera1.zoom -= 0.5f;
                                        if (camera1.zoom < 0f)
                                        {
                                            camera1.zoom = 0f;
                                        }
                                    }
                                }
                                Xcorr--;
                            }
                            #endregion
                            #region DPad Up
                            // D-pad up mirrors down: head up to about 0.494, sun elevation down to
                            // about -0.87, power up to 1, and replay free-camera zoom up to 40.
                            if (currentGamePadState.DPad.Up == ButtonState.Pressed)
                            {
                                if (settings.settingsMenuActive)
                                {
                                    if (settings.setHeadPositionActive)
                                    {
                                        if (aircraft.Pilot1HeadOriginalPosition.Y < 0.494f)
                                        {
                                            aircraft.Pilot1HeadOriginalPosition.Y += 0.005f;
                                        }
                                        settings.headPosition = aircraft.Pilot1HeadOriginalPosition;
                                        aircraft.Update();
                                    }

                                    else if (settings.setSunPosition)
                                    {
                                        if (this.sunAngles.X > -0.87)
                                        {
                                            this.sunAngles.X -= 0.05f;
                                        }
                                        settings.sunPosition = this.sunAngles;
                                    }
                                }
                                else if (!replayActive || (!replay.optionsMenuActive))
                                {
                                    if (!replayActive)
                                    {
                                        if (camera1Mode != CameraMode.Free)
                                        {
                                            aircraft.powerPercentage += 0.02f;
                                            if (aircraft.powerPercentage > 1)
                                            {
                                                aircraft.powerPercentage = 1;
                                            }
                                        }
                                    }
                                    if (!replayActive && !settings.settingsMenuActive && (camera1Mode == CameraMode.Free))
                                    {
                                        statusMessage.ShowMessage(Strings.FreeCamNoControl, 0.5f);
                                    }
                                    if (replayActive && (camera1Mode == CameraMode.Free) && camera1.freeCamLookAtAircraft)
                                    {
                                        camera1.zoom += 0.5f;
                                        if (camera1.zoom > 40f)
                                        {
                                            camera1.zoom = 40f;
                                        }
                                    }
                                }
                            }
                            #endregion
                            #region DPad Right
                            // D-pad right sets rightSingle on every held frame while a volume or
                            // plane visibility is being edited; otherwise it moves the edited head
                            // along Z, turns the sun heading by -0.05 rad, or changes aircraft
                            // flaps by -1 per frame down to -60.
                            if (currentGamePadState.DPad.Right == ButtonState.Pressed)
                            {
                                if (settings.settingsMenuActive && settings.setVolumeFX)
                                {
                                    rightSingle = true;
                                }
                                else if (settings.settingsMenuActive && settings.setVolumeMusic)
                                {
                                    rightSingle = true;
                                }
                                else if (settings.settingsMenuActive && settings.setPlaneVisibility)
                                {
                                    rightSingle = true;
                                }
                                else if (settings.settingsMenuActive && settings.setHeadPositionActive)
                                {
                                    if (aircraft.Pilot1HeadOriginalPosition.Z > -0.238f)
                                    {
                                        aircraft.Pilot1HeadOriginalPosition.Z += -0.005f;
                                    }
                                    settings.headPosition = aircraft.Pilot1HeadOriginalPosition;
                                    aircraft.Update();
                                }

                                else if (settings.settingsMenuActive && settings.setSunPosition)
                                {
                                    this.sunAngles.Y -= 0.05f;
                                    if (this.sunAngles.Y < 0)
                                    {
                                        // The heading wraps into 0 to 2π: 0.02 - 0.05 = -0.03
                                        // becomes about 6.253.
                                        this.sunAngles.Y += Convert.ToSingle(Math.PI * 2);
                                    }
                                    settings.sunPosition = this.sunAngles;
                                }
                                else if (!replayActive)
                                {
                                    if (camera1Mode == CameraMode.Free)
                                    {
                                        if (!settings.settingsMenuActive)
                                        {
                                            statusMessage.ShowMessage(Strings.FreeCamNoControl, 0.5f);
                                        }
                                    }
                                    else
                                    {
                                        // Physics receives the flaps with the opposite sign, so
                                        // -60 here is a 60 degree deflection there.
                                        aircraft.flaps -= 1;
                                        if (aircraft.flaps < -60)
                                        {
                                            aircraft.flaps = -60;
                                        }
                                    }
                                }
                                Ycorr++;
                            }
                            #endregion
                            #region DPad Left
                            // D-pad left mirrors right: head back along Z, sun heading +0.05 rad
                            // with the same wrap, and flaps back toward 0.
                            if (currentGamePadState.DPad.Left == ButtonState.Pressed)
                            {
                                if (settings.settingsMenuActive && settings.setVolumeFX)
                                {
                                    leftSingle = true;
                                }
                                else if (settings.settingsMenuActive && settings.setVolumeMusic)
                                {
                                    leftSingle = true;
                                }
                                else if (settings.settingsMenuActive && settings.setPlaneVisibility)
                                {
                                    leftSingle = true;
                                }
                                else if (settings.settingsMenuActive && settings.setHeadPositionActive)
                                {
                                    if (aircraft.Pilot1HeadOriginalPosition.Z < 0.238f)
                                    {
                                        aircraft.Pilot1HeadOriginalPosition.Z += 0.005f;
                                    }
                                    settings.headPosition = aircraft.Pilot1HeadOriginalPosition;
                                    aircraft.Update();
                                }

                                else if (settings.settingsMenuActive && settings.setSunPosition)
                                {
                                    this.sunAngles.Y += 0.05f;
                                    if (this.sunAngles.Y > Math.PI * 2)
                                    {
                                        this.sunAngles.Y -= Convert.ToSingle(Math.PI * 2);
                                    }
                                    settings.sunPosition = this.sunAngles;
                                }
                                else if (!replayActive)
                                {
                                    if (camera1Mode == CameraMode.Free)
                                    {
                                        if (!settings.settingsMenuActive)
                                        {
                                            statusMessage.ShowMessage(Strings.FreeCamNoControl, 0.5f);
                                        }
                                    }
                                    else
                                    {
                                        aircraft.flaps += 1;
                                        if (aircraft.flaps > 0)
                                        {
                                            aircraft.flaps = 0;
                                        }
                                    }
                                }
                                Ycorr--;
                            }
                            #endregion
                            #region Single button presses
                            #region DPad Down
                            // Only D-pad up and down make one-shot steps here; left and right were
                            // set per held frame above, so volumes and visibility change 0.02 on
                            // every held frame.
                            if (currentGamePadState.DPad.Down == ButtonState.Pressed)
                            {
                                if (lastGamePadState.DPad.Down == ButtonState.Released)
                                {
                                    downSingle = true;
                                }
                            }
                            #endregion
                            #region DPad Up
                            if (currentGamePadState.DPad.Up == ButtonState.Pressed)
                            {
                                if (lastGamePadState.DPad.Up == ButtonState.Released)
                                {
                                    upSingle = true;
                                }
                            }
                            #endregion
                            // Stick auto-repeat for the settings and replay menus only, sharing
                            // its counters with terrain select.
                            if (settings.settingsMenuActive || (replayActive && replay.optionsMenuActive))
                            {
                                float gamepadPositionX = 0;
                                float gamepadPositionY = 0;

                                gamepadPositionX = currentGamePadState.ThumbSticks.Left.X;
                                gamepadPositionY = currentGamePadState.ThumbSticks.Left.Y;

                                int stickInputWait = 4;

                                if (gamepadPositionX > 0.2f)
                                {
                                    if (stickInputRight <= 0)
                                    {
                                        rightSingle = true;
                                        stickInputRight = stickInputWait;
                                    }
                                    else
                                    {
                                        stickInputRight--;
                                    }
                                }
                                if (gamepadPositionX < -0.2f)
                                {
                                    if (stickInputLeft <= 0)
                                    {
                                        leftSingle = true;
                                        stickInputLeft = stickInputWait;
                                    }
                                    else
                                    {
                                        stickInputLeft--;
                                    }
                                }
                                if (gamepadPositionY > 0.2f)
                                {
                                    if (stickInputUp <= 0)
                                    {
                                        upSingle = true;
                                        stickInputUp = stickInputWait;
                                    }
                                    else
                                    {
                                        stickInputUp--;
                                    }
                                }
                                if (gamepadPositionY < -0.2f)
                                {
                                    if (stickInputDown <= 0)
                                    {
                                        downSingle = true;
                                        stickInputDown = stickInputWait;
                                    }
                                    else
                                    {
                                        stickInputDown--;
                                    }
                                }
                            }

                            // One up or down step moves the selection in the open section; a
                            // section with an active editor ignores it. In the replay menu it
                            // moves through file slots or through options.
                            if (upSingle)
                            {
                                if (settings.settingsMenuActive)
                                {
                                    if (settings.setControllerLayout)
                                    {
                                        settings.NextControllerLayoutOption(false);
                                    }
                                    else if (settings.settingsMenuPlaneSectionActive)
                                    {
                                        if (!settings.setHeadPositionActive)
                                        {
                                            settings.NextPlaneOption(false);
                                        }
                                    }
                                    else if (settings.settingsMenuGraphicsSectionActive)
                                    {
                                        if (!settings.setSunPosition)
                                        {
                                            settings.NextGraphicsOption(false);
                                        }
                                    }
                                    else if (settings.settingsMenuSoundSectionActive)
                                    {
                                        if (!settings.setVolumeFX && !settings.setVolumeMusic)
                                        {
                                            settings.NextSoundOption(false);
                                        }
                                    }
                                    else
                                    {
                                        settings.NextMainMenuOption(false);
                                    }
                                }
                                else if (replayActive && replay.optionsMenuActive)
                                {
                                    if (replay.replaySaveScreenActive || replay.replayLoadScreenActive)
                                    {
                                        replay.PreviousFileSlot();
                                    }
                                    else
                                    {
                                        replay.PreviousReplayOption();
                                    }
                                }
                            }
                            if (downSingle)
                            {
                                if (settings.settingsMenuActive)
                                {
                                    if (settings.setControllerLayout)
                                    {
                                        settings.NextControllerLayoutOption(true);
                                    }
                                    else if (settings.settingsMenuPlaneSectionActive)
                                    {
                                        if (!settings.setHeadPositionActive)
                                        {
                                            settings.NextPlaneOption(true);
                                        }
                                    }
                                    else if (settings.settingsMenuGraphicsSectionActive)
                                    {
                                        if (!settings.setSunPosition)
                                        {
                                            settings.NextGraphicsOption(true);
                                        }
                                    }
                                    else if (settings.settingsMenuSoundSectionActive)
                                    {
                                        if (!settings.setVolumeFX && !settings.setVolumeMusic)
                                        {
                                            settings.NextSoundOption(true);
                                        }
                                    }
                                    else
                                    {
                                        settings.NextMainMenuOption(true);
                                    }
                                }
                                else if (replayActive && replay.optionsMenuActive)
                                {
                                    if (replay.replaySaveScreenActive || replay.replayLoadScreenActive)
                                    {
                                        replay.NextFileSlot();
                                    }
                                    else
                                    {
                                        replay.NextReplayOption();
                                    }
                                }
                            }
                            // Right and left steps change the edited value by 0.02 within 0 to 1,
                            // and volumes take effect at once, doubled for the engine. Example:
                            // 0.5 plus one step is 0.52, engine volume 1.04.
                            if (rightSingle)
                            {
                                if (settings.settingsMenuActive && settings.setVolumeFX)
                                {
                                    settings.volumeFX += 0.02f;
                                    if (settings.volumeFX > 1f)
                                    {
                                        settings.volumeFX = 1f;
                                    }
                                    VDAudioFX.Volume = settings.volumeFX * 2f;
                                    ObroNexAudio.VolumeInside = settings.volumeFX * 2f;

                                }
                                else if (settings.settingsMenuActive && settings.setVolumeMusic)
                                {
                                    settings.volumeMusic += 0.02f;
                                    if (settings.volumeMusic > 1f)
                                    {
                                        settings.volumeMusic = 1f;
                                    }
                                    VDAudioMusic.Volume = settings.volumeMusic * 2f;
                                }
                                else if (settings.settingsMenuActive && settings.setPlaneVisibility)
                                {
                                    settings.planeVisibility += 0.02f;
                                    if (settings.planeVisibility > 1f)
                                    {
                                        settings.planeVisibility = 1f;
                                    }
                                }
                            }
                            if (leftSingle)
                            {
                                if (settings.settingsMenuActive && settings.setVolumeFX)
                                {
                                    settings.volumeFX -= 0.02f;
                                    if (settings.volumeFX < 0f)
                                    {
                                        settings.volumeFX = 0f;
                                    }
                                    VDAudioFX.Volume = settings.volumeFX * 2f;
                                    ObroNexAudio.VolumeInside = settings.volumeFX * 2f;

                                }
                                else if (settings.settingsMenuActive && settings.setVolumeMusic)
                                {
                                    settings.volumeMusic -= 0.02f;
                                    if (settings.volumeMusic < 0f)
                                    {
                                        settings.volumeMusic = 0f;
                                    }
                                    VDAudioMusic.Volume = settings.volumeMusic * 2f;
                                }
                                else if (settings.settingsMenuActive && settings.setPlaneVisibility)
                                {
                                    settings.planeVisibility -= 0.02f;
                                    if (settings.planeVisibility < 0f)
                                    {
                                        settings.planeVisibility = 0f;
                                    }
                                }
                            }
                            #endregion
                            #region Game Calculations Not During Replay And Settings Menu Active

                            // Scene and flight calculations are skipped on the frame that starts
                            // an island switch.
                            if (!terrainLoaded)
                            {

                                // During a replay, crash follows whether the recorded aircraft is
                                // visible.
                                if (replayActive)
                                {
                                    crash = !replay.IsReplayCrashPlaneVisible();
                                }
                                // Calculate Sun position
                                this.sunPosition = Vector3.Transform(new Vector3(0, 0, 8000), Matrix.CreateRotationX(sunAngles.X)
                                                                                            * Matrix.CreateRotationY(sunAngles.Y));
                                // Rotating (0, 0, 8000) about X then Y puts the sun 8000 units
                                // from the camera; adding the camera position keeps the same
                                // direction wherever the camera flies.
                                sunPosition += camera1.cameraPosition;

                                skyBox.SetPosition(camera1.cameraPosition);

                                // Update World Time for Dynamic Water
                                if (!replayActive)
                                {
                                    // Grows 0.1 per frame and wraps at 1000π ≈ 3141.6, about 31400
                                    // frames or 17.5 minutes at 30 frames a second.
                                    virtualTime += 0.1f;
                                    if (virtualTime >= Math.PI * 1000)
                                    {
                                        virtualTime = 0;
                                    }
                                }
                                else
                                {
                                    // The replay supplies its recorded water phase, so the waves
                                    // match the recording.
                                    virtualTime = replay.GetWaterTimer();
                                }
                                // The settings menu pauses physics, replay and rumble; camera,
                                // sound and scene updates below still run.
                                if (!settings.pauseForMenu)
                                {
                                    #region Aircraft Not During Replay
                                    if (!replayActive)
                                    {
                                        // Aileron ±30 and elevator ±15 come from one stick (the
                                        // left one in the RightFlyer layout, the right one
                                        // otherwise), rudder ±30 from the difference of the
                                        // triggers; the nose wheel turns opposite to the rudder
                                        // value.
                                        if (followAircraftMode)
                                        {
                                            float yMult = 1f;
                                            if (settings.InvertYElevator)
                                            {
                                                yMult = -1f;
                                            }
                                            if (settings.stickLayout == StickLayout.RightFlyer)
                                            {
                                                aircraft.aileron = currentGamePadState.ThumbSticks.Left.X * 30;
                                                aircraft.elevator = currentGamePadState.ThumbSticks.Left.Y * -15 * yMult;
                                            }
                                            else
                                            {
                                                aircraft.aileron = currentGamePadState.ThumbSticks.Right.X * 30;
                                                aircraft.elevator = currentGamePadState.ThumbSticks.Right.Y * -15 * yMult;
                                            }
                                            aircraft.rudder = currentGamePadState.Triggers.Left * -30 + currentGamePadState.Triggers.Right * 30;
                                            aircraft.frontWheelRotation = -aircraft.rudder;
                                        }
                                        // Physics takes the elevator with the opposite sign, and
                                        // the nose wheel is rotated about Y by the rudder angle.
                                        planePhysics.AileronsDeflection = aircraft.aileron;
                                        planePhysics.ElevatorDeflection = -aircraft.elevator;
                                        planePhysics.RudderDeflection = aircraft.rudder;
                                        planePhysics.Trim = aircraft.trim;
                                        planePhysics.Gear.WheelFront.qOrientation_wl2ac = Quaternion.CreateFromAxisAngle(Vector3.UnitY, -MathHelper.ToRadians(aircraft.rudder));
                                        // Each trigger brakes its own wheel beyond three quarters
                                        // of its travel: nBrake = (trigger - 0.75) × 400, so 0.9
                                        // gives 60 and a full pull 100. The same triggers also
                                        // drive the rudder.
                                        if (currentGamePadState.Triggers.Left >= 0.75f)
                                        {
                                            planePhysics.Gear.WheelLeft.nBrake = (int)((currentGamePadState.Triggers.Left - 0.75f) * 400f);
                                        }
                                        else
                                        {
                                            planePhysics.Gear.WheelLeft.nBrake = 0;
                                        }
                                        if (currentGamePadState.Triggers.Right >= 0.75f)
                                        {
                                            planePhysics.Gear.WheelRight.nBrake = (int)((currentGamePadState.Triggers.Right - 0.75f) * 400f);
                                        }
                                        else
                                        {
                                            planePhysics.Gear.WheelRight.nBrake = 0;
                                        }
                                        planePhysics.FlapsDeflection = -aircraft.flaps;
                                        planeThrustVector.X = aircraft.powerPercentage * planePhysics.ThrustMax_ac.X;
                                        planePhysics.Thrust_ac = planeThrustVector;
                                        // Wheel offsets from the centre of gravity are rotated
                                        // into world space, and the terrain height is sampled
                                        // under each wheel. GetHeight works in scene units, so
                                        // positions are divided by 10 and the height multiplied by
                                        // 10 back into physics units.
                                        Vector3 leftWheelPos = Vector3.Transform(planePhysics.Gear.WheelLeft.vCGWheelPos_ac, planePhysics.qOrientation_ac2wd);
                                        Vector3 rightWheelPos = Vector3.Transform(planePhysics.Gear.WheelRight.vCGWheelPos_ac, planePhysics.qOrientation_ac2wd);
                                        Vector3 frontWheelPos = Vector3.Transform(planePhysics.Gear.WheelFront.vCGWheelPos_ac, planePhysics.qOrientation_ac2wd);
                                        float heightLeft = terrain.GetHeight((planePhysics.Position_wd.X + leftWheelPos.X) / 10f, (planePhysics.Position_wd.Z + leftWheelPos.Z) / 10f) * 10f;
                                        float heightRight = terrain.GetHeight((planePhysics.Position_wd.X + rightWheelPos.X) / 10f, (planePhysics.Position_wd.Z + rightWheelPos.Z) / 10f) * 10f;
                                        float heightFront = terrain.GetHeight((planePhysics.Position_wd.X + frontWheelPos.X) / 10f, (planePhysics.Position_wd.Z + frontWheelPos.Z) / 10f) * 10f;
                                        aircraft.terrainHeightLeft = heightLeft;
                                        aircraft.terrainHeightRight = heightRight;
                                        aircraft.terrainHeightFront = heightFront;

                                        // Physics is frozen while crashed; the step of 1/30 s
                                        // matches the fixed frame time.
                                        if (!crash)
                                        { planePhysics.SimulationStep(0.0333333333f, heightLeft, heightRight, heightFront); }
                                        aircraft.leftWheelImpression = -planePhysics.Gear.WheelLeft.dLen_ac;
                                        aircraft.rightWheelImpression = -planePhysics.Gear.WheelRight.dLen_ac;
                                        aircraft.frontWheelImpression = -planePhysics.Gear.WheelFront.dLen_ac;
                                        // Scene position is the physics position / 10, clamped
                                        // horizontally to the map plus ViewDistance and vertically
                                        // between the terrain height and 2995.
                                        aircraft.position = planePhysics.Position_wd / 10f;
                                        if (aircraft.position.X < -ViewDistance)
                                        {
                                            aircraft.position.X = -ViewDistance;
                                        }
                                        else if (aircraft.position.X > fullMapSize + ViewDistance)
                                        {
                                            aircraft.position.X = fullMapSize + ViewDistance;
                                        }

                                        if (aircraft.position.Z > ViewDistance)
                                        {
                                            aircraft.position.Z = ViewDistance;
                                        }
                                        else if (aircraft.position.Z < -(fullMapSize + ViewDistance))
                                        {
                                            aircraft.position.Z = -(fullMapSize + ViewDistance);
                                        }
                                        float height = terrain.GetHeight(aircraft.position.X, aircraft.position.Z);
                                        if (aircraft.position.Y > 2995)
                                        {
                                            aircraft.position.Y = 2995;
                                        }
                                        else if (aircraft.position.Y < height)
                                        {
                                            aircraft.position.Y = height;
                                        }

                                        // Arms the sales trigger once the aircraft is more than
                                        // 0.235 above the ground with no crash; in trial mode the
                                        // next descent below 0.215 turns it on, so the first
                                        // touchdown after a climb shows the sales screen.
                                        if (SalesScreenTrigger == SalesScreenTriggerStatus.Off)
                                            if (!crash)
                                            {
                                                if (aircraft.position.Y > height + 0.235f)
                                                {
                                                    SalesScreenTrigger = SalesScreenTriggerStatus.Armed;
                                                }
                                            }

                                        if (SalesScreenTrigger == SalesScreenTriggerStatus.Armed)
                                        {
                                            if (aircraft.position.Y < height + 0.215f && Guide.IsTrialMode)
                                            { SalesScreenTrigger = SalesScreenTriggerStatus.On; }
                                        }

                                        aircraft.orientation = planePhysics.qOrientation_ac2wd;
                                        aircraft.pitch = -planePhysics.Pitch;
                                        aircraft.roll = planePhysics.Roll;
                                        // Speed for HUD, rumble and sound: physics velocity × 3.6
                                        // / 1.852216, and 0 while crashed.
                                        aircraft.speed = planePhysics.Velocity_ac.Length() * 3.6f / 1.852216f;
                                        if (crash)
                                        {
                                            aircraft.speed = 0f;
                                        }
                                        // Stall and pre-stall both count, except below speed 5,
                                        // for example while standing.
                                        aircraft.stall = (planePhysics.eStallWarning == ObroNex.Polars.EStallWarning.Stall) || (planePhysics.eStallWarning == ObroNex.Polars.EStallWarning.PreStall);
                                        if (aircraft.speed < 5.0f)
                                        {
                                            aircraft.stall = false;
                                        }
                                        // nGroundContact holds the three wheels as bits: 1 left, 2
                                        // right, 4 front.
                                        aircraft.groundContactLeft = (planePhysics.nGroundContact & 0x01) == 0x01;
                                        aircraft.groundContactRight = (planePhysics.nGroundContact & 0x02) == 0x02;
                                        aircraft.groundContactFront = (planePhysics.nGroundContact & 0x04) == 0x04;
                                        aircraft.Update();
                                        //      crashtimer Update
                                        planeCrash.UpdateWithGameTime(gameTime);
                                        //      Replay set Values
                                        replayInfo.crashVisible = planeCrash.crashActive;
                                        replayInfo.crashPlaneVisible = !crash;
                                        //      Frame recording
                                        replayInfo.speed = planePhysics.Velocity_ac.Length() * 3.6f / 1.852216f;
                                        // Every live flying frame is recorded, with the crash
                                        // flags set just above.
                                        replay.Record(ref aircraft, replayInfo);

                                        // Controller Rumble
                                        SetControllerRumble(guideInteraction.playerIndex, ref aircraft, settings.rumbleEnabled);
                                    }
                                    #endregion
                                    #region  Aircraft During Replay
                                    else
                                    {

                                        // Right trigger minus left gives a value from -1 to 1 that
                                        // SetNextCurrentReplayFrame uses to step through the
                                        // frames.
                                        float direction = -currentGamePadState.Triggers.Left + currentGamePadState.Triggers.Right;
                                        replay.SetNextCurrentReplayFrame(direction);
                                        replay.SetPlaneForNextReplayFrame(ref aircraft);
                                        aircraft.Update();

                                        Vector2 crashOrientation = new Vector2();
                                        Vector2 crashDirection = new Vector2();

                                        // The crash effect is rebuilt from the recorded crash
                                        // position, age, visibility and type for the current
                                        // frame.
                                        Vector3 crashPosition = replay.GetReplayCrashPosition(ref crashOrientation, ref crashDirection);
                                        planeCrash.UpdateFromReplay(crashPosition, crashOrientation, crashDirection, replay.GetReplayCrashAge(), replay.IsReplayCrashVisible(), !replay.IsReplayCrashPlaneVisible(), replay.GetReplayCrashType());
                                        // NEW Explosion
                                        if ((planeCrash.impactActive) && (replay.lastFrameNoCrash) && (replay.GetCurrentReplayPosition() > replay.lastFramePosition))
                                        {
                                            VDAudioFX.PlayExplosion();
                                        }

                                        // Kept for the explosion test on the next frame: an impact
                                        // counts as new only when the previous frame had none and
                                        // the replay position moved forward.
                                        replay.lastFrameNoCrash = !(planeCrash.impactActive);
                                        replay.lastFramePosition = replay.GetCurrentReplayPosition();
                                        // Controller Rumble
                                        bool rumbleActive = settings.rumbleEnabled;
                                        // Rumble in replay is off while paused or while the crash
                                        // is active.
                                        if (replay.paused)
                                        {
                                            rumbleActive = false;
                                        }
                                        if (planeCrash.crashActive)
                                        {
                                            rumbleActive = false;
                                        }
                                        SetControllerRumble(this.guideInteraction.playerIndex, ref this.aircraft, rumbleActive);
                                    }
                                    #endregion
                                }
                                else
                                {
                                    // With the settings menu open, vibration is stopped directly
                                    // on every frame.
                                    GamePad.SetVibration(guideInteraction.playerIndex, 0.0f, 0.0f);
                                }
                                #region Common Calculations
                                // Listener and emitter positions are multiplied by 10 into physics
                                // units; the emitter velocity is the look direction times the
                                // displayed speed.
                                audioListener.Position = camera1.cameraPosition * 10f;
                                audioListener.Forward = camera1.cameraLookAtDirection;
                                audioListener.Up = camera1.cameraUp;
                                audioEmitter.Position = aircraft.position * 10f;
                                audioEmitter.Forward = aircraft.lookAt;
                                audioEmitter.Velocity = aircraft.lookAt * aircraft.speed;
                                ObroNexAudio.Apply3DSound(ref audioListener, ref audioEmitter);
                                // The stall warning is muted while the settings menu is open.
                                if (aircraft.stall && !settings.settingsMenuActive)
                                {
                                    ObroNexAudio.PlaySoundStallWarning();
                                }
                                else
                                {
                                    ObroNexAudio.StopSoundStallWarning();
                                }
                                // Engine sound follows power in percent, e.g. 0.37 gives 37; -1
                                // stops it after a crash.
                                if (!crash)
                                {
                                    ObroNexAudio.SoundEngine(Convert.ToInt32(aircraft.powerPercentage * 100), true);
                                }
                                else
                                {
                                    ObroNexAudio.SoundEngine(-1, true);
                                }
                                // Speed for Camera translation
                                if (slowMoveMode)
                                {
                                    // Free-camera translation per unit of stick, also scaling the
                                    // shoulder height changes.
                                    cameraSpeed = 0.05f;
                                }
                                else
                                {
                                    cameraSpeed = 2f;
                                }



                                // Set Camera zoom timed
                                if (crash && !crashLastFrame)
                                {
                                    // Only on the frame a crash starts does the camera pull back:
                                    // 40 units for a water crash, 100 otherwise; it returns to 2
                                    // on the frame the crash ends. crashLastFrame is updated later
                                    // in this frame.
                                    bool isWaterCrash = false;
                                    if (replayActive)
                                    {
                                        if (replay.GetReplayCrashType() == CrashType.Water)
                                        {
                                            isWaterCrash = true;
                                        }
                                    }
                                    else
                                    {
                                        if (planeCrash.type == CrashType.Water)
                                        {
                                            isWaterCrash = true;
                                        }
                                    }
                                    if (isWaterCrash)
                                    {
                                        camera1.aircraftDistance = 40f;
                                    }
                                    else
                                    {
                                        camera1.aircraftDistance = 100f;
                                    }
                                }
                                else if (!crash && crashLastFrame)
                                {
                                    camera1.aircraftDistance = 2f;
                                }

                                #endregion
                                #region Camera Configuration
                                // Turns camera1Mode into the flags the camera update and Draw use.
                                // The inside view after a crash becomes a static stable-horizon
                                // follow camera around the wreck.
                                switch (this.camera1Mode)
                                {
                                    case CameraMode.FollowAircraftDynamicCam:
                                        this.camera1.freeCamLookAtAircraft = false;
                                        this.freeCam = false;
                                        this.followAircraftMode = true;
                                        this.followAircraftModeStatic = false;
                                        this.followAircraftModeStableHor = false;
                                        this.insideAircraft = false;
                                        break;
                                    case CameraMode.FollowAircraftDynamicCamStableHorizon:
                                        this.camera1.freeCamLookAtAircraft = false;
                                        this.freeCam = false;
                                        this.followAircraftMode = true;
                                        this.followAircraftModeStatic = false;
                                        this.followAircraftModeStableHor = true;
                                        this.insideAircraft = false;
                                        break;
                                    case CameraMode.FollowAircraftStaticCam:
                                        this.camera1.freeCamLookAtAircraft = false;
                                        this.freeCam = false;
                                        this.followAircraftMode = true;
                                        this.followAircraftModeStatic = true;
                                        this.followAircraftModeStableHor = false;
                                        this.insideAircraft = false;
                                        break;
                                    case CameraMode.FollowAircraftStaticCamStableHorizon:
                                        this.camera1.freeCamLookAtAircraft = false;
                                        this.freeCam = false;
                                        this.followAircraftMode = true;
                                        this.followAircraftModeStatic = true;
                                        this.followAircraftModeStableHor = true;
                                        this.insideAircraft = false;
                                        break;
                                    case CameraMode.InsideAircraft:
                                        this.camera1.freeCamLookAtAircraft = false;

                                        if (crash)
                                        {
                                            this.freeCam = false;
                                            this.followAircraftMode = true;
                                            this.followAircraftModeStatic = true;
                                            this.followAircraftModeStableHor = true;
                                            this.insideAircraft = false;
                                        }
                                        else
                                        {
                                            this.freeCam = false;
                                            this.followAircraftMode = true;
                                            this.followAircraftModeStatic = false;
                                            this.followAircraftModeStableHor = false;
                                            this.insideAircraft = true;
                                        }
                                        break;
                                    case CameraMode.Free:
                                        this.freeCam = true;
                                        this.followAircraftMode = false;
                                        this.insideAircraft = false;
                                        camera1.SetFreeLookAt();
                                        break;
                                }
                                #endregion

                                // camera1 moves unless the debugging camera is being steered; then
                                // camera2 moves instead and camera1 keeps its last pose.
                                if (!moveDebuggingCamera)
                                {
                                    #region Update Camera1 For Follow Modes
                                    if (followAircraftMode)
                                    {
                                        #region Follow Aircraft Camera Rotation And Background Check
                                        // Rotate the camera around the aircraft
                                        if (!cameraGroundContact)
                                        {
                                            // While the camera touched ground in the last frame,
                                            // the saved elevation is kept instead of the current
                                            // one.
                                            cameraValidAircraftZ = camera1.AircraftZ;
                                        }
                                        // Static follow: the stick turns the camera around the
                                        // aircraft by up to 2 per frame, with heading wrapped to
                                        // ±180 and elevation clamped to ±88. In the crashed inside
                                        // view the camera orbits by itself by 0.25 per frame at
                                        // elevation -15.
                                        if (this.followAircraftModeStatic)
                                        {
                                            if (crash && camera1Mode == CameraMode.InsideAircraft)
                                            {
                                                camera1.AircraftY += 0.25f;
                                                camera1.AircraftZ = -15;
                                            }
                                            else
                                            {
                                                float yMult = 1f;
                                                if (settings.InvertYView)
                                                {
                                                    yMult = -1f;
                                                }
                                                if (settings.stickLayout == StickLayout.RightFlyer)
                                                {
                                                    camera1.AircraftY += (currentGamePadState.ThumbSticks.Right.X * 2);
                                                    camera1.AircraftZ -= (currentGamePadState.ThumbSticks.Right.Y * 2 * yMult);
                                                }
                                                else if (!settings.settingsMenuActive && (!(replayActive && replay.optionsMenuActive)))
                                                {
                                                    // In the other layout the left stick is also the
                                                    // menu stick, so it moves the camera only when no
                                                    // menu is open.
                                                    camera1.AircraftY += (currentGamePadState.ThumbSticks.Left.X * 2);
                                                    camera1.AircraftZ -= (currentGamePadState.ThumbSticks.Left.Y * 2 * yMult);
                                                }
                                            }
                                            if (validStickmovement)
                                            {
                                                camera1.AircraftY = 0f;
                                                camera1.AircraftZ = 0f;
                                            }
                                            // Each wrap is reported to the camera, and after a
                                            // crash the wreck rotation is shifted by the same 360,
                                            // so their own angles stay continuous across the jump.
                                            if (camera1.AircraftY > 180)
                                            {
                                                camera1.AircraftY -= Convert.ToSingle(2 * 180);
                                                camera1.AdjustDynamicCamMovement(false); // false for pos
                                                if (crash)
                                                {   //adjust plane rotation for crash aircraft to camera..
                                                    this.planeCrash.camRotation -= Convert.ToSingle(2 * 180);
                                                }
                                            }
                                            if (camera1.AircraftY < -180)
                                            {
                                                camera1.AircraftY += Convert.ToSingle(2 * 180);
                                                camera1.AdjustDynamicCamMovement(true); // true for neg
                                                if (crash)
                                                {   //adjust plane rotation for crash aircraft to camera..
                                                    this.planeCrash.camRotation += Convert.ToSingle(2 * 180);
                                                }
                                            }

                                            if (camera1.AircraftZ > 88)
                                            {
                                                camera1.AircraftZ = 88;
                                            }
                                            if (camera1.AircraftZ < -88)
                                            {
                                                camera1.AircraftZ = -88;
                                            }
                                        }
                                        else
                                        {
                                            // Dynamic follow: the stick sets the angles directly,
                                            // full deflection giving 180 heading and 88 elevation,
                                            // and they return to 0 when the stick is released.
                                            float yMult = 1f;
                                            if (settings.InvertYView)
                                            {
                                                yMult = -1f;
                                            }
                                            if (settings.stickLayout == StickLayout.RightFlyer)
                                            {
                                                camera1.AircraftY = currentGamePadState.ThumbSticks.Right.X * 180;
                                                camera1.AircraftZ = currentGamePadState.ThumbSticks.Right.Y * -88 * yMult;
                                            }
                                            else if (!settings.settingsMenuActive && (!(replayActive && replay.optionsMenuActive)))
                                            {
                                                camera1.AircraftY = currentGamePadState.ThumbSticks.Left.X * 180;
                                                camera1.AircraftZ = currentGamePadState.ThumbSticks.Left.Y * -88 * yMult;
                                            }
                                        }
                                        // The camera gets the aircraft pose and the pilot head
                                        // frame for the cockpit view.
                                        camera1.insideAircraft = insideAircraft;
                                        camera1.aircraftPosition = this.aircraft.position;
                                        camera1.aircraftDirection = Vector3.Normalize(this.aircraft.lookAt);
                                        camera1.headPosition = this.aircraft.Pilot1HeadPosition;
                                        camera1.headLookAt = this.aircraft.lookAt;
                                        camera1.headUp = this.aircraft.up;
                                        camera1.headRight = this.aircraft.right;
                                        if (followAircraftModeStableHor)
                                        {
                                            // With a stable horizon the aircraft direction is
                                            // flattened to the horizontal plane, so the camera
                                            // does not pitch with the aircraft.
                                            camera1.aircraftDirection = Vector3.Normalize(new Vector3(camera1.aircraftDirection.X, 0, camera1.aircraftDirection.Z));
                                        }
                                        camera1.CalculateCamPosition(aircraft.orientation);
                                        // Check if camera1 inside of terrain, move up or calculate dynamic rotation for next value
                                        float camHeight = terrain.GetHeight(camera1.cameraPosition.X, camera1.cameraPosition.Z) + 0.1f;
                                        // A camera below terrain + 0.1 is lifted, its elevation
                                        // set back to the saved angle, and the saved angle lowered
                                        // by 0.3 per contact frame until the camera clears the
                                        // ground.
                                        if (camera1.cameraPosition.Y < camHeight)
                                        {
                                            this.cameraGroundContact = true;
                                            camera1.cameraPosition.Y = camHeight;
                                            camera1.AircraftZ = this.cameraValidAircraftZ;
                                            this.cameraValidAircraftZ -= 0.3f;
                                        }
                                        else
                                        {
                                            this.cameraGroundContact = false;
                                        }

                                        #endregion
                                    }
                                    #region Free Camera Rotation And Position Checks
                                    else
                                    {
                                        // Free camera: the shoulders move it down or up by 0.3 ×
                                        // cameraSpeed per frame, refused while looking at the
                                        // aircraft if the camera reports the change not possible;
                                        // the right shoulder wins when both are held.
                                        float heightChange = 0f;
                                        if (currentGamePadState.Buttons.LeftShoulder == ButtonState.Pressed)
                                        {
                                            bool heightOK = true;
                                            if (camera1.freeCamLookAtAircraft)
                                            {
                                                if (!camera1.CheckCameraHeightAdjustPossible(false))
                                                {
                                                    heightOK = false;
                                                }
                                            }
                                            if (heightOK)
                                            {
                                                heightChange = -0.3f * cameraSpeed;
                                            }
                                        }
                                        if (currentGamePadState.Buttons.RightShoulder == ButtonState.Pressed)
                                        {
                                            bool heightOK = true;
                                            if (camera1.freeCamLookAtAircraft)
                                            {
                                                if (!camera1.CheckCameraHeightAdjustPossible(true))
                                                {
                                                    heightOK = false;
                                                }
                                            }
                                            if (heightOK)
                                            {
                                                heightChange = 0.3f * cameraSpeed;
                                            }
                                        }
                                        float yMult = 1f;
                                        if (settings.InvertYView)
                                        {
                                            yMult = -1f;
                                        }
                                        // The look stick turns the camera by up to 5 per frame;
                                        // the move stick translates it, but not while a menu uses
                                        // the stick.
                                        if (settings.stickLayout == StickLayout.RightFlyer)
                                        {
                                            camera1.SetPitch(currentGamePadState.ThumbSticks.Right.Y * 5 * yMult);
                                            camera1.SetYaw(currentGamePadState.ThumbSticks.Right.X * -5);
                                            if (!settings.settingsMenuActive && ((!replayActive) || (!replay.optionsMenuActive)))
                                            {
                                                camera1.AddToPosition(
                                                    (currentGamePadState.ThumbSticks.Left.X * cameraSpeed),
                                                    heightChange,
                                                    (currentGamePadState.ThumbSticks.Left.Y * cameraSpeed));
                                            }
                                        }
                                        else
                                        {
                                            camera1.SetPitch(currentGamePadState.ThumbSticks.Left.Y * 5 * yMult);
                                            camera1.SetYaw(currentGamePadState.ThumbSticks.Left.X * -5);
                                            if (!settings.settingsMenuActive)
                                            {
                                                if ((!replayActive) || (!replay.optionsMenuActive))
                                                {

                                                    camera1.AddToPosition(
                                                        (currentGamePadState.ThumbSticks.Right.X) * cameraSpeed,
                                                        heightChange,
                                                        (currentGamePadState.ThumbSticks.Right.Y) * cameraSpeed);
                                                }
                                            }
                                        }
                                    }
                                    #endregion
                                    #region Cam orientation calculations, Checks And Update

                                    camera1.aircraftPosition = this.aircraft.position;
                                    camera1.followAircraft = followAircraftMode;
                                    // The free-camera position is computed first; if orienting
                                    // toward the aircraft fails, the earlier position is put back.
                                    if (freeCam)
                                    {
                                        Vector3 tempCameraPosition = camera1.cameraPosition;
                                        camera1.CalculatePositionForFreeCam();
                                        if (camera1.freeCamLookAtAircraft)
                                        {
                                            bool calcOK = camera1.CalculateOrientationForFreeCam(true, aircraft.position);
                                            if (!calcOK)
                                            {
                                                camera1.cameraPosition = tempCameraPosition;
                                            }
                                        }
                                        else
                                        {
                                            camera1.CalculateOrientationForFreeCam(false, new Vector3(0, 0, 0));
                                        }

                                    }

                                    // Hack check for NaN in position
                                    if (float.IsNaN(camera1.cameraPosition.X) || float.IsNaN(camera1.cameraPosition.Y) || float.IsNaN(camera1.cameraPosition.Z))
                                    {
                                        // NaN compares false with every value, so the clamps below
                                        // would let it through; the camera is placed on the
                                        // aircraft instead.
                                        camera1.cameraPosition = this.aircraft.position;
                                    }
                                    // Same horizontal limits as the aircraft.
                                    if (camera1.cameraPosition.X < -ViewDistance)
                                    {
                                        camera1.cameraPosition.X = -ViewDistance;
                                    }
                                    else if (camera1.cameraPosition.X > fullMapSize + ViewDistance)
                                    {
                                        camera1.cameraPosition.X = fullMapSize + ViewDistance;
                                    }

                                    if (camera1.cameraPosition.Z > ViewDistance)
                                    {
                                        camera1.cameraPosition.Z = ViewDistance;
                                    }
                                    else if (camera1.cameraPosition.Z < -(fullMapSize + ViewDistance))
                                    {
                                        camera1.cameraPosition.Z = -(fullMapSize + ViewDistance);
                                    }
                                    // Prevent camera being to close to the ground
                                    float groundHeight = terrain.GetHeight(camera1.cameraPosition.X, camera1.cameraPosition.Z);
                                    // Ground is sampled at nine points (centre, four diagonals 0.5
                                    // away, four axis points 0.7 away) and the highest one is
                                    // used, so a slope right beside the camera also lifts it.
                                    groundHeight = Math.Max(groundHeight, terrain.GetHeight(camera1.cameraPosition.X - 0.5f, camera1.cameraPosition.Z - 0.5f));
                                    groundHeight = Math.Max(groundHeight, terrain.GetHeight(camera1.cameraPosition.X - 0.5f, camera1.cameraPosition.Z + 0.5f));
                                    groundHeight = Math.Max(groundHeight, terrain.GetHeight(camera1.cameraPosition.X + 0.5f, camera1.cameraPosition.Z - 0.5f));
                                    groundHeight = Math.Max(groundHeight, terrain.GetHeight(camera1.cameraPosition.X + 0.5f, camera1.cameraPosition.Z + 0.5f));
                                    groundHeight = Math.Max(groundHeight, terrain.GetHeight(camera1.cameraPosition.X - 0.7f, camera1.cameraPosition.Z));
                                    groundHeight = Math.Max(groundHeight, terrain.GetHeight(camera1.cameraPosition.X, camera1.cameraPosition.Z + 0.7f));
                                    groundHeight = Math.Max(groundHeight, terrain.GetHeight(camera1.cameraPosition.X + 0.7f, camera1.cameraPosition.Z));
                                    groundHeight = Math.Max(groundHeight, terrain.GetHeight(camera1.cameraPosition.X, camera1.cameraPosition.Z - 0.7f));
                                    // The camera stays between 0.14 above that ground and 2995,
                                    // the aircraft's ceiling too.
                                    if (camera1.cameraPosition.Y > 2995)
                                    {
                                        camera1.cameraPosition.Y = 2995;
                                    }
                                    else if (camera1.cameraPosition.Y < 0.14f + groundHeight)
                                    {
                                        camera1.cameraPosition.Y = 0.14f + groundHeight;
                                    }
                                    camera1.Update(false, freeCam, Vector3.Zero);
                                }
                                #endregion
                                #endregion
                                #region Debugging camera calculations

                                else
                                {
                                    // Debugging camera: right stick turns, left stick moves,
                                    // triggers raise and lower, all scaled by cameraSpeed.
                                    camera2.AddPitch(currentGamePadState.ThumbSticks.Right.Y * 0.05f);
                                    camera2.AddYaw(currentGamePadState.ThumbSticks.Right.X * -0.05f);
                                    camera2.AddToPosition(
                                        (currentGamePadState.ThumbSticks.Left.X * cameraSpeed),
                                        (currentGamePadState.Triggers.Right) * cameraSpeed - (currentGamePadState.Triggers.Left) * cameraSpeed,
                                        (currentGamePadState.ThumbSticks.Left.Y) * -cameraSpeed);
                                    camera2.Update(false, true, Vector3.Zero);
                                }
                                #endregion

                                #region Scene Calculations
                                // vR is the camera's horizontal right axis, vVs the view direction
                                // tilted 22.5° about it, and vG the vector from the camera to
                                // where vVs drops by the camera's height above the terrain.
                                // Example: 10 units above ground with vVs.Y = -0.5 gives vGfactor
                                // -20 and vG = 20 × vVs, whose Y is -10.
                                vR = Vector3.Cross(camera1.cameraLookAtDirection, Vector3.Up);
                                vR.Normalize();
                                vVs = Vector3.Transform(camera1.cameraLookAtDirection, Matrix.CreateFromAxisAngle(vR, MathHelper.ToRadians(-22.5f)));
                                vGfactor = (camera1.cameraPosition.Y - terrain.GetHeight(camera1.cameraPosition.X, camera1.cameraPosition.Z)) / vVs.Y;
                                vG = Vector3.Multiply(vVs, -vGfactor);
                                // vD points horizontally forward; the maps for levels 2 and 3 are
                                // centred half their ortho size beyond the ground point.
                                vD = Vector3.Cross(Vector3.Up, vR);
                                vD.Normalize();
                                // Calculate Cameras in sun position
                                sunLookAt1 = aircraft.position;
                                sunLookAt2 = camera1.cameraPosition + vG + Vector3.Multiply(vD, (cameraSunShadow2.orthoSize / 2));
                                sunLookAt3 = camera1.cameraPosition + vG + Vector3.Multiply(vD, (cameraSunShadow3.orthoSize / 2));
                                sunCamUp = Vector3.Cross(vR, vG);
                                sunCamUp.Normalize();

                                // The arrow sits on the terrain 2 units ahead of the camera
                                // horizontally; the HUD uses its height as ground level.
                                arrows[0].position.X = camera1.cameraPosition.X + camera1.cameraLookAtDirection.X * 2.0f;
                                arrows[0].position.Z = camera1.cameraPosition.Z + camera1.cameraLookAtDirection.Z * 2.0f;
                                arrows[0].position.Y = terrain.GetHeight(arrows[0].position.X, arrows[0].position.Z);
                                arrows[0].UpdateWorldMatrix();

                                // All three sun cameras sit at sunPosition and are updated with
                                // vR, so the maps keep the same orientation to the camera.
                                cameraSunShadow1.cameraPosition = sunPosition;
                                cameraSunShadow1.cameraLookAt = sunLookAt1;
                                cameraSunShadow1.Update(true, true, vR);

                                cameraSunShadow2.cameraPosition = sunPosition;
                                cameraSunShadow2.cameraLookAt = sunLookAt2;
                                cameraSunShadow2.Update(true, true, vR);

                                cameraSunShadow3.cameraPosition = sunPosition;
                                cameraSunShadow3.cameraLookAt = sunLookAt3;
                                cameraSunShadow3.Update(true, true, vR);

                                #endregion
                                #region Update Attributes
                                // Terrain detail and visible trees follow camera1 even when the
                                // debugging camera is drawn.
                                terrain.CalculateLODValues(ref camera1);
                                IslandTrees.Update(ref camera1, aircraft.position);

                                // Stored after the crash-start check above and before collision
                                // detection below, so a crash found now also triggers the
                                // pull-back on the next frame.
                                crashLastFrame = crash;

                                #endregion

                                #region Crash Calculations

                                if (!replayActive)
                                {
                                    if (!crash)
                                    {
                                        // Collisions are tested only in live flight and only when
                                        // not crashed: trees, the aircraft's own ground test, and
                                        // wheels touching low ground.
                                        bool valleyCrash = aircraft.CheckForGroundCollision(ref this.planePhysics, ref terrain);

                                        // A wheel touching ground that lies below 1.34 scene units
                                        // counts as touching water. The wheel heights are physics
                                        // units (10 x scene), so the threshold is 13.4 here. The
                                        // crash type below uses the same 1.34 scene units; both
                                        // must stay equal, or a wheel crash would be classified
                                        // inconsistently.
                                        bool terrainCrash = (aircraft.groundContactLeft && aircraft.terrainHeightLeft < 13.4f) || (aircraft.groundContactRight && aircraft.terrainHeightRight < 13.4f) || (aircraft.groundContactFront && aircraft.terrainHeightFront < 13.4f);

                                        // The reason keeps the first match in the order tree,
                                        // ground, wheels.
                                        if (IslandTrees.TreeCollision || valleyCrash || terrainCrash)
                                        {
                                            crash = true;
                                            if (IslandTrees.TreeCollision)
                                            {
                                                this.crashReason = 1;
                                            }
                                            else if (valleyCrash)
                                            {
                                                this.crashReason = 2;
                                            }
                                            else if (terrainCrash)
                                            {
                                                this.crashReason = 3;
                                            }
                                            Vector3 crashPosition = aircraft.position;
                                            // The crash drift is the look direction times the
                                            // displayed speed, divided by 10.
                                            Vector3 crashDirection = aircraft.lookAt * (this.planePhysics.Velocity_ac.Length() * 3.6f / 1.852216f) / 10f;

                                            // A crash cancels any pending or armed sales screen.
                                            SalesScreenTrigger = SalesScreenTriggerStatus.Off;

                                            // Any running crash effect stops before the new one
                                            // starts; a crash below height 1.34 counts as a water
                                            // crash.
                                            planeCrash.Stop();
                                            if (crashPosition.Y < 1.34f)
                                            {
                                                planeCrash.Start(crashPosition, crashDirection, CrashType.Water);
                                                this.camera1.aircraftDistance = 40f;
                                                this.replay.NewCrash(crashPosition, CrashType.Water, this.planeCrash.waterCrashPos2, this.planeCrash.waterCrashPos3);
                                                this.VDAudioFX.PlayExplosion();
                                            }
                                            else
                                            {
                                                planeCrash.Start(crashPosition, crashDirection, CrashType.Dirt);
                                                this.camera1.aircraftDistance = 100f;
                                                this.replay.NewCrash(crashPosition, CrashType.Dirt, this.planeCrash.waterCrashPos2, this.planeCrash.waterCrashPos3);
                                                this.VDAudioFX.PlayExplosion();
                                            }
                                            // A crash forces the inside view, which the camera
                                            // configuration turns into an orbit around the wreck.
                                            camera1Mode = CameraMode.InsideAircraft;
                                            camera1.ResetZoom();
                                            forceCrash = false;
                                        }
                                    }
                                }
                                #endregion

                                #region Hud Values
                                hud.SetPlaneOrientation(Vector3.Normalize(aircraft.lookAt), aircraft.pitch, aircraft.roll);
                                #endregion
                            }
                        }
                        #endregion
                    }
                    #endregion
                    #endregion
               
                   
                }
                #endregion

                #endregion
                #endregion
                // Audio engine and music update once per frame, skipped on the frame an island
                // switch starts.
                if (!terrainLoaded)
                {
                    AudioEngine.Update();
                    VDAudioMusic.Update();
                }
            }
            base.Update(gameTime);
        }

        /// <returns>Start position for plane in scene</returns>
        private Vector3 PositionAircraft(ref UserSettings settings, ref float power, ref float flaps, ref float trim, ref Vector3 startVelocity, out Quaternion orientation)
        {
            // Starts from the runway pose used for unknown values. Airborne cases also set power,
            // flaps, trim and velocity; ground cases only set position and heading.
            Vector3 startPosition = new Vector3(5369.48f, 25.136f, -3788.90f);
            orientation = Quaternion.CreateFromAxisAngle(Vector3.UnitY, MathHelper.ToRadians(126.5f));
            PlaneStartPositions startPositionT = settings.planeStartPosition;

            #region Check If planeStartPosition Is Valid
            // Valley starts exist only on the large island; on the small one the runway start is
            // used and a message shows for 4 seconds.
            if (!loadLargeMap)
            {
                if (startPositionT == PlaneStartPositions.valley1 || startPositionT == PlaneStartPositions.valley2)
                {
                    statusMessage.ShowMessage(Strings.PosOnLargeIslandOnly, 4f);
                    startPositionT = PlaneStartPositions.rw15;
                }
            }
            #endregion
            switch (startPositionT)
            {
                #region cases
                // Airborne approach start: power 0.02, flaps -30, trim, and a velocity passed
                // unscaled to the physics model.
                case PlaneStartPositions.final15:
                    power = 0.02f;
                    flaps = -30f;
                    trim = -1.5249988f;
                    startVelocity = new Vector3(-37.08916f, 0.1410581f, 0.002855579f);
                    startPosition = new Vector3(5325.675f, 34.80148f, -3847.938f);
                    orientation = new Quaternion(0.07266205f, 0.8900308f, 0.03662427f, 0.4485802f);
                    break;
                case PlaneStartPositions.valley1:
                    power = 0.02f;
                    flaps = -30f;
                    trim = -2.0249987f;
                    startVelocity = new Vector3(-32.08916f, 0.1410581f, 0.002855579f);
                    startPosition = new Vector3(3956.308f, 56.70202f, -1678.066f);
                    orientation = new Quaternion(-0.05304223f, -0.5066211f, 0.08960547f, 0.8558577f);
                    break;
                case PlaneStartPositions.valley2:
                    power = 0.02f;
                    flaps = -30f;
                    trim = -2.0249987f;
                    startVelocity = new Vector3(-35.08916f, 0.1410581f, 0.002855579f);
                    startPosition = new Vector3(3306.299f, 42.00657f, -1826.788f);
                    orientation = new Quaternion(0.06715808f, 0.8728407f, 0.03406187f, 0.4821605f);
                    break;
                // Ground starts face a heading given as a rotation about Y in degrees.
                case PlaneStartPositions.rw33:
                    startPosition = new Vector3(5443.122f, 25.136f, -3689.708f);
                    orientation = Quaternion.CreateFromAxisAngle(Vector3.UnitY, MathHelper.ToRadians(306.5F));
                    break;
                case PlaneStartPositions.hangar1:
                    startPosition = new Vector3(5420.097f, 25.136f, -3750.087f);
                    orientation = Quaternion.CreateFromAxisAngle(Vector3.UnitY, MathHelper.ToRadians(36.5f));
                    break;
                case PlaneStartPositions.hangar2:
                    startPosition = new Vector3(5427.78f, 25.136f, -3739.82f);
                    orientation = Quaternion.CreateFromAxisAngle(Vector3.UnitY, MathHelper.ToRadians(36.5f));
                    break;
                case PlaneStartPositions.apron1:
                    startPosition = new Vector3(5416.878f, 25.136f, -3747.621f);
                    orientation = Quaternion.CreateFromAxisAngle(Vector3.UnitY, MathHelper.ToRadians(36.5f));
                    break;
                case PlaneStartPositions.apron2:
                    startPosition = new Vector3(5424.453f, 25.136f, -3737.411f);
                    orientation = Quaternion.CreateFromAxisAngle(Vector3.UnitY, MathHelper.ToRadians(36.5f));
                    break;
                case PlaneStartPositions.apron3:
                    startPosition = new Vector3(5439.43f, 25.136f, -3714.411f);
                    orientation = Quaternion.CreateFromAxisAngle(Vector3.UnitY, MathHelper.ToRadians(36.5f));
                    break;
                // rw15 and any other value end here, with the same pose as the initial one.
                default:
                    startPosition = new Vector3(5369.48f, 25.136f, -3788.90f);
                    orientation = Quaternion.CreateFromAxisAngle(Vector3.UnitY, MathHelper.ToRadians(126.5f));
                    break;
                    #endregion
            }
            return startPosition;
        }
        /// <summary>
        /// Picks one screen per frame in the same order as Update: start screen, menus with the
        /// reconnect notice, sales screen, or the flight scene. The flight scene renders three
        /// shadow maps, then terrain and horizon, airport, sky, buildings, trees, crash, aircraft
        /// and HUD.
        /// </summary>
        protected override void Draw(GameTime gameTime)
        {
            #region When Start Screen Is Active
            if (startScreenActive)
            {
                #region Show Picture
                this.pictureShow.Draw(ref this.hud.Instruments, Guide.IsTrialMode);
                #endregion
            }
            #endregion
            #region When Menus Are Active
            else if (menusRunning)
            {
                #region Draw Reconnect Screen
                // Reconnect notice: the text is drawn twice, offset 2 pixels in black as a shadow,
                // plus an icon cut from the instruments texture.
                if (reconnectRequest)
                {
                    device.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, Color.Black, 1f, 0);
                    spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.BackToFront, SaveStateMode.SaveState);
                    spriteBatch.DrawString(this.hud.spriteFont, Strings.ReconnectController, new Vector2(374, 340), Color.Black, 0, Vector2.Zero, 1, SpriteEffects.None, 0.5f);
                    spriteBatch.DrawString(this.hud.spriteFont, Strings.ReconnectController, new Vector2(372, 338), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0f);
                    spriteBatch.Draw(hud.Instruments, new Vector2(334, 342), new Rectangle(81, 890, 78, 80), Color.White, 0f, new Vector2(0, 0), 0.3f, SpriteEffects.None, 0f);
                    spriteBatch.End();
                }
                #endregion
                #region Draw Show Pictures
                else
                {
                    this.pictureShow.Draw(ref this.hud.Instruments, Guide.IsTrialMode);
                }
                #endregion
            }
            #endregion
            #region When SalesScreenTrigger Is On
            else if (SalesScreenTrigger == SalesScreenTriggerStatus.On)
            {
                #region Draw Show Pictures
                this.pictureShow.Draw(ref this.hud.Instruments, Guide.IsTrialMode);
                #endregion
            }
            #endregion
            #region When Loading Starts
            else
            {
                #region Check If Plane Crash
                // Outside the cockpit view the aircraft keeps this scale for the main pass too;
                // only the inside view sets it to 1.
                aircraft.scale = 0.1f; // Trick for Shadow
                ///////////////////////////////
                // Draw Scene into render targets for shadow mapping
                //////////////////////////////

                // This shadow map covers 200 m
                this.device.SetRenderTarget(0, this.renderTargetShadow1);
                // Each pass binds its target, swaps in the same-size depth buffer, clears, draws,
                // restores the old buffer and unbinds; the texture is taken only after unbinding.
                this.oldBuffer = device.DepthStencilBuffer;
                this.device.DepthStencilBuffer = this.stencilBufferShadow1;
                this.device.Clear(Color.Green);

                // The level 1 map holds only the aircraft and stays empty after a crash; levels 2
                // and 3 hold the tower and hangar.
                if (!crash)
                {
                    aircraft.Draw(device, cameraSunShadow1, sunPosition, false, true, false, 1.0f);
                }

                this.device.DepthStencilBuffer = this.oldBuffer;
                this.device.SetRenderTarget(0, null);

                // Resolved texture for the level 1 map, bound to the terrain and airport effects
                // below.
                this.shadowTexture1 = renderTargetShadow1.GetTexture();
                #endregion
                #region Render with shadows based on cameras

                // This shadow map covers 50 m
                this.device.SetRenderTarget(0, this.renderTargetShadow2);
                oldBuffer = this.device.DepthStencilBuffer;
                this.device.DepthStencilBuffer = this.stencilBufferShadow2;
                this.device.Clear(Color.Blue);
                this.tower.Draw(cameraSunShadow2, sunPosition, true);
                this.hangar1.Draw(cameraSunShadow2, sunPosition, true);

                this.device.DepthStencilBuffer = this.oldBuffer;
                this.device.SetRenderTarget(0, null);

                this.shadowTexture2 = this.renderTargetShadow2.GetTexture();

                // This shadow map covers 8 m

                this.device.SetRenderTarget(0, this.renderTargetShadow3);
                oldBuffer = this.device.DepthStencilBuffer;
                this.device.DepthStencilBuffer = this.stencilBufferShadow3;
                this.device.Clear(Color.Red);

                this.tower.Draw(cameraSunShadow3, sunPosition, true);
                this.hangar1.Draw(cameraSunShadow3, sunPosition, true);

                this.device.DepthStencilBuffer = this.oldBuffer;
                this.device.SetRenderTarget(0, null);

                this.shadowTexture3 = this.renderTargetShadow3.GetTexture();
                #endregion
                #region Header and various variable calculations

                // Clear the screen
                // if wireframe mode is on, paint background black before
                if (settings.wireFrame)
                {
                    this.GraphicsDevice.Clear(Color.Black);
                    this.device.RenderState.FillMode = FillMode.WireFrame;
                }
                else
                {
                    this.GraphicsDevice.Clear(this.backgroundColor);
                    this.device.RenderState.FillMode = FillMode.Solid;
                }


                bool debug = false;
                Vector3 materialColor = new Vector3(0.8f, 0.3f, 0.1f);
                // The debug flag is passed to the environment effect and also skips the sky.
                if (debuggingCameraActive == false)
                {
                    cam = this.camera1;
                }
                else
                {
                    cam = camera2;
                    debug = true;
                }
                #endregion
                #region Draw Environment

                // Per-frame parameters: the drawing camera's view-projection, the three light
                // view-projections matching the shadow maps, the water phase and the crash ring
                // data.
                this.environmentEffect.CurrentTechnique = this.environmentEffect.Techniques["SimpleLight"];
                environmentEffect.Parameters["ModelViewProj"].SetValue(cam.cameraViewMatrix * cam.cameraProjectionMatrix);
                environmentEffect.Parameters["Model"].SetValue(Matrix.Identity);
                environmentEffect.Parameters["CamPosition"].SetValue(new Vector4(cam.cameraPosition.X, cam.cameraPosition.Y, cam.cameraPosition.Z, 0));
                environmentEffect.Parameters["Time"].SetValue(virtualTime);
                environmentEffect.Parameters["LightViewProj1"].SetValue(this.cameraSunShadow1.cameraViewMatrix * this.cameraSunShadow1.cameraProjectionMatrix);
                environmentEffect.Parameters["LightViewProj2"].SetValue(this.cameraSunShadow2.cameraViewMatrix * this.cameraSunShadow2.cameraProjectionMatrix);
                environmentEffect.Parameters["LightViewProj3"].SetValue(this.cameraSunShadow3.cameraViewMatrix * this.cameraSunShadow3.cameraProjectionMatrix);
                environmentEffect.Parameters["ShadowTexture1"].SetValue(this.shadowTexture1);
                environmentEffect.Parameters["ShadowTexture2"].SetValue(this.shadowTexture2);
                environmentEffect.Parameters["ShadowTexture3"].SetValue(this.shadowTexture3);
                environmentEffect.Parameters["DirectionalLight"].SetValue(new Vector4(sunPosition.X, sunPosition.Y, sunPosition.Z, 0));
                environmentEffect.Parameters["debug"].SetValue(debug);
                environmentEffect.Parameters["usePixelFog"].SetValue(false);
                environmentEffect.Parameters["textureAvailable"].SetValue(false);
                environmentEffect.Parameters["MaterialColor"].SetValue(materialColor);
                environmentEffect.Parameters["SurfaceTexture2"].SetValue(envTexture1);
                environmentEffect.Parameters["SurfaceTexture3"].SetValue(envTexture2);
                environmentEffect.Parameters["SurfaceTexture4"].SetValue(envTexture3);
                environmentEffect.Parameters["SurfaceTexture2_Detail"].SetValue(envTexture1_Detail);
                environmentEffect.Parameters["WaterSurface"].SetValue(envTexture_Water);
                environmentEffect.Parameters["WaterSurfaceCrash"].SetValue(planeCrash.textureWaterRings);
                if (!replayActive)
                {
                    environmentEffect.Parameters["waterCrashActive"].SetValue(planeCrash.waterCrashActive);
                }
                else
                {
                    // During a replay the water rings follow the recorded crash type.
                    environmentEffect.Parameters["waterCrashActive"].SetValue(replay.GetReplayCrashType() == CrashType.Water);
                }
                environmentEffect.Parameters["waterCrashTime"].SetValue(Convert.ToSingle(planeCrash.crashTime.TotalSeconds));
                environmentEffect.Parameters["waterCrashPos1"].SetValue(planeCrash.waterCrashPos1);
                environmentEffect.Parameters["waterCrashPos2"].SetValue(planeCrash.waterCrashPos2);
                environmentEffect.Parameters["waterCrashPos3"].SetValue(planeCrash.waterCrashPos3);
                // CommitChanges before Begin pushes all these parameter changes to the effect.
                environmentEffect.CommitChanges();
                this.environmentEffect.Begin();
                foreach (EffectPass pass in environmentEffect.CurrentTechnique.Passes)
                {
                    pass.Begin();
                    // Draw Terrain
                    terrain.Draw(device, ref environmentEffect, debugMode);
                    #region Set Fog for Drawing Horizon and Sky
                    // Fog is switched on inside the pass for the horizon, and CommitChanges
                    // applies it without restarting the pass; the next frame sets it off again for
                    // the terrain.
                    environmentEffect.Parameters["usePixelFog"].SetValue(true);
                    environmentEffect.CommitChanges();
                    #endregion
                    #region Draw Horizon
                    horizon.Draw();
                    #endregion
                    pass.End();
                }
                environmentEffect.End();

                #endregion
                #region Draw Airport
                // Set parameters for ground Effect on airport terrain .X File
                airport.effect.Parameters["CamPosition"].SetValue(new Vector4(cam.cameraPosition.X, cam.cameraPosition.Y, cam.cameraPosition.Z, 0));
                airport.effect.Parameters["Time"].SetValue(virtualTime);
                airport.effect.Parameters["ShadowTexture1"].SetValue(this.shadowTexture1);
                airport.effect.Parameters["ShadowTexture2"].SetValue(this.shadowTexture2);
                airport.effect.Parameters["ShadowTexture3"].SetValue(this.shadowTexture3);
                airport.effect.Parameters["DirectionalLight"].SetValue(new Vector4(sunPosition.X, sunPosition.Y, sunPosition.Z, 0));
                airport.effect.Parameters["debug"].SetValue(false);
                airport.effect.Parameters["textureAvailable"].SetValue(true);
                airport.effect.Parameters["SurfaceTexture"].SetValue(airport.texture);
                airport.effect.Parameters["AirportTexture"].SetValue(airport.textureCoarse);
                airport.effect.Parameters["SurfaceTexture2"].SetValue(envTexture1);
                airport.effect.Parameters["SurfaceTexture3"].SetValue(envTexture2);
                airport.effect.Parameters["SurfaceTexture4"].SetValue(envTexture3);
                airport.effect.Parameters["SurfaceTexture2_Detail"].SetValue(envTexture1_Detail);
                airport.effect.Parameters["useTerrainTexture"].SetValue(true);

                // The airport uses the same three light matrices, so its shadows line up with the
                // terrain's.
                airport.Draw(this.camera1, this.cameraSunShadow1.cameraViewMatrix * this.cameraSunShadow1.cameraProjectionMatrix, this.cameraSunShadow2.cameraViewMatrix * this.cameraSunShadow2.cameraProjectionMatrix, this.cameraSunShadow3.cameraViewMatrix * this.cameraSunShadow3.cameraProjectionMatrix);
                #endregion
                #region Draw Sky
                // The sky box follows the camera, set by SetPosition in Update, so its distance
                // never changes.
                Matrix skybox = Matrix.CreateTranslation(skyBox.position);

                // The sky is drawn only through the main camera.
                if (debug == false)
                {
                    environmentEffect.CurrentTechnique = environmentEffect.Techniques["Sky"];

                    environmentEffect.Parameters["debug"].SetValue(false);

                    environmentEffect.Parameters["ModelViewProj"].SetValue(skybox * cam.cameraViewMatrix * cam.cameraProjectionMatrix);
                    environmentEffect.Parameters["Model"].SetValue(skybox);

                    environmentEffect.Begin();
                    foreach (EffectPass pass in environmentEffect.CurrentTechnique.Passes)
                    {
                        pass.Begin();
                        // Draw SkyBox
                        skyBox.Draw();
                        pass.End();
                    }
                    environmentEffect.End();
                }

                #endregion

                hangar1.Draw(cam, sunPosition, false);
                IslandTrees.Draw(cam, sunPosition, false);
                tower.Draw(cam, sunPosition, false);

                planeCrash.Draw(cam, sunPosition);


                #region Set Solid Fill Mode For Aircraft

                // The aircraft is always filled, even in wireframe mode.
                device.RenderState.FillMode = FillMode.Solid;
                #endregion
                #region Draw Aircraft
                if (!crash)
                {
                    // Cockpit view: the aircraft is drawn at full scale at the pilot position
                    // correction after clearing depth, so terrain never hides the cockpit; the
                    // offset is undone after drawing.
                    if (insideAircraft)
                    {
                        aircraft.scale = 1f;
                        aircraft.position += aircraft.Pilot1PositionCorrection;
                        device.Clear(ClearOptions.DepthBuffer, Color.Black, 1f, 0);
                    }

                    aircraft.Draw(device, cam, sunPosition, false, false, insideAircraft, settings.planeVisibility);
                    if (insideAircraft)
                    {
                        aircraft.position -= aircraft.Pilot1PositionCorrection;
                    }
                }
                #endregion
                #region HUD And Status Message Draw

                float speed = 0.0f;
                // The HUD shows the recorded speed in replay, else the live physics speed in the
                // same units as aircraft.speed.
                if (replayActive)
                {
                    speed = replay.GetReplayAircraftSpeed();
                }
                else
                {
                    speed = planePhysics.Velocity_ac.Length() * 3.6f / 1.852216f;
                }
                hud.SetCorrectionValues(Convert.ToInt32(Xcorr), Convert.ToInt32(Ycorr), Convert.ToInt32(Zcorr));
                // Both altitudes are scaled by 3.281, the feet-per-metre factor: height above zero
                // and height above the arrow's ground point, each lowered by 0.13.
                hud.Draw(gameTime, aircraft.powerPercentage, -aircraft.flaps, aircraft.trim, aircraft.stall, (aircraft.position.Y - 0.13f) * 3.281f, ((aircraft.position.Y - arrows[0].position.Y) - 0.13f) * 3.281f, speed, crash, planeCrash.type, replayActive, ref replay, loadLargeMap, ref settings, camera1Mode, camera1.freeCamLookAtAircraft, Guide.IsTrialMode, slowMoveMode, culture);
                statusMessage.Draw();
                #endregion

                base.Draw(gameTime);
            }
            #endregion
        }
        /// <summary>
        /// Runs on the loading thread: builds a fresh Terrain, reads the terrain cells, height maps
        /// and tree data for the chosen island, adding one progress step per file, and sets
        /// terrainLoadingFinished last so Update only sees complete data.
        /// </summary>
        private void BackgroundLoader()
        {
            terrain = new Terrain();
            // Collections between stages free the old terrain and temporary buffers before the
            // next large allocation.
            GC.Collect();

            if (loadLargeMap)
            {
                horizon.Init(device, ViewDistance, 2048);
                BackgroundLoaderSetTerrainData_File(device, ref terrain, "TAS129_Tex25_0.IHD");
                BackgroundLoaderSetTerrainData_File(device, ref terrain, "TAS129_Tex25_1.IHD");
                BackgroundLoaderSetTerrainData_File(device, ref terrain, "TAS129_Tex25_2.IHD");
                BackgroundLoaderSetTerrainData_File(device, ref terrain, "TAS129_Tex25_3.IHD");
                BackgroundLoaderSetTerrainData_File(device, ref terrain, "TAS129_Tex25_4.IHD");
                // The height files continue where the previous one stopped: cellX and cellY run
                // row by row across all three files.
                int cellX = 0;
                int cellY = 0;
                BackgroundLoaderSetHeightData_File(ref terrain, ref cellX, ref cellY, "TASH_0.IHD");
                BackgroundLoaderSetHeightData_File(ref terrain, ref cellX, ref cellY, "TASH_1.IHD");
                BackgroundLoaderSetHeightData_File(ref terrain, ref cellX, ref cellY, "TASH_2.IHD");
            }
            else
            {
                horizon.Init(device, ViewDistance, 2048);
                BackgroundLoaderSetTerrainData_File(device, ref terrain, "MiniTAS129_Tex25_0.IHD");
                int cellX = 0;
                int cellY = 0;
                BackgroundLoaderSetHeightData_File(ref terrain, ref cellX, ref cellY, "MiniTASH_0.IHD");
            }
            GC.Collect();

            // Trees are rebuilt after the terrain. Vertex scratch sizes are 5 × 32 × 4 × 1000 =
            // 640000 bytes for the large island and 5 × 8 × 4 × 1000 = 160000 for the small one,
            // reused for every file.
            IslandTrees.Init(device);
            IslandTrees.ResetTreeVertexBuffers();
            if (loadLargeMap)
            {
                byte[] tempVertexData = new byte[5 * 32 * 4 * 1000];
                byte[] tempBitConverter = new byte[4];

                IslandTrees.LoadTreeData_File("Trees_0.IHD", ref tempVertexData, ref tempBitConverter);
                currentLoadingValue++;
                newLoadingValueAvailable = true;
                IslandTrees.LoadTreeData_File("Trees_1.IHD", ref tempVertexData, ref tempBitConverter);
                currentLoadingValue++;
                newLoadingValueAvailable = true;
                IslandTrees.LoadTreeData_File("Trees_2.IHD", ref tempVertexData, ref tempBitConverter);
                currentLoadingValue++;
                newLoadingValueAvailable = true;
                IslandTrees.LoadTreeData_File("Trees_3.IHD", ref tempVertexData, ref tempBitConverter);
                currentLoadingValue++;
                newLoadingValueAvailable = true;
                IslandTrees.LoadTreeData_File("Trees_4.IHD", ref tempVertexData, ref tempBitConverter);
                currentLoadingValue++;
                newLoadingValueAvailable = true;
                IslandTrees.LoadTreeData_File("Trees_5.IHD", ref tempVertexData, ref tempBitConverter);
                currentLoadingValue++;
                newLoadingValueAvailable = true;
                IslandTrees.LoadTreeData_File("Trees_6.IHD", ref tempVertexData, ref tempBitConverter);
                currentLoadingValue++;
                newLoadingValueAvailable = true;
                IslandTrees.LoadTreeData_File("Trees_7.IHD", ref tempVertexData, ref tempBitConverter);
                currentLoadingValue++;
                newLoadingValueAvailable = true;
            }
            else
            {
                byte[] tempVertexData = new byte[5 * 8 * 4 * 1000];
                byte[] tempBitConverter = new byte[4];

                IslandTrees.LoadTreeData_File("Trees_Mini_Island3.IHD", ref tempVertexData, ref tempBitConverter);
                currentLoadingValue++;
                newLoadingValueAvailable = true;
            }
            GC.Collect();
            // Written last, so every counter and cell is in place before Update hands over to the
            // flight.
            terrainLoadingFinished = true;
        }

        /// <summary>
        /// Reads one terrain .IHD file: an int32 cell count, a bool saying whether a header
        /// follows, the optional header (levels, cells in X and Y, cell width, quad distance, then
        /// Terrain.Init), and per cell its X and Y followed by data read by TerrainCell.LoadData.
        /// The layout matches what BackgroundLoaderSetTerrainData writes.
        /// </summary>
        public void BackgroundLoaderSetTerrainData_File(GraphicsDevice device, ref Terrain terrain, string filename)
        {
            // Files lie in TerrainData under the title's install location.
            string fullfilename = System.IO.Path.Combine(StorageContainer.TitleLocation, "TerrainData", filename);
            FileStream fileStream = System.IO.File.Open(fullfilename, FileMode.Open, FileAccess.Read);
            BinaryReader fileReader = new BinaryReader(fileStream);

            int arraySize = fileReader.ReadInt32();

            bool configure = fileReader.ReadBoolean();
            if (configure)
            {
                terrain.levels = fileReader.ReadInt32();
                terrain.numberOfCellsX = fileReader.ReadInt32();
                terrain.numberOfCellsY = fileReader.ReadInt32();
                terrain.cellWidth = fileReader.ReadInt32();
                terrain.quadDistance = fileReader.ReadInt32();
                terrain.Init();
            }
            // One scratch vertex array and byte buffer, 18189 vertices of 32 bytes each, are
            // reused for all cells of the file.
            VertexPositionNormalTexture[] tempVertexArray = new VertexPositionNormalTexture[18189];
            byte[] tempVertexData = new byte[(18189 * 32)];

            for (int i = 0; i < arraySize; i++)
            {
                int cellX = fileReader.ReadInt32();
                int cellY = fileReader.ReadInt32();
                // Cells are indexed row first: terrainCells[y][x].
                terrain.terrainCells[cellY][cellX] = new TerrainCell();
                terrain.terrainCells[cellY][cellX].LoadData(device, ref fileReader, ref tempVertexArray, ref tempVertexData);
                currentLoadingValueX = cellX;
                currentLoadingValueY = cellY;
                newLoadingValueAvailable = true;
            }
            // One progress step per file, not per cell.
            currentLoadingValue++;
            newLoadingValueAvailable = true;
            fileStream.Close();
        }


        /// <summary>
        /// Decodes terrain cells packed into texture pixels and can write them as an .IHD file in
        /// the layout BackgroundLoaderSetTerrainData_File reads: count, firstFile flag, the header
        /// when firstFile is set, then X, Y and each cell's data written by SetData.
        /// </summary>
        public void BackgroundLoaderSetTerrainData(GraphicsDevice device, Texture2D texture, bool firstFile, ref Terrain terrain, string filename, bool saveData)
        {

            Color[] tempColor = new Color[texture.Width * texture.Height];
            texture.GetData(tempColor);

            // Pixels are unpacked to B, G, R, A bytes, as in GetTextureBytes, and the fields are
            // then read from that buffer with BitConverter.
            byte[] tempDecode = new byte[texture.Width * texture.Height * 4];

            int tempDecodeIndex = 0;
            int tempColorIndex = 0;
            for (int i = 0; i < texture.Height; i++)
            {
                for (int j = 0; j < texture.Width; j++)
                {
                    tempDecode[tempDecodeIndex++] = Convert.ToByte(tempColor[tempColorIndex].B);
                    tempDecode[tempDecodeIndex++] = Convert.ToByte(tempColor[tempColorIndex].G);
                    tempDecode[tempDecodeIndex++] = Convert.ToByte(tempColor[tempColorIndex].R);
                    tempDecode[tempDecodeIndex++] = Convert.ToByte(tempColor[tempColorIndex].A);
                    tempColorIndex++;
                }
            }
            tempDecodeIndex = 0;

            // The first four bytes hold the cell count; the header, if any, follows.
            int arraySize = BitConverter.ToInt32(tempDecode, tempDecodeIndex);
            tempDecodeIndex += 4;

            FileStream fileStream = null;
            BinaryWriter fileWriter = null;
            if (saveData == true)
            {
                fileStream = System.IO.File.Create(filename + ".IHD");
                fileWriter = new BinaryWriter(fileStream);
                fileWriter.Write(arraySize);
                fileWriter.Write(firstFile);
            }

            if (firstFile)
            {
                terrain.levels = BitConverter.ToInt32(tempDecode, tempDecodeIndex);
                tempDecodeIndex += 4;
                terrain.numberOfCellsX = BitConverter.ToInt32(tempDecode, tempDecodeIndex);
                tempDecodeIndex += 4;
                terrain.numberOfCellsY = BitConverter.ToInt32(tempDecode, tempDecodeIndex);
                tempDecodeIndex += 4;
                terrain.cellWidth = BitConverter.ToInt32(tempDecode, tempDecodeIndex);
                tempDecodeIndex += 4;
                terrain.quadDistance = BitConverter.ToInt32(tempDecode, tempDecodeIndex);
                tempDecodeIndex += 4;
                terrain.Init();
                if (saveData == true)
                {
                    fileWriter.Write(terrain.levels);
                    fileWriter.Write(terrain.numberOfCellsX);
                    fileWriter.Write(terrain.numberOfCellsY);
                    fileWriter.Write(terrain.cellWidth);
                    fileWriter.Write(terrain.quadDistance);
                }
            }

            for (int i = 0; i < arraySize; i++)
            {
                MapData tempMapData = new MapData();
                // SetBytes returns how many bytes it consumed, which moves the read position on.
                tempDecodeIndex += tempMapData.SetBytes(ref tempDecode, tempDecodeIndex);
                if (saveData == true)
                {
                    fileWriter.Write(tempMapData.X);
                    fileWriter.Write(tempMapData.Y);
                }
                terrain.terrainCells[tempMapData.Y][tempMapData.X] = new TerrainCell();
                terrain.terrainCells[tempMapData.Y][tempMapData.X].SetData(device, ref tempMapData, saveData, ref fileWriter);
            }

            currentLoadingValue++;
            newLoadingValueAvailable = true;
            if (saveData == true)
            {
                fileStream.Close();
            }
        }

        /// <summary>
        /// Same texture decoding for height maps: an int32 cell count, then per cell an int32 float
        /// count and that many floats. Cells are filled row by row from cellX and cellY, which the
        /// caller carries across files; saving writes the layout BackgroundLoaderSetHeightData_File
        /// reads.
        /// </summary>
        public void BackgroundLoaderSetHeightData(Texture2D texture, ref Terrain terrain, ref int cellX, ref int cellY, string filename, bool saveData)
        {
            Color[] tempColor = new Color[texture.Width * texture.Height];
            texture.GetData(tempColor);
            byte[] tempDecode = new byte[texture.Width * texture.Height * 4];
            int tempDecodeIndex = 0;
            int tempColorIndex = 0;
            for (int i = 0; i < texture.Height; i++)
            {
                for (int j = 0; j < texture.Width; j++)
                {
                    tempDecode[tempDecodeIndex++] = Convert.ToByte(tempColor[tempColorIndex].B);
                    tempDecode[tempDecodeIndex++] = Convert.ToByte(tempColor[tempColorIndex].G);
                    tempDecode[tempDecodeIndex++] = Convert.ToByte(tempColor[tempColorIndex].R);
                    tempDecode[tempDecodeIndex++] = Convert.ToByte(tempColor[tempColorIndex].A);
                    tempColorIndex++;
                }
            }
            tempDecodeIndex = 0;
            FileStream fileStream = null;
            BinaryWriter fileWriter = null;
            int arraySize = BitConverter.ToInt32(tempDecode, tempDecodeIndex);
            tempDecodeIndex += 4;
            if (saveData == true)
            {
                fileStream = System.IO.File.Create(filename + ".IHD");
                fileWriter = new BinaryWriter(fileStream);
                fileWriter.Write(arraySize);
            }
            for (int i = 0; i < arraySize; i++)
            {
                int stuffSize = BitConverter.ToInt32(tempDecode, tempDecodeIndex);
                tempDecodeIndex += 4;
                if (saveData == true)
                {
                    fileWriter.Write(stuffSize);
                }
                // The cell must already exist from the terrain data; only its height buffer is
                // created here.
                terrain.terrainCells[cellY][cellX].heightMapBuffer = new float[stuffSize];
                for (int k = 0; k < stuffSize; k++)
                {
                    terrain.terrainCells[cellY][cellX].heightMapBuffer[k] = BitConverter.ToSingle(tempDecode, tempDecodeIndex);
                    tempDecodeIndex += 4;
                    if (saveData == true)
                    {
                        fileWriter.Write(terrain.terrainCells[cellY][cellX].heightMapBuffer[k]);
                    }
                }
                // Example with 4 cells per row: after cell (3, 0) the next one is (0, 1).
                cellX++;
                if (cellX == terrain.numberOfCellsX)
                {
                    cellX = 0;
                    cellY++;
                }
            }
            currentLoadingValue++;
            newLoadingValueAvailable = true;
            if (saveData == true)
            {
                fileStream.Close();
            }
        }

        /// <summary>
        /// Reads one height .IHD file into cells already created by the terrain files, continuing
        /// at cellX and cellY; each float goes through ConvertBytes, so the little-endian file
        /// reads correctly on either byte order.
        /// </summary>
        public void BackgroundLoaderSetHeightData_File(ref Terrain terrain, ref int cellX, ref int cellY, string filename)
        {
            string fullfilename = System.IO.Path.Combine(StorageContainer.TitleLocation, "TerrainData", filename);
            FileStream fileStream = System.IO.File.Open(fullfilename, FileMode.Open, FileAccess.Read);
            BinaryReader fileReader = new BinaryReader(fileStream);
            byte[] tempDecode = new byte[129 * 129 * 4];
            byte[] bitConvert = new byte[4];
            int arraySize = fileReader.ReadInt32();

            for (int i = 0; i < arraySize; i++)
            {
                int stuffSize = fileReader.ReadInt32();
                int tempDecodeIndex = 0;
                // Reads the whole float block of one cell at once, four bytes per float.
                tempDecode = fileReader.ReadBytes(stuffSize * 4);
                terrain.terrainCells[cellY][cellX].heightMapBuffer = new float[stuffSize];
                for (int k = 0; k < stuffSize; k++)
                {
                    ConvertBytes(ref tempDecode, tempDecodeIndex, ref bitConvert);
                    terrain.terrainCells[cellY][cellX].heightMapBuffer[k] = BitConverter.ToSingle(bitConvert, 0);
                    tempDecodeIndex += 4;
                }
                cellX++;
                if (cellX == terrain.numberOfCellsX)
                {
                    cellX = 0;
                    cellY++;
                }
            }
            currentLoadingValue++;
            newLoadingValueAvailable = true;
            fileStream.Close();
        }

        /// <summary>
        /// Copies four bytes into target in the order BitConverter needs: unchanged on
        /// little-endian machines, reversed on big-endian ones, so data stored little-endian gives
        /// the same value on both.
        /// </summary>
        private void ConvertBytes(ref byte[] source, int startIndex, ref byte[] target)
        {
            if (BitConverter.IsLittleEndian)
            {
                target[0] = source[startIndex];
                target[1] = source[startIndex + 1];
                target[2] = source[startIndex + 2];
                target[3] = source[startIndex + 3];
            }
            else
            {
                target[3] = source[startIndex];
                target[2] = source[startIndex + 1];
                target[1] = source[startIndex + 2];
                target[0] = source[startIndex + 3];
            }
        }

        /// <summary>
        /// Unpacks a texture into bytes, four per pixel in B, G, R, A order, row by row; a 2 × 2
        /// texture gives 16 bytes. It feeds data stored as texture pixels to the physics model.
        /// </summary>
        public byte[] GetTextureBytes(Texture2D texture)
        {
            Color[] tempColor = new Color[texture.Width * texture.Height];
            texture.GetData(tempColor);
            byte[] tempDecode = new byte[texture.Width * texture.Height * 4];
            int tempDecodeIndex = 0;
            int tempColorIndex = 0;
            for (int i = 0; i < texture.Height; i++)
            {
                for (int j = 0; j < texture.Width; j++)
                {
                    tempDecode[tempDecodeIndex++] = Convert.ToByte(tempColor[tempColorIndex].B);
                    tempDecode[tempDecodeIndex++] = Convert.ToByte(tempColor[tempColorIndex].G);
                    tempDecode[tempDecodeIndex++] = Convert.ToByte(tempColor[tempColorIndex].R);
                    tempDecode[tempDecodeIndex++] = Convert.ToByte(tempColor[tempColorIndex].A);
                    tempColorIndex++;
                }
            }
            return tempDecode;
        }



        /// <summary>
        /// Sets vibration from speed, wheel contact and power: the left motor gets wheel rumble and
        /// the right motor trigger rumble, both zero below speed 3. With rumble off it only stops
        /// the vibration.
        /// </summary>
        public void SetControllerRumble(PlayerIndex playerIndex, ref AircraftObject plane, bool rumbleEnabled)
        {
            if (!rumbleEnabled)
            {
                GamePad.SetVibration(playerIndex, 0f, 0f);
            }
            else
            {
                // Contact weights: 0.4 for each main wheel and 0.2 for the nose wheel, so all
                // three on the ground give 1.0 and none give 0.
                float maxSpeed = 50.0f;
                float wheelSummand = 0.4f;
                float left = wheelSummand;
                float right = wheelSummand;
                float front = 0.2f;

                if (!plane.groundContactRight)
                {
                    right = 0.0f;
                }
                if (!plane.groundContactLeft)
                {
                    left = 0.0f;
                }
                if (!plane.groundContactFront)
                {
                    front = 0.0f;
                }
                float wheels = right + left + front;
                // Speed is capped at 50.
                float speed = maxSpeed;
                if (plane.speed < maxSpeed)
                {
                    speed = plane.speed;
                }
                float rumbleTriggers = 0.0f;
                float overallRumble;
                // Above 25 the trigger rumble falls with speed as 1 - (speed - 25) / 50 × 1.8:
                // 0.46 at 40, 0.1 at 50. Below it rises as (speed + 3.33) / 50 × 2, e.g. 0.53 at
                // 10.
                if (speed > maxSpeed / 2)
                {
                    rumbleTriggers = 1f - ((speed - (maxSpeed / 2)) / maxSpeed * 1.8f);
                }
                else
                {
                    overallRumble = (speed + (maxSpeed / 15.0f));
                    rumbleTriggers = overallRumble / maxSpeed * 2.0f;
                }
                float rumbleWheels = 0;
                // Wheel rumble starts above 16.67 as (speed - 16.67) / 50 × 1.5, e.g. 0.7 at 40
                // and 1.0 at 50.
                if (speed > (maxSpeed / 3))
                {
                    rumbleWheels = ((speed - (maxSpeed / 3)) / maxSpeed * 3.0f / 2.0f);
                }
                if (plane.speed < 3)
                {
                    rumbleTriggers = 0;
                    rumbleWheels = 0;
                }

                rumbleTriggers *= wheels;
                rumbleWheels *= wheels;
                // Trigger rumble is scaled by 0.7 × (power / 2 + 0.5), from 0.35 at no power to
                // 0.7 at full. Example: speed 40, all wheels down, power 0.5 gives 0.46 × 0.525 ≈
                // 0.24.
                rumbleTriggers *= (0.7f) * (plane.powerPercentage / 2 + 0.5f);
                rumbleWheels *= 1f;

                // When both fall to zero, the last vibration keeps running for five more frames
                // and is cleared on the sixth; the counter then stays at 0, so zero is sent on
                // every later frame.
                bool rumbleActiveLastCycle = true;
                if ((rumbleWheels == 0) && (rumbleTriggers == 0))
                {
                    rumbleActiveLastCycle = false;
                    rumbleCounter--;
                    if (rumbleCounter <= 0)
                    {
                        rumbleActiveLastCycle = true;
                    }
                    if (rumbleCounter < 0)
                    {
                        rumbleCounter = 0;
                    }

                }
                else
                {
                    rumbleCounter = 6;
                }
                if (rumbleActiveLastCycle)
                {
                    GamePad.SetVibration(playerIndex, rumbleWheels, rumbleTriggers);
                }
            }
        }
        /// <summary>
        /// Loads settings from storage. A successful load applies them, resetting the flight only
        /// on the first load; a failed load takes the profile's inverted-Y and right-stick movement
        /// preferences when a gamer is known.
        /// </summary>
        public bool TryToLoadSettings()
        {
            bool loadWasSuccessfull = false;
            if (settings.LoadSettings(ref guideInteraction))
            {
                loadWasSuccessfull = true;
                if (this.firstSettingsLoad)
                {
                    this.firstSettingsLoad = false;
                    ApplySettingsToGame(true);
                }
                else
                {
                    ApplySettingsToGame(false);
                }
            }
            else
            {
                // Profile defaults are only read when a gamer was picked on the start screen.
                if (guideInteraction.gamer != null)
                {
                    settings.InvertYView = this.guideInteraction.gamer.GameDefaults.InvertYAxis;
                    if (guideInteraction.gamer.GameDefaults.MoveWithRightThumbStick)
                    { settings.stickLayout = StickLayout.RightFlyer; }
                }
            }
            return loadWasSuccessfull;
        }
        /// <summary>
        /// Pushes loaded settings into the game: head position, instrument layout, sun angles,
        /// volumes doubled for the audio engine, and the music title; resetFlight also restarts the
        /// flight so a new start position takes effect.
        /// </summary>
        public void ApplySettingsToGame(bool resetFlight)
        {
            aircraft.Pilot1HeadOriginalPosition = settings.headPosition;
            hud.SetInstrumentPosition(!(camera1Mode == CameraMode.InsideAircraft), ref settings);
            sunAngles = settings.sunPosition;
            ObroNexAudio.VolumeInside = settings.volumeFX * 2f;
            VDAudioFX.Volume = settings.volumeFX * 2f;
            VDAudioMusic.Volume = settings.volumeMusic * 2f;
            switch (settings.music)
            {
                case musicTitles.Track1:
                    VDAudioMusic.PlayMusic(VDAudioMusic.MusicTitle.AngelicDisko);
                    break;
                case musicTitles.Track2:
                    VDAudioMusic.PlayMusic(VDAudioMusic.MusicTitle.DemoOrch);
                    break;
                case musicTitles.Track3:
                    VDAudioMusic.PlayMusic(VDAudioMusic.MusicTitle.Fairies);
                    break;
                case musicTitles.Track4:
                    VDAudioMusic.PlayMusic(VDAudioMusic.MusicTitle.HourOfTriumph);
                    break;
                case musicTitles.Track5:
                    VDAudioMusic.PlayMusic(VDAudioMusic.MusicTitle.OrchestralBuilder);
                    break;
                case musicTitles.Off:
                default:
                    VDAudioMusic.StopMusic();
                    break;
            }
            if (resetFlight)
            {
                this.ResetFlight(true);
            }
        }
        /// <summary>
        /// Starts an island load. menusRunning hands Update and Draw to the loading screen before
        /// the worker thread starts, so the flight code does not use the terrain while it is
        /// replaced.
        /// </summary>
        public void LoadTerrain()
        {
            pictureShow.terrainLoadingActive = true;
            menusRunning = true;
            loadingTerrain = true;
            terrainLoadingFinished = false;
            currentLoadingValue = 0;
            if (loadLargeMap)
            {
                // The step total shown to the player: the three increments of the small map,
                // and the sixteen the loader makes for the large map.
                maxLoadingValue = 16;
            }
            else
            {
                maxLoadingValue = 3;
            }
            // The screen text starts at " 0 / 3 ..." or " 0 / 16 ...".
            pictureShow.terrainLoadingPercentage = " 0" + " / " + maxLoadingValue.ToString() + " ...";
            // A new thread for every load; loadLargeMap must already hold the choice.
            backgroundLoadingThread = new System.Threading.Thread(new System.Threading.ThreadStart(BackgroundLoader));
            backgroundLoadingThread.Start();
            pictureShow.StartTerrainLoading();
        }
        /// <summary>
        /// Puts the aircraft back at the configured start: controls reset, physics rebuilt, replay
        /// left, crash cleared, camera distance and zoom reset, menus closed and volumes reapplied.
        /// With stopCrashDisplay false the wreck effects keep running.
        /// </summary>
        public void ResetFlight(bool stopCrashDisplay)
        {
            // Controls are reset before ResetPhysics, which passes these same fields to
            // PositionAircraft; airborne starts then overwrite them.
            aircraft.powerPercentage = 0.01f;
            aircraft.flaps = 0f;
            aircraft.trim = 0f;
            ResetPhysics(ref settings,ref aircraft.powerPercentage, ref aircraft.flaps, ref aircraft.trim);
            if (replayActive)
            {
                replay.StopReplay();
                crash = replayRecoverData.crash;
                planeCrash.crashTime = replayRecoverData.crashTime;
                if (camera1Mode == CameraMode.Free)
                {
                    camera1.ResetZoom();
                }
                replayActive = false;
                replay.Pause();
            }
            crash = false;
            if (stopCrashDisplay)
            {
                planeCrash.Stop();
            }
            // Hangar starts use camera distance 1, every other start 2.
            if (settings.planeStartPosition == PlaneStartPositions.hangar1 || settings.planeStartPosition == PlaneStartPositions.hangar2)
            {
                camera1.aircraftDistance = 1.0f;
            }
            else
            {
                camera1.aircraftDistance = 2f;
            }
            hud.SetInstrumentPosition(!(camera1Mode == CameraMode.InsideAircraft), ref settings);
            camera1.ResetZoom();
            // Closing the menu here also unpauses the flight.
            settings.settingsMenuActive = false;
            settings.pauseForMenu = false;
            // Volumes here are doubled, as in the volume menu (line 1849).
            VDAudioFX.Volume = settings.volumeFX * 2f;
            ObroNexAudio.VolumeInside = settings.volumeFX * 2f;
            VDAudioMusic.Volume = settings.volumeMusic * 2f;
        }
        #endregion
    }
}
