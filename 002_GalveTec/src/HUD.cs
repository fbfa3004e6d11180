/*
 * Draws the heads-up layer each frame from state the caller pushes in. SetInstrumentPosition picks
 * the instruments' scale and corner from the settings, SetPlaneOrientation turns a direction into
 * a compass heading and stores pitch and bank, and Draw renders everything in one sprite batch.
 * Init must run first, because every picture is cut from the Instruments texture with the
 * rectangles it sets. Draw picks one screen in priority order: reconnect, file progress, settings
 * menu, replay menu, then control hints. The instruments and the replay bar are drawn under every
 * screen but the reconnect one. Hint helpers return the next line's y, so callers chain them down
 * a column, and every string goes through DrawText, whose layer depths put shadows behind text.
 */
using System;
using System.Globalization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GalveTec.Properties;

namespace GalveTec
{
    /// <summary>
    /// Draws over the flight: instruments, hints, the settings menu and the replay screens.
    /// </summary>
    class HUD
    {
        /// <summary>
        /// Supplied by the owner; Draw calls Begin and End on it once per call, so it must not
        /// already be inside a Begin when Draw runs.
        /// </summary>
        public SpriteBatch spriteBatch;
        public SpriteFont spriteFont;
        // a field, because Game1 passes it by ref
        public Texture2D Instruments;
        /// <summary>
        /// While set, Draw shows only the reconnect hint and returns before instruments, the replay
        /// bar or any menu.
        /// </summary>
        public bool showConnectionScreen = false;

        // parts of the UI texture, as PictureShow uses them
        private Rectangle A;
        private Rectangle B;
        /// <summary>
        /// The arrows mark the selected menu entry and, turned a quarter turn, the replay
        /// positions; the red one marks a refused entry or a region bound.
        /// </summary>
        private Rectangle ArrowGreen;
        private Rectangle ArrowRed;
        /// <summary>
        /// Three 178-pixel squares stacked into the compass: base, turning card and top.
        /// </summary>
        private Rectangle HeadingBaseOrigin;
        private Rectangle HeadingDigitOrigin;
        private Rectangle HeadingTopOrigin;

        // top left and size of the instruments; scale 0 hides them
        private Vector2 instrumentPosition;
        /// <summary>
        /// Stays 0 until SetInstrumentPosition runs, so the instruments are hidden by default.
        /// </summary>
        private float instrumentScale;

        // degrees, from SetPlaneOrientation
        private float heading;
        private float pitch;
        private float roll;

        // whole numbers; the zero section keeps a value like -0.3 from showing as "-0"
        private const string Whole = "0;-0;0";

        /// <summary>
        /// Must run before the first Draw; until then every source rectangle is empty.
        /// </summary>
        public void Init()
        {
            A = new Rectangle(81, 890, 78, 80);
            B = new Rectangle(241, 890, 78, 80);
            ArrowGreen = new Rectangle(235, 724, 50, 46);
            ArrowRed = new Rectangle(235, 771, 50, 46);
            HeadingBaseOrigin = new Rectangle(0, 534, 178, 178);
            HeadingDigitOrigin = new Rectangle(180, 534, 178, 178);
            HeadingTopOrigin = new Rectangle(360, 534, 178, 178);
        }

        // top left in the cockpit, bottom left in the outside views
        public void SetInstrumentPosition(bool outsideView, ref UserSettings settings)
        {
            // Any value other than Large, Medium and Small gives scale 0, which Draw reads as
            // hiding the instruments.
            switch (settings.instrumentDisplay)
            {
                case InstrumentDisplay.Large:
                    instrumentScale = 1f;
                    break;
                case InstrumentDisplay.Medium:
                    instrumentScale = 0.8f;
                    break;
                case InstrumentDisplay.Small:
                    instrumentScale = 0.6f;
                    break;
                default:
                    instrumentScale = 0f;
                    break;
            }
            if (outsideView)
            {
                // The top rises with the scale so that top + 240 × scale stays at 680: Large 1
                // gives 440, Medium 0.8 gives 488, Small 0.6 gives 536.
                instrumentPosition = new Vector2(70, 680 - 240 * instrumentScale);
            }
            else
            {
                // In the cockpit the corner is fixed and only the size changes.
                instrumentPosition = new Vector2(70, 50);
            }
        }

        public void Update(GameTime gameTime)
        {
        }

        public void SetPlaneOrientation(Vector3 direction, float pitchDegrees, float rollDegrees)
        {
            // north is -Z, east +X: runway 33 reads 324
            heading = MathHelper.ToDegrees(Convert.ToSingle(Math.Atan2(direction.X, -direction.Z)));
            // Atan2 returns -180..180 and negatives are wrapped. Facing -X gives atan2(-1, 0) =
            // -90°, then 270°. Only X and Z are read, so a climbing direction still gives its
            // ground heading.
            if (heading < 0)
            {
                heading += 360;
            }
            // Stored as given, in degrees, for the PITCH and BANK line.
            pitch = pitchDegrees;
            roll = rollDegrees;
        }

        // Game1's debug counters, not shown
        public void SetCorrectionValues(int x, int y, int z)
        {
        }

        /// <summary>
        /// Reads replay and settings only to choose and fill screens; Replay.loadPossible is
        /// written while a load screen is shown.
        /// </summary>
        public void Draw(GameTime gameTime, float power, float flaps, float trim, bool stall, float altitude, float altitudeAboveGround, float speed, bool crash, CrashType crashType, bool replayActive, ref Replay replay, bool largeIsland, ref UserSettings settings, CameraMode cameraMode, bool freeCamLookAtAircraft, bool trialMode, bool slowMoveMode, CultureInfo culture)
        {
            // BackToFront draws larger layer depths first. The 0.60 shadows sit under the 0.50
            // text, and the compass layers stack from 0.30 at the back to 0.0 in front.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.BackToFront, SaveStateMode.SaveState);
            if (showConnectionScreen)
            {
                // the screen Game1 draws during the menus, here over the halted flight
                DrawHint(A, Strings.ReconnectController, 342, 338, 1f);
                // End has to come before the early return, because each Begin must be closed
                // before the next frame begins again.
                spriteBatch.End();
                return;
            }
            // Scale 0 means hidden, whether the display is off or SetInstrumentPosition has not
            // yet run.
            if (instrumentScale > 0)
            {
                DrawInstruments(power, flaps, trim, stall, altitude, altitudeAboveGround, speed, culture);
            }
            if (replayActive)
            {
                DrawReplayPosition(replay, culture);
            }

            // File progress wins over every menu and hint; a fileProgress of 0.37 shows as "37 %".
            if (replay.savingActive || replay.loadingActive)
            {
                DrawText((replay.savingActive ? Strings.SavingReplayActive : Strings.LoadingReplayActive) + " " + Percent(replay.fileProgress, culture), 460, 330, Color.White, 1f);
            }
            else if (settings.settingsMenuActive)
            {
                DrawSettingsMenu(settings, trialMode, culture);
            }
            else if (replayActive && replay.optionsMenuActive)
            {
                DrawReplayMenu(replay, largeIsland, trialMode, settings.currentLanguage, culture);
            }
            else
            {
                // The right-hand hint column starts at y 60, and each DrawHint at scale 0.8 moves
                // it down 25.6.
                float y = 60;
                // Crash hints count only outside a replay; a replay that shows a crash gets the
                // normal replay hints.
                bool crashHints = !replayActive && crash;
                if (replayActive)
                {
                    y = DrawHint("Back: " + Strings.EndReplay, 900, y, 0.8f);
                    y = DrawHint("X: " + Strings.Options, 900, y, 0.8f);
                }
                else if (crash)
                {
                    // The crash prompts are placed at fixed spots and do not move the right
                    // column.
                    DrawHint(Strings.NewPlane, 460, 400, 1f);
                    DrawHint(Strings.NewPlaneNoFire, 460, 440, 1f);
                }

                if (!settings.hideOnScreenInstructions)
                {
                    // Outside a replay Start and Back are listed here; inside one, Back was
                    // already shown above as ending it.
                    if (!replayActive)
                    {
                        y = DrawHint("Start: " + Strings.Menu, 900, y, 0.8f);
                        y = DrawHint("Back: " + Strings.Replay, 900, y, 0.8f);
                    }
                    y = DrawHint("Y: " + Strings.Camera, 900, y, 0.8f);
                    if (cameraMode == CameraMode.Free)
                    {
                        // the free camera's current look-at and speed
                        if (!crashHints)
                        {
                            // After a crash outside a replay the look-at toggle is left out.
                            y = DrawHint(B, freeCamLookAtAircraft ? Strings.Airplane : Strings.Free, 900, y, 0.8f);
                        }
                        y = DrawHint(Strings.LSClick + ": " + (slowMoveMode ? Strings.Slow : Strings.Fast), 900, y, 0.8f);
                        // The zoom hint is the column's last line, so its returned y is not kept.
                        if (replayActive && freeCamLookAtAircraft)
                        {
                            DrawHint("DPad " + Strings.Up + "/" + Strings.Down + ": " + Strings.Zoom, 900, y, 0.8f);
                        }
                    }
                    else
                    {
                        // The distance hint belongs only to the two stable-horizon follow modes
                        // and is hidden after a crash outside a replay.
                        if (!crashHints && (cameraMode == CameraMode.FollowAircraftDynamicCamStableHorizon || cameraMode == CameraMode.FollowAircraftStaticCamStableHorizon))
                        {
                            y = DrawHint("B + LB/RB: " + Strings.Distance, 900, y, 0.8f);
                        }
                        // Flight-stick lines appear only in live flight; in a replay or after a
                        // crash, only the view stick is listed.
                        y = DrawSticks(settings, !replayActive && !crash, 900, y);
                        if (!replayActive && !crash)
                        {
                            y = DrawHint("DPad " + Strings.UpDownPower, 900, y, 0.8f);
                            y = DrawHint("DPad " + Strings.LeftRightFlaps, 900, y, 0.8f);
                            y = DrawHint("LT/RT: " + Strings.RudderBreak, 900, y, 0.8f);
                            DrawHint("LB/RB: " + Strings.Trim, 900, y, 0.8f);
                        }
                    }
                }
            }
            spriteBatch.End();
        }

        /// <summary>
        /// Everything scales with instrumentScale. At Small (0.6) the compass is 90 px, text lines
        /// are 15.6 apart and text scale is 0.48.
        /// </summary>
        private void DrawInstruments(float power, float flaps, float trim, bool stall, float altitude, float altitudeAboveGround, float speed, CultureInfo culture)
        {
            float s = instrumentScale;
            int x = Convert.ToInt32(instrumentPosition.X);
            int y = Convert.ToInt32(instrumentPosition.Y);
            // Convert.ToInt32 rounds to nearest, ties to even: 150 × 0.8 gives exactly 120, while
            // an offset such as 12 × 0.6 = 7.2 becomes 7.
            int size = Convert.ToInt32(150 * s);

            // compass as on the loading screen, its card turned so the heading is at the top
            spriteBatch.Draw(Instruments, new Rectangle(x + Convert.ToInt32(12 * s), y + Convert.ToInt32(12 * s), size, size), HeadingBaseOrigin,
                new Color(Color.Black, 0.5f), 0.0f, Vector2.Zero, SpriteEffects.None, 0.30f);
            // The base sits in front of its half-transparent black copy, which is shifted 12 ×
            // scale down and right.
            spriteBatch.Draw(Instruments, new Rectangle(x, y, size, size), HeadingBaseOrigin,
                Color.White, 0.0f, Vector2.Zero, SpriteEffects.None, 0.20f);
            // The card's origin (89, 90) is near the middle of its 178-pixel source, and its
            // destination is offset by about half of the 150 × scale size, so it turns about the
            // base's centre. Turning by -heading brings the current heading to the top; heading 90
            // turns it a quarter turn anticlockwise.
            spriteBatch.Draw(Instruments, new Rectangle(x + Convert.ToInt32(76 * s), y + Convert.ToInt32(75 * s), size, size), HeadingDigitOrigin,
                Color.White, -MathHelper.ToRadians(heading), new Vector2(89, 90), SpriteEffects.None, 0.10f);
            // The top layer, at depth 0.0, is drawn last, over the card.
            spriteBatch.Draw(Instruments, new Rectangle(x + Convert.ToInt32(3 * s), y - Convert.ToInt32(1 * s), size, size), HeadingTopOrigin,
                Color.White, 0.0f, Vector2.Zero, SpriteEffects.None, 0.0f);

            // altitudes come as scene units × 3.281; a unit is 10 m (the physics, in m, is 10 × scene)
            float tx = x + 165 * s;
            // Lines are 26 × scale apart, starting level with the compass top and 165 × scale to
            // its right.
            float step = 26 * s;
            float t = 0.8f * s;
            // "000" pads to three digits, so 5.4 shows as 005.
            DrawText("HDG " + heading.ToString("000", culture), tx, y, Color.White, t);
            DrawText("PWR " + Percent(power, culture), tx, y + step, Color.White, t);
            DrawText("FLAPS " + flaps.ToString(Whole, culture), tx, y + 2 * step, Color.White, t);
            // Trim keeps one decimal with a sign: 0.4 gives "+0.4", while -0.02 rounds to zero and
            // takes the third section, "0.0".
            DrawText("TRIM " + trim.ToString("+0.0;-0.0;0.0", culture), tx, y + 3 * step, Color.White, t);
            DrawText("IAS " + speed.ToString(Whole, culture) + " kn", tx, y + 4 * step, Color.White, t);
            // ALT and AGL multiply by 10 to reach feet and group thousands by culture: 152.4 gives
            // 1524, shown as "1,524" in en-US.
            DrawText("ALT " + (altitude * 10).ToString("#,0;-#,0;0", culture) + " ft", tx, y + 5 * step, Color.White, t);
            DrawText("AGL " + (altitudeAboveGround * 10).ToString("#,0;-#,0;0", culture) + " ft", tx, y + 6 * step, Color.White, t);
            DrawText("PITCH " + pitch.ToString(Whole, culture) + "  BANK " + roll.ToString(Whole, culture), tx, y + 7 * step, Color.White, t);
            // STALL is red and takes a ninth line only while stalled.
            if (stall)
            {
                DrawText("STALL", tx, y + 8 * step, Color.Red, t);
            }
        }

        // R with the position (|| while paused); the position and a set region as arrows
        private void DrawReplayPosition(Replay replay, CultureInfo culture)
        {
            // Position is a 0–1 fraction: 0.5 prints "50 %" and puts the marker at 480 + 600 × 0.5
            // = 780.
            float position = replay.GetCurrentReplayPosition();
            DrawText(Strings.R + " " + Percent(position, culture) + (replay.paused ? "  ||" : ""), 480, 575, Color.White, 1f);
            // Region arrows appear only once a region is defined; the green current-position arrow
            // is drawn after them.
            if (replay.replayRegionDefined)
            {
                DrawMarker(ArrowRed, replay.GetReplayRegionStartPosition());
                DrawMarker(ArrowRed, replay.GetReplayRegionEndPosition());
            }
            DrawMarker(ArrowGreen, position);
        }

        private void DrawMarker(Rectangle arrow, float position)
        {
            // Maps 0..1 onto x 480..1080 on a line at y 630. The arrow is turned a quarter turn
            // about (25, 23), near the middle of its 50 × 46 source, and drawn at half size.
            spriteBatch.Draw(Instruments, new Vector2(480 + 600 * position, 630), arrow,
                Color.White, MathHelper.PiOver2, new Vector2(25, 23), 0.5f, SpriteEffects.None, 0.0f);
        }

        private void DrawSettingsMenu(UserSettings settings, bool trialMode, CultureInfo culture)
        {
            Languages language = settings.currentLanguage;
            // Sub-screens are tested in a fixed order, so if several flags are set the first one
            // here wins; the main menu shows only when none is set.
            if (settings.setControllerLayout)
            {
                // The index picks which of the three rows gets the arrow; no row is refused on
                // this screen.
                int i = settings.setControllerLayoutIndex;
                DrawText(Strings.ControllerLayout, 460, 100, Color.White, 1f);
                DrawEntry(Strings.StickLayout + settings.GetStickLayout(language), 0, i, false);
                DrawEntry(Strings.InvertYElevator + settings.GetInvertYElevator(language), 1, i, false);
                DrawEntry(Strings.InvertYView + settings.GetInvertYView(language), 2, i, false);
                // which stick flies and which looks in the chosen layout
                DrawSticks(settings, true, 460, 300);
                DrawMenuHints(Strings.Select, Strings.Back);
            }
            else if (settings.settingsMenuPlaneSectionActive)
            {
                int i = settings.settingsMenuPlaneSectionIndex;
                DrawText(Strings.AirplaneMenu, 460, 100, Color.White, 1f);
                DrawEntry(Strings.AdjustSeat, 0, i, false);
                DrawEntry(Strings.PlaneStartPosition + settings.GetPlaneStartPosition(language), 1, i, false);
                DrawEntry(Strings.InstrumentDisplay + settings.GetInstrumentDisplay(language), 2, i, false);
                DrawEntry(Strings.ControllerRumble + settings.GetRumbleStatus(language), 3, i, false);
                DrawEntry(Strings.planeVisibility + " " + Percent(settings.planeVisibility, culture), 4, i, false);
                // The hint block follows the active edit: the seat uses the adjust hints with
                // front/back added, and visibility uses the left/right value hints.
                if (settings.setHeadPositionActive)
                {
                    DrawAdjustHints(true);
                }
                else if (settings.setPlaneVisibility)
                {
                    DrawValueHints();
                }
                else
                {
                    DrawMenuHints(Strings.Select, Strings.Back);
                }
            }
            else if (settings.settingsMenuGraphicsSectionActive)
            {
                int i = settings.settingsMenuGraphicsSectionIndex;
                DrawText(Strings.GraphicsMenu, 460, 100, Color.White, 1f);
                DrawEntry(Strings.SetSunPosition, 0, i, false);
                DrawEntry(Strings.WireframeDisp + settings.GetWireFrameStatus(language), 1, i, false);
                // Switching island is shown grey, with the red arrow, in trial mode.
                DrawEntry(Strings.SwitchIsland, 2, i, trialMode);
                if (settings.setSunPosition)
                {
                    DrawAdjustHints(false);
                }
                else
                {
                    DrawMenuHints(Strings.Select, Strings.Back);
                }
            }
            else if (settings.settingsMenuSoundSectionActive)
            {
                int i = settings.settingsMenuSoundSectionIndex;
                DrawText(Strings.SoundMenu, 460, 100, Color.White, 1f);
                DrawEntry(Strings.SetVolumeFX, 0, i, false);
                DrawEntry(Strings.SetVolumeMusic, 1, i, false);
                DrawEntry(Strings.Music + settings.GetMusicTitle(language), 2, i, false);
                // Volumes show as percentages under the three entries, which end at y 222.
                DrawText(Strings.VolumeFX + " " + Percent(settings.volumeFX, culture), 460, 280, Color.White, 0.8f);
                DrawText(Strings.VolumeMusic + " " + Percent(settings.volumeMusic, culture), 460, 306, Color.White, 0.8f);
                if (settings.setVolumeFX || settings.setVolumeMusic)
                {
                    DrawValueHints();
                }
                else
                {
                    DrawMenuHints(Strings.Select, Strings.Back);
                }
            }
            else
            {
                // Seven rows, from y 150 to 366, 36 apart.
                int i = settings.settingsMenuSelectionIndex;
                DrawText(Strings.MainMenu, 460, 100, Color.White, 1f);
                DrawEntry(Strings.ControllerLayout, 0, i, false);
                DrawEntry(Strings.AirplaneMenu, 1, i, false);
                DrawEntry(Strings.GraphicsMenu, 2, i, false);
                DrawEntry(Strings.SoundMenu, 3, i, false);
                DrawEntry(Strings.ShowInstructions + settings.GetShowInstructionsStatus(language), 4, i, false);
                DrawEntry(Strings.ResetFlight, 5, i, false);
                DrawEntry(Strings.ExitGame, 6, i, false);
                DrawMenuHints(Strings.Select, Strings.Back);
            }
        }

        private void DrawReplayMenu(Replay replay, bool largeIsland, bool trialMode, Languages language, CultureInfo culture)
        {
            // fileDescriptions holds maxFiles names followed by maxFiles island codes. With
            // maxFiles 4, slot 1's name is entry 1 and its code is entry 5.
            if (replay.replaySaveScreenActive || replay.replayLoadScreenActive)
            {
                bool load = replay.replayLoadScreenActive;
                // Game1 starts a load only when this is set; a slot LoadCurrentSlot refuses is grey
                replay.loadPossible = load && SlotLoadable(replay, replay.fileSlot, largeIsland);
                DrawText(load ? Strings.SelectLoadSlot : Strings.SelectSaveSlot, 460, 100, Color.White, 1f);
                // Each slot's island label sits at x 830 on the same 150 + 36 × i row as its
                // entry.
                for (int i = 0; i < replay.maxFiles; i++)
                {
                    DrawEntry(replay.fileDescriptions[i], i, replay.fileSlot, load && !SlotLoadable(replay, i, largeIsland));
                    if (replay.fileDescriptions[i + replay.maxFiles] == "1")
                    {
                        DrawText(Strings.SaveSmallIsland, 830, 150 + 36 * i, Color.White, 0.8f);
                    }
                    else if (replay.fileDescriptions[i + replay.maxFiles] == "2")
                    {
                        DrawText(Strings.SaveLargeIsland, 830, 150 + 36 * i, Color.White, 0.8f);
                    }
                }
                if (load)
                {
                    // On the load screen the example takes the row after the last slot, index
                    // maxFiles, which SlotLoadable always accepts.
                    DrawEntry(Strings.ExamplePattern, replay.maxFiles, replay.fileSlot, false);
                    // A null first label hides the A hint when the selected slot can't be loaded.
                    DrawMenuHints(replay.loadPossible ? Strings.LoadReplay2 : null, Strings.Back);
                }
                else
                {
                    DrawMenuHints(Strings.Select, Strings.Back);
                }
            }
            else if (replay.replayRegionSetActive)
            {
                // X and Y take the current position as start and end; triggers move it
                DrawText(Strings.SetReplayRegion, 460, 100, Color.White, 1f);
                // The percentages after X and Y appear only once a region exists.
                float y = DrawHint("X: " + Strings.SetStart + (replay.replayRegionDefined ? " " + Percent(replay.GetReplayRegionStartPosition(), culture) : ""), 460, 150, 1f);
                DrawHint("Y: " + Strings.SetEnd + (replay.replayRegionDefined ? " " + Percent(replay.GetReplayRegionEndPosition(), culture) : ""), 460, y, 1f);
                DrawMenuHints(Strings.Clear, Strings.Back);
            }
            else
            {
                int i = replay.replayOptionsSelection;
                DrawText(Strings.Options, 460, 100, Color.White, 1f);
                DrawEntry(Strings.SetReplayRegion, 0, i, false);
                DrawEntry(Strings.ContinousReplay + replay.GetContinousReplayStatus(language), 1, i, false);
                // Saving is refused in trial mode; loading stays selectable.
                DrawEntry(Strings.SaveReplay, 2, i, trialMode);
                DrawEntry(Strings.LoadReplay, 3, i, false);
                DrawMenuHints(Strings.Select, Strings.Back);
            }
        }

        // the rule of Replay.LoadCurrentSlot: the example, or a slot saved on this island ("1" small, "2" large)
        private bool SlotLoadable(Replay replay, int slot, bool largeIsland)
        {
            // The example test comes first, so the example slot never reads an island code. A slot
            // with neither code matches no island and is refused.
            return slot == replay.maxFiles || replay.fileDescriptions[slot + replay.maxFiles] == (largeIsland ? "2" : "1");
        }

        // LeftFlyer flies with the right stick and looks with the left one, RightFlyer the other way round
        private float DrawSticks(UserSettings settings, bool flight, float x, float y)
        {
            // Both strings come from the same test, so flying and looking always use different
            // sticks.
            string flyStick = settings.stickLayout == StickLayout.LeftFlyer ? "RS " : "LS ";
            string viewStick = settings.stickLayout == StickLayout.LeftFlyer ? "LS " : "RS ";
            if (flight)
            {
                y = DrawHint(flyStick + Strings.UpDownElevator, x, y, 0.8f);
                y = DrawHint(flyStick + Strings.LeftRightAileron, x, y, 0.8f);
            }
            y = DrawHint(viewStick + Strings.UpDownView, x, y, 0.8f);
            // Returns the y below the last view line.
            return DrawHint(viewStick + Strings.LeftRightView, x, y, 0.8f);
        }

        // seat and sun: A keeps, B restores, Y gives the factory value
        private void DrawAdjustHints(bool seat)
        {
            // These hints start at y 420, below the menu rows.
            float y = DrawHint("DPad: " + Strings.Up + "/" + Strings.Down, 460, 420, 0.8f);
            y = DrawHint("DPad: " + Strings.Left + "/" + Strings.Right, 460, y, 0.8f);
            if (seat)
            {
                y = DrawHint("LB/RB: " + Strings.Front + "/" + Strings.Back, 460, y, 0.8f);
            }
            y = DrawHint(A, Strings.Set, 460, y, 0.8f);
            y = DrawHint(B, Strings.Cancel, 460, y, 0.8f);
            DrawHint("Y: " + Strings.Reset, 460, y, 0.8f);
        }

        // visibility and volumes: A keeps the value, B does nothing
        private void DrawValueHints()
        {
            float y = DrawHint("DPad: " + Strings.Left + "/" + Strings.Right, 460, 420, 0.8f);
            DrawHint(A, Strings.Set, 460, y, 0.8f);
        }

        private void DrawMenuHints(string a, string b)
        {
            // A null label drops the A hint, but B is always drawn; both sit at y 660, at x 460
            // and 700.
            if (a != null)
            {
                DrawHint(A, a, 460, 660, 1f);
            }
            DrawHint(B, b, 700, 660, 1f);
        }

        // a menu line; the selected one gets the arrow, a refused one is grey with the red arrow
        private void DrawEntry(string text, int index, int selection, bool refused)
        {
            // Rows are 36 apart from y 150. The arrow sits 35 px left of the text and 5 px lower,
            // at half size.
            float y = 150 + 36 * index;
            if (index == selection)
            {
                spriteBatch.Draw(Instruments, new Vector2(425, y + 5), refused ? ArrowRed : ArrowGreen,
                    Color.White, 0.0f, Vector2.Zero, 0.5f, SpriteEffects.None, 0.0f);
            }
            DrawText(text, 460, y, refused ? Color.Gray : Color.White, 1f);
        }

        // a hint line with a button picture in front; returns the next line's y
        private float DrawHint(Rectangle button, string text, float x, float y, float scale)
        {
            // The button picture is drawn at 0.3 × scale and 2 × scale lower, and the text starts
            // 30 × scale to its right.
            spriteBatch.Draw(Instruments, new Vector2(x, y + 2 * scale), button,
                Color.White, 0.0f, Vector2.Zero, 0.3f * scale, SpriteEffects.None, 0.0f);
            return DrawHint(text, x + 30 * scale, y, scale);
        }

        private float DrawHint(string text, float x, float y, float scale)
        {
            DrawText(text, x, y, Color.White, scale);
            // At scale 1 lines are 32 apart; at 0.8 they are 25.6 apart.
            return y + 32 * scale;
        }

        // text with a black shadow two pixels right and down, as in PictureShow
        private void DrawText(string text, float x, float y, Color color, float scale)
        {
            // Depth 0.60 is larger than the text's 0.50, so under the BackToFront sort the shadow
            // is drawn first.
            spriteBatch.DrawString(spriteFont, text, new Vector2(x + 2, y + 2), Color.Black, 0, Vector2.Zero, scale, SpriteEffects.None, 0.60f);
            spriteBatch.DrawString(spriteFont, text, new Vector2(x, y), color, 0, Vector2.Zero, scale, SpriteEffects.None, 0.50f);
        }

        private string Percent(float value, CultureInfo culture)
        {
            // 0.456 becomes 45.6 and shows "46 %"; -0.004 becomes -0.4, rounds to zero and takes
            // the third section, "0 %".
            return (value * 100).ToString(Whole, culture) + " %";
        }
    }
}
