/*
 * Records a flight into a circular buffer of packed frames and plays it back at variable speed,
 * over the whole buffer or over a user-chosen A-B region. It also saves or loads that region to
 * storage on a background thread. Record packs the aircraft state into six uints plus a quaternion
 * and position per frame and updates the ring indices; SetNextCurrentReplayFrame moves the
 * playback index and SetPlaneForFrame unpacks a frame back onto the aircraft. Crashes live in a
 * separate 1-based ring whose pointer is stored in each frame's flags, so playback shows the crash
 * that was visible at that moment. Init must run before recording or loading, since it allocates
 * the buffers. Saves and loads run on a worker thread that writes fileProgress and a volatile
 * finished flag, and finish when the game thread polls CheckSavingFinished or
 * CheckLoadingFinished.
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
using Microsoft.Xna.Framework.Storage;
using System.IO;
using System.Threading;
#endregion

namespace GalveTec
{
    public class Replay
    {
        /// <summary>
        /// Playback starts paused; while false, SetNextCurrentReplayFrame adds one frame per call
        /// on top of any speed-factor steps. Play clears it, and Pause, menu option 0 and a
        /// non-continuous stop at the end set it.
        /// </summary>
        public bool paused = true;

        // for file save
        public bool savingActive;
        /// <summary>
        /// Written by the worker thread in BackgroundSave's finally block and polled by the game
        /// thread, hence volatile; CheckSavingFinished clears it again for the next save.
        /// </summary>
        private volatile bool savingFinished;
        /// <summary>
        /// Result of the last save, set true before the thread starts and set false by any failure
        /// inside BackgroundSave.
        /// </summary>
        private bool savingOK;

        //for file load
        public bool loadingActive;
        /// <summary>
        /// Set by BackgroundLoad in its finally block and read by CheckLoadingFinished on the game
        /// thread.
        /// </summary>
        private volatile bool loadingFinished;
        /// <summary>
        /// False after a failed load; CheckLoadingFinished then discards the partial data with
        /// ResetReplay.
        /// </summary>
        public bool loadingOK;

        //both
        private StorageDevice tempFileDevice;
        private string storageName;
        /// <summary>
        /// Holds the short slot name, the slot number followed by _FileSave, when a thread starts;
        /// the worker replaces it with the full path inside the container, and BackgroundSave later
        /// reuses it for the descriptions file.
        /// </summary>
        private string filename;
        /// <summary>
        /// A new thread is created for each save or load.
        /// </summary>
        private Thread BackgroundFileAction; //background thread for saving and loading
        /// <summary>
        /// Fraction of frames processed, from 0 towards 1, written by the worker loops and set back
        /// to 0 by the finish checks.
        /// </summary>
        public volatile float fileProgress;


        /// each frame holds packed uints for control surfaces, gear, instruments, speed, flags
        /// and floats for the position and orientation quaternion
        private ReplayFrame[] frames; //recording time limit at 30 fps
        /// <summary>
        /// Index Record writes next; it wraps to 0 at frameCount. After a load it is the loaded
        /// length, one past the last loaded frame.
        /// </summary>
        private int currentFrame;
        /// <summary>
        /// Playback index into frames. Record sets it to the frame just written, so a replay
        /// started from live play begins at the newest frame.
        /// </summary>
        public int currentReplayFrame;
        /// <summary>
        /// Fractional frame steps carried between calls of SetNextCurrentReplayFrame.
        /// </summary>
        private float fractionBuffer;

        /// <summary>
        /// Oldest recorded frame: 0 during the first pass through the buffer, the frame after the
        /// newest once the buffer is full.
        /// </summary>
        public int currentReplayStart;
        /// <summary>
        /// Newest recorded frame, the one Record wrote last.
        /// </summary>
        public int currentReplayEnd;

        /// <summary>
        /// A-B region bounds used for playback looping and saving. While no region is defined,
        /// Record keeps them equal to the whole recording.
        /// </summary>
        public int replayRegionStart;
        public int replayRegionEnd;
        /// <summary>
        /// Frame count walked by SaveReplayRegion from replayRegionStart; SetA and SetB keep it at
        /// least 1.
        /// </summary>
        public int replayRegionLength;

        /// <summary>
        /// During the first pass this equals the next write index, since Record sets it after
        /// advancing; it stops at frameCount - 1 once the buffer has filled. It is the wrap length
        /// used by playback and the position maths.
        /// </summary>
        public int lastFrame;

        /// <summary>
        /// Buffer size in frames; at 30 frames a second, 50000 frames hold about 1667 seconds,
        /// close to 28 minutes.
        /// </summary>
        private int frameCount = 50000; // was 100000  --sucked all free memory makes it crash after 60,000 though strangely

        //crash reports
        private int maxCrashes = 255;
        /// <summary>
        /// Number of user save slots. fileDescriptions holds twice this many strings, and on the
        /// load screen the extra slot index maxFiles selects the built-in replay.
        /// </summary>
        public int maxFiles = 10;

        /// <summary>
        /// Scratch values Record fills before ORing them into the packed words. speed is also
        /// written by SetPlaneForFrame and returned by GetReplayAircraftSpeed, so that method
        /// reports whichever of the two wrote last.
        /// </summary>
        private uint aileron;
        private uint elevator;
        private uint rudder;
        private uint flaps;
        private uint pitch;
        private uint roll;
        private uint speed;
        private uint power;
        private uint trim;
        private uint stall;
        private uint groundContactRight;
        private uint groundContactLeft;
        private uint groundContactFront;
        private uint leftMainGear;
        private uint rightMainGear;
        private uint frontGear;
        private uint frontGearRotation;
        private uint crashPointer32;
        /// <summary>
        /// Scratch word that SetPlaneForFrame and the flag readers shift and mask to pull out one
        /// field at a time.
        /// </summary>
        private uint decode;
        /// <summary>
        /// Parallel crash tables, all of length maxCrashes and indexed by crashPointer - 1: land
        /// position, two water positions, the frame index the crash was stored at, and its type.
        /// </summary>
        private Vector3[] crashPositions;
        private Vector2[] crashPositionsWater2;
        private Vector2[] crashPositionsWater3;
        private int[] crashFrames;
        private CrashType[] crashTypes;
        /// <summary>
        /// 1-based index of the newest crash; 0 means none since Init or a load. NewCrash wraps it
        /// from the table length back to 1.
        /// </summary>
        private int crashPointer;
        /// <summary>
        /// Crash pointer decoded from the current playback frame's flags; 0 means the frame showed
        /// no crash.
        /// </summary>
        private int crashReplayPointer;
        private TimeSpan frameTime;

        /// <summary>
        /// Public offset that GetWaterTimer adds to the frame-based water time.
        /// </summary>
        public float waterTimer;
        //Menu

        public bool optionsMenuActive = false;

        /// <summary>
        /// True once SetA or SetB has run; then playback loops inside the region, and Record no
        /// longer moves the region bounds except to drop the region when recording overwrites it.
        /// </summary>
        public bool replayRegionDefined;
        /// <summary>
        /// Set by menu option 0; the other options clear it, except a save refused in trial mode.
        /// </summary>
        public bool replayRegionSetActive;
        public bool replayRegionASet;
        public bool replayRegionBSet;
        public bool replayOptionSelected;
        /// <summary>
        /// Menu cursor in the range 0 to 3, wrapped by NextReplayOption and PreviousReplayOption;
        /// SelectCurrentMenuOption acts on it.
        /// </summary>
        public int replayOptionsSelection;
        /// <summary>
        /// When true, reaching the end of the region or recording jumps back to its start; when
        /// false, playback steps back one frame and pauses.
        /// </summary>
        public bool continousReplay;
        /// <summary>
        /// Set by menu option 2 once its sign-in and device prompts are queued; option 3 sets
        /// SignInRequestForLoad the same way.
        /// </summary>
        public bool SignInRequestForSave;
        public bool SignInRequestForLoad;
        public bool replaySaveScreenActive;
        /// <summary>
        /// Besides marking the screen, this widens slot browsing to include index maxFiles, the
        /// built-in replay.
        /// </summary>
        public bool replayLoadScreenActive;
        public bool loadPossible;
        /// <summary>
        /// Makes SaveInCurrentSlot a two-call step: the first call asks for a name, the next one
        /// saves.
        /// </summary>
        public bool replayNameRequestActive;
        /// <summary>
        /// Entries 0 to maxFiles - 1 are slot names; entry slot + maxFiles is the world-size code,
        /// "1" or "2" for a saved slot and "0" for one never saved.
        /// </summary>
        public string[] fileDescriptions;
        /// <summary>
        /// Slot chosen on the save or load screen; reset to 0 whenever a save or load is picked
        /// from the menu.
        /// </summary>
        public int fileSlot;

        /// <summary>
        /// Scratch frame shared by SaveReplayFrame and ReadReplayFrame.
        /// </summary>
        private ReplayFrame tempFrame;

        /// <summary>
        /// Set by ReadReplayRegion; StopReplay uses it to clear a loaded replay so recording does
        /// not continue inside it.
        /// </summary>
        bool currentReplayIsFromFile;

        LanguageStrings languageStrings;

        public bool lastFrameNoCrash;
        public float lastFramePosition;

        /// <summary>
        /// Starts every slot with an empty name and size code "0", so LoadCurrentSlot matches
        /// neither world size until a slot is saved or the descriptions file is read.
        /// </summary>
        public Replay()
        {
            fileDescriptions = new string[maxFiles * 2]; // separate names and size descriptions   
            for (int i = 0; i < maxFiles; i++)
            {
                fileDescriptions[i] = Properties.Strings.Empty;
            }
            for (int i = maxFiles; i < (maxFiles * 2); i++) //set file sizes to a value
            {
                fileDescriptions[i] = "0"; //make sure no scenery loaded for name first
            }

        }
        //the below code is not appropriate for saves on Silverlight which has no storage option
        public bool SaveDescriptions(ref BinaryWriter writer)
        {
            // Writes all maxFiles * 2 strings in BinaryWriter's length-prefixed format, names
            // first, so ReadDescriptions can read them back by count alone. Any exception stops
            // the loop and the method returns false.
            bool errors = false;
            try
            {
                for (int i = 0; i < maxFiles * 2; i++)
                {
                    writer.Write(fileDescriptions[i]);
                }
            }
            catch (Exception)
            {
                errors = true;
            }
            return (!errors);
        }
        //the below code is not appropriate for saves on Silverlight which has no storage option
        public bool ReadDescriptions(ref BinaryReader reader)
        {
            // Reads exactly maxFiles * 2 strings in the order SaveDescriptions wrote them. If the
            // file ends early, entries read before the exception keep their new values, the rest
            // keep their old ones, and false is returned.
            bool errors = false;
            try
            {
                for (int i = 0; i < maxFiles * 2; i++)
                {
                    fileDescriptions[i] = reader.ReadString();
                }
            }
            catch (Exception)
            {
                errors = true;
            }
            return (!errors);
        }
        //the below code is not appropriate for saves on Silverlight which has no storage option
        public void ResetDescriptions()
        {
            // Same defaults as the constructor; used when the container has no descriptions file
            // yet.
            for (int i = 0; i < maxFiles; i++)
            {
                fileDescriptions[i] = Properties.Strings.Empty;
            }
            for (int i = maxFiles; i < (maxFiles * 2); i++) //set file sizes to a value
            {
                fileDescriptions[i] = "0"; //make sure no scenery loaded first
            }

        }
        //the below code is not appropriate for saves on Silverlight which has no storage option
        public bool SaveReplayRegion(ref BinaryWriter writer)
        {
            // Writes an int frame count, that many frames of 52 bytes as ReadReplayFrame reads
            // them, an int crash count, then for each crash seven floats and two ints, 36 bytes.
            // Example: a 1000-frame region with 255 crashes takes 4 + 52000 + 4 + 9180 = 61188
            // bytes. ReadReplayRegion must read the same layout. Returns false on any exception.
            bool errors = false;
            try
            {
                writer.Write(replayRegionLength);
                float frameLength = Convert.ToSingle(replayRegionLength);
                // The walk starts at the region start and wraps past lastFrame to 0. Example:
                // start 49990, lastFrame 49999 and length 20 write frames 49990 to 49999, then 0
                // to 9.
                int tempReplayFrame = replayRegionStart;
                for (int i = 0; i < replayRegionLength; i++)
                {
                    SaveReplayFrame(ref writer, tempReplayFrame);
                    tempReplayFrame++;
                    if (tempReplayFrame > lastFrame)
                    {
                        tempReplayFrame = 0;
                    }
                    // Progress reaches (n - 1) / n on the last frame, never 1; CheckSavingFinished
                    // sets it back to 0.
                    fileProgress = Convert.ToSingle(i) / frameLength;
                }
                // The table size goes first so the reader can allocate its crash arrays before
                // filling them; every slot is written, used or not.
                writer.Write(maxCrashes);
                // Crash frames are rebased so that the region start becomes frame 0, matching how
                // ReadReplayRegion stores the frames from index 0. Frames before the start come
                // after frames start to lastFrame. Example: start 49000, lastFrame 49999 and crash
                // frame 200 gives 200 + 49999 + 1 - 49000 = 1200.
                for (int i = 0; i < maxCrashes; i++) //save ALL the crashes though only the ones after the replay region had better maybe save the ones before as well to get rid of blank crash in title playback though maybe its okay as it looks a lot like black landing
                {
                    // Field order per crash must match ReadReplayRegion: position XYZ, water
                    // position 2, water position 3, rebased frame, then type as an int.
                    writer.Write(crashPositions[i].X);
                    writer.Write(crashPositions[i].Y);
                    writer.Write(crashPositions[i].Z);
                    writer.Write(crashPositionsWater2[i].X);
                    writer.Write(crashPositionsWater2[i].Y);
                    writer.Write(crashPositionsWater3[i].X);
                    writer.Write(crashPositionsWater3[i].Y);
                    int crashFrame = crashFrames[i];
                    if (crashFrame >= replayRegionStart)
                    {
                        crashFrame -= replayRegionStart;
                    }
                    else
                    {
                        crashFrame += lastFrame + 1;
                        crashFrame -= replayRegionStart;
                    }
                    writer.Write(crashFrame);
                    writer.Write((int)(crashTypes[i]));
                }
            }
            catch 
            {
                errors = true;
            }
            return (!errors);
        }
        //the below code is not appropriate for saves on Silverlight which has no storage option
        public bool ReadReplayRegion(ref BinaryReader reader)
        {
            // Reads the layout SaveReplayRegion writes, storing frames from index 0 wherever they
            // sat when recorded. Init must have allocated frames, and a length above frameCount
            // makes ReadReplayFrame throw, which is caught here and returns false. The crash count
            // from the file replaces maxCrashes and the crash tables are reallocated to it, so
            // later NewCrash calls and Init use that size.
            bool errors = false;
            int replayLength = 0;
            try
            {
                replayLength = reader.ReadInt32();
                float frameLength = Convert.ToSingle(replayLength);
                for (int i = 0; i < replayLength; i++)
                {
                    ReadReplayFrame(ref reader, i);
                    fileProgress = Convert.ToSingle(i) / frameLength;
                }
                maxCrashes = reader.ReadInt32();
                crashPositions = new Vector3[maxCrashes];
                crashPositionsWater2 = new Vector2[maxCrashes];
                crashPositionsWater3 = new Vector2[maxCrashes];
                crashFrames = new int[maxCrashes];
                crashTypes = new CrashType[maxCrashes];
                for (int i = 0; i < maxCrashes; i++)
                {
                    crashPositions[i].X = reader.ReadSingle();
                    crashPositions[i].Y = reader.ReadSingle();
                    crashPositions[i].Z = reader.ReadSingle();
                    crashPositionsWater2[i].X = reader.ReadSingle();
                    crashPositionsWater2[i].Y = reader.ReadSingle();
                    crashPositionsWater3[i].X = reader.ReadSingle();
                    crashPositionsWater3[i].Y = reader.ReadSingle();
                    crashFrames[i] = reader.ReadInt32();
                    crashTypes[i] = (CrashType)(reader.ReadInt32());
                 }
            }
            catch (Exception)
            {
                errors = true;
            }
            currentFrame = replayLength; //after the end for replay saving - should the need arise e.g. save after playback
            // The index reset below runs even when reading failed. If the length itself could not
            // be read, replayLength stays 0 and the end indices become -1; CheckLoadingFinished
            // then calls ResetReplay for the failed load. A loaded replay never wraps, so it runs
            // from 0 to length - 1.
            currentReplayFrame = 0;
            currentReplayStart = 0;
            currentReplayEnd = replayLength - 1;
            replayRegionStart = 0;
            replayRegionEnd = replayLength - 1;
            replayRegionLength = replayLength;
            lastFrame = replayLength - 1;
            crashPointer = 0; //otherwise crashes have no conception of their age and all appear on screen at start if new crash has not been made
            currentReplayIsFromFile = true;
            return (!errors);
        }
        
        //the below code is not appropriate for saves on Silverlight which has no storage option
        public void SaveReplayFrame(ref BinaryWriter writer, int frameIndex)
        {
            // Writes 13 values: six packed uints, then the quaternion as W, X, Y, Z and the
            // position as X, Y, Z; ReadReplayFrame reads them in the same order.
            tempFrame = frames[frameIndex];
            writer.Write(tempFrame.ArtHorizon);
            writer.Write(tempFrame.ControlSurfaces);
            writer.Write(tempFrame.Flags);
            writer.Write(tempFrame.Gear);
            writer.Write(tempFrame.Instruments);
            writer.Write(tempFrame.SpeedGroundContact);
            writer.Write(tempFrame.Orientation.W);
            writer.Write(tempFrame.Orientation.X);
            writer.Write(tempFrame.Orientation.Y);
            writer.Write(tempFrame.Orientation.Z);
            writer.Write(tempFrame.Position.X);
            writer.Write(tempFrame.Position.Y);
            writer.Write(tempFrame.Position.Z);
        }
        //the below code is not appropriate for saves on Silverlight which has no storage option
        public void ReadReplayFrame(ref BinaryReader reader, int frameIndex)
        {
            // Mirror of SaveReplayFrame; the filled scratch frame is stored at frameIndex, which
            // must lie inside the frames buffer.
            tempFrame.ArtHorizon = reader.ReadUInt32();
            tempFrame.ControlSurfaces = reader.ReadUInt32();
            tempFrame.Flags = reader.ReadUInt32();
            tempFrame.Gear = reader.ReadUInt32();
            tempFrame.Instruments = reader.ReadUInt32();
            tempFrame.SpeedGroundContact = reader.ReadUInt32();
            tempFrame.Orientation.W = reader.ReadSingle();
            tempFrame.Orientation.X = reader.ReadSingle();
            tempFrame.Orientation.Y = reader.ReadSingle();
            tempFrame.Orientation.Z = reader.ReadSingle();
            tempFrame.Position.X = reader.ReadSingle();
            tempFrame.Position.Y = reader.ReadSingle();
            tempFrame.Position.Z = reader.ReadSingle();
            frames[frameIndex] = tempFrame;
        }
        public string GetContinousReplayStatus(Languages language)
        {
            // Returns the ON or OFF resource text with a leading space.
            if (continousReplay)
            {
                return " " + Properties.Strings.ON;
                
            }
            else
            {
                return " " + Properties.Strings.OFF;
                
            }
        }
        /// <summary>
        /// Acts on the current menu choice: 0 enters A-B region setting and pauses, 1 toggles
        /// continuous replay, 2 starts a save, 3 a load; any other value only leaves region
        /// setting. For saves and loads the sign-in and storage prompts are queued first, then a
        /// request flag is raised.
        /// </summary>
        public void SelectCurrentMenuOption(ref GuideInteraction guideInteraction, bool trialMode)
        {
            //the below code is not appropriate for saves on Silverlight which has no storage option
            switch (replayOptionsSelection)
            {
                case 0:
                    replayRegionSetActive = true;
                    paused = true;
                    break;
                case 1:
                    replayRegionSetActive = false;
                    continousReplay = !continousReplay;
                    break;
                case 2:
                    // In trial mode a save only shows a purchase message; break leaves the switch
                    // before the save request flag is set.
                    if (trialMode)
                    {
                        guideInteraction.AddMessage(new GuideMessageInfo(guideInteraction.playerIndex, Properties.Strings.SaveReplay, Properties.Strings.BuyForSaveReplay, MessageBoxIcon.Warning));
                        break;
                    }
                    replayRegionSetActive = false;
                    fileSlot = 0;
                    guideInteraction.EnsureSignIn(new GuideMessageInfo(guideInteraction.playerIndex, Properties.Strings.SavingReplay, Properties.Strings.SignInToSaveReplay, MessageBoxIcon.Error));
                    guideInteraction.EnsureDeviceSelected(new GuideMessageInfo(guideInteraction.playerIndex, Properties.Strings.SavingReplay, Properties.Strings.SelStorageToSaveReplay, MessageBoxIcon.Error));
                    SignInRequestForSave = true;
                    break;
                case 3:
                    replayRegionSetActive = false;
                    fileSlot = 0;
                    guideInteraction.EnsureSignIn(new GuideMessageInfo(guideInteraction.playerIndex, Properties.Strings.LoadingReplay, Properties.Strings.SignInToLoadReplay, MessageBoxIcon.Error));
                    guideInteraction.EnsureDeviceSelected(new GuideMessageInfo(guideInteraction.playerIndex, Properties.Strings.LoadingReplay, Properties.Strings.SelStorageToLoadReplay, MessageBoxIcon.Error));
                    SignInRequestForLoad = true;
                    break;
                default:
                    replayRegionSetActive = false;
                    break;
            }
        }
        //the below code is not appropriate for saves on Silverlight which has no storage option
        public void LoadCurrentSlot(ref GuideInteraction guideInteraction, bool largeIsland, Languages language)
        {
            // Starts a background load if the device is present and connected. Slot maxFiles
            // always loads the built-in replay. A user slot loads only when its stored size code
            // matches the current world: "2" for the large island, otherwise "1". Example: slot 3
            // saved on the large island holds "2" at fileDescriptions[13]; with largeIsland false
            // it is compared with "1", nothing loads and no message is shown. Slots never saved
            // hold "0" and never match.
            if (guideInteraction.storageDevice != null)
            {
                if (guideInteraction.storageDevice.IsConnected)
                {
                    bool loadOkay = false;
                    if (fileSlot == maxFiles)
                    {
                        loadOkay = true;
                    }
                    else
                    {
                        string worldSize = largeIsland ? "2" : "1";
                        // The built-in slot needs no short name, since BackgroundLoad builds its
                        // path separately.
                        filename = fileSlot.ToString() + "_" + "FileSave";
                        if (fileDescriptions[fileSlot + maxFiles] == worldSize)
                        {
                            loadOkay = true;
                        }
                    }
                    if (loadOkay)
                    {
                        tempFileDevice = guideInteraction.storageDevice;
                        storageName = guideInteraction.storageName;
                        loadingActive = true;
                        // Flags are reset before the thread starts so CheckLoadingFinished cannot
                        // see a finished flag left from an earlier load.
                        loadingFinished = false;
                        loadingOK = true;
                        BackgroundFileAction = new Thread(BackgroundLoad);
                        BackgroundFileAction.Start();
                    }
                }
                else
                {
                    guideInteraction.AddMessage(new GuideMessageInfo(guideInteraction.playerIndex, Properties.Strings.LoadingReplay, Properties.Strings.EnsureStorageConnected, MessageBoxIcon.Error));
                }
            }
            else
            {
                guideInteraction.AddMessage(new GuideMessageInfo(guideInteraction.playerIndex, Properties.Strings.LoadingReplay, Properties.Strings.EnsureStorageConnected, MessageBoxIcon.Error));
            }
        }
        //the below code is not appropriate for saves on Silverlight which has no storage option
        private void BackgroundLoad()
        {
            // Runs on the worker thread. Through ReadReplayRegion it writes frames, the crash
            // tables and the replay indices without locking while loadingActive is true. Every
            // path ends in the finally block, so CheckLoadingFinished always sees completion; a
            // thrown exception marks the load as failed.
            fileProgress = 0.0f;
            loadingOK = true;
            try
            {
                // The built-in replay is read from the title's Content folder with read-only
                // access instead of from a storage container.
                if (fileSlot == maxFiles)
                {
                    // built-in replay shipped with the game content
                    string strFilename = System.IO.Path.Combine(Microsoft.Xna.Framework.Storage.StorageContainer.TitleLocation, "Content", "PatternReplay.WHD");
                    FileStream stream = File.Open(strFilename, FileMode.Open, FileAccess.Read);
                    BinaryReader reader = new BinaryReader(stream);
                    loadingOK = ReadReplayRegion(ref reader);
                    stream.Close();
                   
                }
                else
                {
                    // The container is opened with the name captured in LoadCurrentSlot and
                    // disposed when the using block ends.
                    using (StorageContainer container = tempFileDevice.OpenContainer(storageName))
                    {

                        // filename becomes a full path here; LoadCurrentSlot rebuilds the short
                        // name before each user-slot load.
                        filename = System.IO.Path.Combine(container.Path, filename);
                        FileStream stream = File.Open(filename, FileMode.Open);
                        BinaryReader reader = new BinaryReader(stream);
                        loadingOK = ReadReplayRegion(ref reader);
                        stream.Close();
                    }
                }
            }
            catch 
            {
                loadingOK = false;
            }
            finally
            {
                // Set in finally so the game thread is always released, even when opening the file
                // throws.
                loadingFinished = true;
            }
        }
        //the below code is not appropriate for saves on Silverlight which has no storage option
        public void CheckLoadingFinished(ref GuideInteraction guideInteraction)
        {
            // Polled from the game thread. When the worker has finished it clears progress and
            // both flags. A failed load runs ResetReplay, which reallocates empty buffers through
            // Init, discarding any partial frames and the indices ReadReplayRegion set, then
            // pauses and queues a storage message. A successful load needs nothing more here.
            if (loadingFinished)
            {
                fileProgress = 0.0f;
                loadingActive = false;
                loadingFinished = false; //for next time
                if (!loadingOK)
                {
                    ResetReplay();
                    Pause();
                    guideInteraction.AddMessage(new GuideMessageInfo(guideInteraction.playerIndex, Properties.Strings.LoadingReplay, Properties.Strings.EnsureStorageConnected, MessageBoxIcon.Error));
                }
            }
        }
        //the below code is not appropriate for saves on Silverlight which has no storage option
        public void SaveInCurrentSlot(ref GuideInteraction guideInteraction, bool largeIsland, Languages language)
        {
            // Called twice per save. The first call only raises replayNameRequestActive and opens
            // text input whose default is the Slot text followed by fileSlot + 1, so slot index 3
            // shows number 4. The next call saves, and a null userText falls back to that default.
            // Name and size code change in memory before the worker starts and reach storage only
            // if the replay file writes without error.
            if (!replayNameRequestActive)
            {
                replayNameRequestActive = true;
                guideInteraction.GetTextInput(Properties.Strings.EnterReplayName, Properties.Strings.NameToFindReplay, Properties.Strings.Slot + (fileSlot + 1).ToString());
            }
            else
            {
                if (guideInteraction.storageDevice != null)
                {
                    if (guideInteraction.storageDevice.IsConnected)
                    {
                        if (guideInteraction.userText == null)
                        {
                            fileDescriptions[fileSlot] = Properties.Strings.Slot + (fileSlot + 1).ToString(); 
                        }
                        else
                        {
                            fileDescriptions[fileSlot] = guideInteraction.userText;
                        }
                        // Size code checked later by LoadCurrentSlot: "2" for the large island,
                        // "1" otherwise.
                        fileDescriptions[fileSlot + maxFiles] = largeIsland ? "2" : "1";
                        filename = fileSlot.ToString() + "_" + "FileSave";
                        tempFileDevice = guideInteraction.storageDevice;
                        storageName = guideInteraction.storageName;
                        savingActive = true;
                        savingFinished = false;
                        savingOK = true;
                        BackgroundFileAction = new Thread(BackgroundSave);
                        BackgroundFileAction.Start();
                    }
                    else
                    {
                        guideInteraction.AddMessage(new GuideMessageInfo(guideInteraction.playerIndex, Properties.Strings.SavingReplay, Properties.Strings.EnsureStorageConnected, MessageBoxIcon.Error));
                    }
                }
                else
                {
                    guideInteraction.AddMessage(new GuideMessageInfo(guideInteraction.playerIndex, Properties.Strings.SavingReplay, Properties.Strings.EnsureStorageConnected, MessageBoxIcon.Error));
                }
            }
        }
        //the below code is not appropriate for saves on Silverlight which has no storage option
        private void BackgroundSave()
        {
            // Runs on the worker thread. It creates the slot file, which truncates any older save
            // in that slot, then writes the descriptions file only if SaveReplayRegion succeeded.
            // An exception at any level sets savingOK false, and the finally block always raises
            // savingFinished.
            fileProgress = 0.0f;
            savingOK = true;
            try
            {
                using (StorageContainer container = tempFileDevice.OpenContainer(storageName))
                {
                    try 
                    {
                        filename = System.IO.Path.Combine(container.Path, filename);
                        FileStream stream = File.Create(filename);
                        BinaryWriter writer = new BinaryWriter(stream);
                        if (SaveReplayRegion(ref writer))
                        {
                            try
                            {
                                // The replay file is closed before filename and stream are reused
                                // for the descriptions file.
                                writer.Close();
                                stream.Close();
                                // The whole descriptions table is rewritten, so this slot's new
                                // name and size code are stored along with all the others.
                                filename = System.IO.Path.Combine(container.Path, "FileDescriptions");
                                stream = File.Create(filename);
                                writer = new BinaryWriter(stream);
                                if (!SaveDescriptions(ref writer))
                                {
                                    savingOK = false;
                                }
                                writer.Close();
                                stream.Close();
                            }
                            catch
                            {
                                savingOK = false;
                            }
                        }
                        else
                        {
                            // On a failed write the streams are still closed, and any error from
                            // closing is ignored because the save is already marked failed.
                            savingOK = false;
                            try
                            {
                                writer.Close();
                                stream.Close();
                            }
                            catch
                            {
                            }
                        }
                    }
                    catch
                    {
                        savingOK = false;
                    }
                }
            }
            catch
            {
                savingOK = false;
            }
            finally
            {
                // Always set so CheckSavingFinished can clear savingActive.
                savingFinished = true;
            }
        }
        //the below code is not appropriate for saves on Silverlight which has no storage option
        public void CheckSavingFinished(ref GuideInteraction guideInteraction)
        {
            // Polled from the game thread; on completion it clears progress and both flags, and
            // only a failed save queues a storage message.
            if (savingFinished)
            {
                fileProgress = 0.0f;
                savingActive = false;
                savingFinished = false; //for next time
                if (!savingOK)
                {
                    guideInteraction.AddMessage(new GuideMessageInfo(guideInteraction.playerIndex, Properties.Strings.SavingReplay, Properties.Strings.EnsureStorageConnected, MessageBoxIcon.Error));
                }
            }
        }
        //the below code is not appropriate for saves on Silverlight which has no storage option
        public void ShowLoadScreen(ref GuideInteraction guideInteraction, Languages language)
        {
            // Marks the load screen active, then refreshes fileDescriptions from the container's
            // descriptions file, or resets them to defaults when that file does not exist yet. The
            // screen flag is set before the read, so the screen still opens when reading fails and
            // only an error message is queued.
            if (guideInteraction.storageDevice.IsConnected)
            {
                replayLoadScreenActive = true;
                try
                {
                    using (StorageContainer container = guideInteraction.storageDevice.OpenContainer(guideInteraction.storageName))
                    {
                        bool readSuccess = true;
                        string filename = System.IO.Path.Combine(container.Path, "FileDescriptions");
                        if (File.Exists(filename))
                        {
                            FileStream stream = File.Open(filename, FileMode.Open);
                            BinaryReader reader = new BinaryReader(stream);
                            readSuccess = ReadDescriptions(ref reader);
                            if (!readSuccess)
                            {
                                guideInteraction.AddMessage(new GuideMessageInfo(guideInteraction.playerIndex, Properties.Strings.LoadingReplay, Properties.Strings.EnsureStorageConnected, MessageBoxIcon.Error));
                            }
                            stream.Close();
                        }
                        else
                        {
                            ResetDescriptions();
                        }
                    }
                }
                catch
                {
                    guideInteraction.AddMessage(new GuideMessageInfo(guideInteraction.playerIndex, Properties.Strings.LoadingReplay, Properties.Strings.EnsureStorageConnected, MessageBoxIcon.Error));
                }
            }
            else
            {
                guideInteraction.AddMessage(new GuideMessageInfo(guideInteraction.playerIndex, Properties.Strings.LoadingReplay, Properties.Strings.EnsureStorageConnected, MessageBoxIcon.Error));
            }
        }
        //the below code is not appropriate for saves on Silverlight which has no storage option
        public void ShowSaveScreen(ref GuideInteraction guideInteraction, Languages language)
        {
            // Same refresh as ShowLoadScreen, with save titles on the messages, so
            // fileDescriptions holds the stored names while a slot is chosen for saving.
            if (guideInteraction.storageDevice.IsConnected)
            {
                replaySaveScreenActive = true; //fileSlot decide dimensions elsewhere
                try
                {
                    using (StorageContainer container = guideInteraction.storageDevice.OpenContainer(guideInteraction.storageName))
                    {
                        bool readSuccess = true;
                        string filename = System.IO.Path.Combine(container.Path, "FileDescriptions");
                        if (File.Exists(filename))
                        {
                            FileStream stream = File.Open(filename, FileMode.Open);
                            BinaryReader reader = new BinaryReader(stream);
                            readSuccess = ReadDescriptions(ref reader);
                            if (!readSuccess)
                            {
                                guideInteraction.AddMessage(new GuideMessageInfo(guideInteraction.playerIndex, Properties.Strings.SavingReplay, Properties.Strings.EnsureStorageConnected, MessageBoxIcon.Error));
                            }
                            stream.Close();
                        }
                        else
                        {
                            ResetDescriptions();
                        }
                    }
                }
                catch
                {
                    guideInteraction.AddMessage(new GuideMessageInfo(guideInteraction.playerIndex, Properties.Strings.SavingReplay, Properties.Strings.EnsureStorageConnected, MessageBoxIcon.Error));
                }
            }
            else
            {
                guideInteraction.AddMessage(new GuideMessageInfo(guideInteraction.playerIndex, Properties.Strings.SavingReplay, Properties.Strings.EnsureStorageConnected, MessageBoxIcon.Error));
            }
        }
        public void Init()
        {
            // Allocates fresh empty buffers and zeroes every index, discarding whatever was
            // recorded or loaded. It must run before Record, playback or a load, since those index
            // frames directly. The crash tables use the current maxCrashes, which a loaded file
            // may have changed.
            frames = new ReplayFrame[frameCount];
            crashPositions = new Vector3[maxCrashes];
            crashPositionsWater2 = new Vector2[maxCrashes];
            crashPositionsWater3 = new Vector2[maxCrashes];
            crashFrames = new int[maxCrashes];
            crashTypes = new CrashType[maxCrashes];
            crashPointer = 0;
            currentFrame = 0;
            currentReplayFrame = 0;
            currentReplayStart = 0;
            currentReplayEnd = 0;
            replayRegionDefined = false;
            replayRegionStart = 0;
            replayRegionEnd = 0;
            replayRegionLength = 0;
            lastFrame = 0;
            // One thirtieth of a second, the same rate GetReplayCrashAge uses as a constant.
            frameTime = TimeSpan.FromSeconds(1.0 / 30.0); //30 fps
        }
        public void StopReplay()
        {    
            //no save just a quick replay - next illogical crash causes a crash unless reset
            if (currentReplayIsFromFile)
            {
                // Only a loaded replay is cleared; a live recording stays in the buffer for later
                // replays.
                ResetReplay();
                currentReplayIsFromFile = false;
            }
    
        }
        
        public void ResetReplay()
        {
            // A full Init: frames, crashes and the A-B region are all cleared.
            Init();
        }

        public void NextFileSlot()
        {
            // The load screen offers maxFiles + 1 slots, the last being the built-in replay, while
            // the save screen offers maxFiles. With maxFiles 10 the load screen cycles 0 to 10 and
            // the save screen 0 to 9.
            fileSlot++;
            if (replayLoadScreenActive)
            {
                if (fileSlot >= (maxFiles + 1))
                {
                    fileSlot = 0;
                }
            }
            else
            {
                if (fileSlot >= (maxFiles))
                {
                    fileSlot = 0;
                }
            }
            
        }

        public void PreviousFileSlot()
        {
            // Wraps below 0 to the last slot of whichever screen is open: maxFiles on the load
            // screen, maxFiles - 1 on the save screen.
            fileSlot--;
            if (fileSlot < 0)
            {
                if (replayLoadScreenActive)
                {
                    fileSlot = maxFiles;
                }
                else
                {
                    fileSlot = maxFiles - 1;
                }
            }
        }

        public void NextReplayOption()
        {
            // The four options, 0 to 3, match the cases in SelectCurrentMenuOption.
            replayOptionsSelection++;
            if (replayOptionsSelection > 3)
            {
                replayOptionsSelection = 0;
            }
        }

        public void PreviousReplayOption()
        {
            replayOptionsSelection--;
            if (replayOptionsSelection < 0)
            {
                replayOptionsSelection = 3;
            }
        }

        public void SetPlaneForNextReplayFrame(ref AircraftObject plane)
        {
            // Applies the frame at currentReplayFrame without moving it; SetNextCurrentReplayFrame
            // does the moving. The crash pointer is then taken from the top byte of Flags, where
            // Record placed it.
            SetPlaneForFrame(ref plane, currentReplayFrame);
            //crash pointer
            decode = frames[currentReplayFrame].Flags;
            decode = decode >> 24;
            decode &= 255; //last byte has crash pointer (prior area may have plane visibility flag)
            crashReplayPointer = Convert.ToInt32(decode);
        }

        public void SetPlaneForFrame(ref AircraftObject plane, int frameNumber)
        {
            // Reverses Record's packing field by field. Byte fields were stored as value + 128, or
            // value * 100 + 128 for wheel impressions; example: a left wheel byte of 178 gives
            // (178 - 128) / 100 = 0.5.
            plane.position = frames[frameNumber].Position;
            plane.orientation = frames[frameNumber].Orientation;
            //   wheel impressions
            decode = frames[frameNumber].Gear;
            decode = decode >> 24;
            decode &= 255;
            plane.leftWheelImpression = (float)decode;
            plane.leftWheelImpression -= 128;
            plane.leftWheelImpression /= 100;
            decode = frames[frameNumber].Gear;
            decode = decode >> 16;
            decode &= 255;
            plane.rightWheelImpression = (float)decode;
            plane.rightWheelImpression -= 128;
            plane.rightWheelImpression /= 100;
            decode = frames[frameNumber].Gear;
            decode = decode >> 8;
            decode &= 255;
            plane.frontWheelImpression = (float)decode;
            plane.frontWheelImpression -= 128;
            plane.frontWheelImpression /= 100;
            //front wheel rotation
            decode = frames[frameNumber].Gear;
            decode &= 255;
            // Rotation was stored with only the +128 offset and no scaling, so a byte of 158 gives
            // 30.
            plane.frontWheelRotation = (float)decode;
            plane.frontWheelRotation -= 128;

            //   pitch and roll
            decode = frames[frameNumber].ArtHorizon;
            decode = decode >> 16;
            decode &= 65535;
            plane.pitch = (float)decode;
            plane.pitch -= 32768;
            decode = frames[frameNumber].ArtHorizon;
            decode &= 65535;
            plane.roll = (float)decode;
            plane.roll -= 32768;
            //   ground contact and speed
            decode = frames[frameNumber].SpeedGroundContact;
            // The top byte holds ground contact bits: 1 left, 2 right, 4 front. A byte of 5 means
            // left and front.
            decode = decode >> 24;

            plane.groundContactLeft = Convert.ToBoolean(decode & 1);
            plane.groundContactRight = Convert.ToBoolean((decode & 2) / 2);
            plane.groundContactFront = Convert.ToBoolean((decode & 4) / 4);
            decode = frames[frameNumber].SpeedGroundContact;
            // The low 24 bits hold speed times 100, so 12345 gives 123.45; the largest storable
            // speed is 167772.15.
            decode &= 16777215;
            plane.speed = (float)decode;
            plane.speed /= 100;
            // Rounded copy kept for GetReplayAircraftSpeed.
            speed = Convert.ToUInt32(plane.speed);
            //   instruments
            decode = frames[frameNumber].Instruments;
            decode = decode >> 16;
            decode &= 255;
            plane.powerPercentage = (float)decode;
            plane.powerPercentage /= 100;
            decode = frames[frameNumber].Instruments;
            decode = decode >> 8;
            decode &= 255;
            plane.trim = (float)decode;
            plane.trim -= 128;
            decode = frames[frameNumber].Instruments;
            decode &= 255;
            plane.stall = Convert.ToBoolean(decode);
            //   control surfaces
            decode = frames[frameNumber].ControlSurfaces;
            decode = decode >> 24;
            decode &= 255;
            plane.aileron = (float)decode;
            plane.aileron -= 128;

            decode = frames[frameNumber].ControlSurfaces;
            decode = decode >> 16;
            decode &= 255;
            plane.elevator = (float)decode;
            plane.elevator -= 128;

            decode = frames[frameNumber].ControlSurfaces;
            decode = decode >> 8;
            decode &= 255;
            plane.rudder = (float)decode;
            plane.rudder -= 128;

            decode = frames[frameNumber].ControlSurfaces;
            decode &= 255;
            plane.flaps = (float)decode;
            plane.flaps -= 128;
        }

        public bool IsReplayCrashVisible()
        {
            // Depends on crashReplayPointer from the last SetPlaneForNextReplayFrame call: any
            // crash pointer stored in that frame makes the crash visible.
            bool isVisible = false;
            if (crashReplayPointer > 0)
            {
                isVisible = true;
            }
            return (isVisible);
        }

        public bool IsReplayCrashPlaneVisible()
        {
            bool isVisible = false;
            // Bit 23 of Flags, which Record sets just below the crash pointer byte.
            decode = frames[currentReplayFrame].Flags;
            decode = decode >> 23; //last bit visibility flag
            decode &= 1;
            if (decode > 0) 
            {
                isVisible = true;
            }
            return (isVisible);
        }

        public TimeSpan GetReplayCrashAge()
        {
            // Counts frames from the crash frame to the playback frame, at one thirtieth of a
            // second each. A crash frame above the playback frame is treated as recorded before
            // the buffer wrapped. Example: lastFrame 49999, crash frame 49900 and playback frame
            // 100 give 99 + 100 = 199 frames, about 6.63 seconds. With no crash the age is zero.
            TimeSpan age = TimeSpan.Zero; //did different for live game but zero for replay 
            int frameDifference = 0;
            if (crashReplayPointer > 0)
            {
                int crashFrame = crashFrames[crashReplayPointer - 1];
                int replayFrame = currentReplayFrame;
                if (crashFrame > replayFrame)
                {
                    frameDifference = lastFrame - crashFrame;
                    frameDifference += replayFrame;
                }
                else
                {
                    frameDifference = replayFrame - crashFrame;
                }

                 age = TimeSpan.FromSeconds(0.033333335f * Convert.ToSingle(frameDifference));
            }
            return age;
        }

        public float GetWaterTimer()
        {
            float replayWaterTimer = 0.0f;           
            // Each playback frame advances the water time by 0.1 on top of waterTimer.
            replayWaterTimer = currentReplayFrame * 0.1f;
            replayWaterTimer += waterTimer;
            // The threshold is subtracted once, not repeatedly; example: waterTimer 30000 at frame
            // 20000 gives 32000, returned as about 584.07.
            if (replayWaterTimer >= 31415.926535897932) //wrapping into -values on convert
            {
                replayWaterTimer -= Convert.ToSingle(31415.926535897932);
            }
            return replayWaterTimer;
        
        }
        public Vector3 GetReplayCrashPosition(ref Vector2 crashPositionWater2, ref Vector2 crashPositionWater3)
        {
            // The two water positions are returned through the ref arguments only when a crash is
            // present; otherwise they stay as passed in and the land position is Vector3.Zero.
            if (crashReplayPointer > 0)
            {
                crashPositionWater2 = crashPositionsWater2[crashReplayPointer - 1];
                crashPositionWater3 = crashPositionsWater3[crashReplayPointer - 1];
                return crashPositions[crashReplayPointer - 1];
            }
            else
            {
                return Vector3.Zero;
            }
        }

        public CrashType GetReplayCrashType()
        {
            if (crashReplayPointer > 0)
            {
                return crashTypes[crashReplayPointer - 1];
            }
            else
            {
                // With no crash shown, Dirt is returned as a default.
                return CrashType.Dirt;
            }
        }

        public float GetReplayAircraftSpeed()
        {
            // Returns the speed field: the rounded aircraft speed after SetPlaneForFrame, or speed
            // times 100 after Record.
            return Convert.ToSingle(speed);
        }

        public void NewCrash(Vector3 position, CrashType type, Vector2 waterCrashPosition2, Vector2 waterCrashPosition3)
        {
            // The pointer is 1-based because frame flags use 0 for no crash. After the last slot
            // it wraps to 1, so with 255 slots the 256th crash overwrites the first. The crash is
            // stamped with currentFrame, the next index Record will write, so it belongs to the
            // next recorded frame.
            crashPointer++;
            if (crashPointer > crashPositions.Length)
            {
                crashPointer = 1; //wrap back to 1
            }
            crashPositions[crashPointer - 1] = position;
            crashPositionsWater2[crashPointer - 1] = waterCrashPosition2;
            crashPositionsWater3[crashPointer - 1] = waterCrashPosition3;
            crashFrames[crashPointer - 1] = currentFrame;
            crashTypes[crashPointer -1]= type;
        }

        public void Record(ref AircraftObject plane, ReplayInfo info)
        {
            // Packs the aircraft state into frames[currentFrame], then advances the write index
            // and updates the recording and region bounds. Each packed field must fit its width:
            // Convert.ToUInt32 rounds and throws OverflowException on a negative result, and
            // nothing masks the values, so one that is too wide spreads into the next field.
            frames[currentFrame].Position = plane.position;
            frames[currentFrame].Orientation = plane.orientation;
            frames[currentFrame].Gear = 0;

            // Wheel impressions are stored as value * 100 + 128 in one byte each, so they must
            // stay between -1.28 and 1.27; rotation is stored as value + 128 and must stay between
            // -128 and 127.
            leftMainGear = Convert.ToUInt32(((plane.leftWheelImpression * 100) + 128));
            rightMainGear = Convert.ToUInt32(((plane.rightWheelImpression * 100) + 128));
            frontGear = Convert.ToUInt32(((plane.frontWheelImpression * 100) + 128));
            frontGearRotation = Convert.ToUInt32(((plane.frontWheelRotation) + 128));

            // Each value is ORed into the low byte and then shifted up, so the first one ends in
            // the top byte: left, right, front, rotation from high to low.
            frames[currentFrame].Gear = frames[currentFrame].Gear | leftMainGear;
            frames[currentFrame].Gear = frames[currentFrame].Gear << 8;
            frames[currentFrame].Gear = frames[currentFrame].Gear | rightMainGear;
            frames[currentFrame].Gear = frames[currentFrame].Gear << 8;
            frames[currentFrame].Gear = frames[currentFrame].Gear | frontGear;
            frames[currentFrame].Gear = frames[currentFrame].Gear << 8;
            frames[currentFrame].Gear = frames[currentFrame].Gear | frontGearRotation;
            // Speed comes from info, not from the aircraft, and is stored times 100 in the low 24
            // bits.
            speed = Convert.ToUInt32(info.speed * 100);
            groundContactLeft = Convert.ToUInt32(plane.groundContactLeft);
            groundContactRight = Convert.ToUInt32(plane.groundContactRight) * 2;
            groundContactFront = Convert.ToUInt32(plane.groundContactFront) * 4;

            frames[currentFrame].SpeedGroundContact = 0;
            // Contact bits 1, 2 and 4 are shifted into the top byte, above the speed.
            frames[currentFrame].SpeedGroundContact = frames[currentFrame].SpeedGroundContact | (groundContactLeft | groundContactRight | groundContactFront);
            frames[currentFrame].SpeedGroundContact = frames[currentFrame].SpeedGroundContact << 24;
            frames[currentFrame].SpeedGroundContact = frames[currentFrame].SpeedGroundContact | speed;
            frames[currentFrame].Instruments = 0;
            power = Convert.ToUInt32(plane.powerPercentage * 100);
            trim = Convert.ToUInt32(plane.trim + 128);
            stall = Convert.ToUInt32(plane.stall);
            // The first shift acts on zero, so power lands in bits 16-23 and the top byte stays 0;
            // power must be at most 2.55 and trim between -128 and 127.
            frames[currentFrame].Instruments = frames[currentFrame].Instruments << 8;
            frames[currentFrame].Instruments = frames[currentFrame].Instruments | power;
            frames[currentFrame].Instruments = frames[currentFrame].Instruments << 8;
            frames[currentFrame].Instruments = frames[currentFrame].Instruments | trim;
            frames[currentFrame].Instruments = frames[currentFrame].Instruments << 8;
            frames[currentFrame].Instruments = frames[currentFrame].Instruments | stall;
            frames[currentFrame].ArtHorizon = 0;
            // Pitch and roll take 16 bits each with a 32768 offset, so they must lie between
            // -32768 and 32767.
            pitch = Convert.ToUInt32(plane.pitch + 32768);
            roll = Convert.ToUInt32(plane.roll + 32768);
            frames[currentFrame].ArtHorizon = frames[currentFrame].ArtHorizon | pitch;
            frames[currentFrame].ArtHorizon = frames[currentFrame].ArtHorizon << 16;
            frames[currentFrame].ArtHorizon = frames[currentFrame].ArtHorizon | roll;
            // The crash pointer is placed only when a crash is visible, then shifted 24 places in
            // total with the plane flag in bit 23. Example: pointer 3 with the plane visible goes
            // 3, 6, 7, then 7 << 23, so the top byte reads 3 and bit 23 is set.
            frames[currentFrame].Flags = 0;
            if (info.crashVisible)
            {
                crashPointer32 = Convert.ToUInt32(crashPointer);
                frames[currentFrame].Flags = frames[currentFrame].Flags | crashPointer32;
            }
            frames[currentFrame].Flags = frames[currentFrame].Flags << 1;
            if (info.crashPlaneVisible) //careful not to overwrite top eight bits
            {
                frames[currentFrame].Flags = frames[currentFrame].Flags | 1;
            }
            frames[currentFrame].Flags = frames[currentFrame].Flags << 23;
            frames[currentFrame].ControlSurfaces = 0;
            // Control surfaces take one byte each with a 128 offset, from aileron in the top byte
            // to flaps in the bottom.
            aileron = Convert.ToUInt32(plane.aileron + 128);
            elevator = Convert.ToUInt32(plane.elevator + 128);
            rudder = Convert.ToUInt32(plane.rudder + 128);
            flaps = Convert.ToUInt32(plane.flaps + 128);
            frames[currentFrame].ControlSurfaces = frames[currentFrame].ControlSurfaces | aileron;
            frames[currentFrame].ControlSurfaces = frames[currentFrame].ControlSurfaces << 8;
            frames[currentFrame].ControlSurfaces = frames[currentFrame].ControlSurfaces | elevator;
            frames[currentFrame].ControlSurfaces = frames[currentFrame].ControlSurfaces << 8;
            frames[currentFrame].ControlSurfaces = frames[currentFrame].ControlSurfaces | rudder;
            frames[currentFrame].ControlSurfaces = frames[currentFrame].ControlSurfaces << 8;
            frames[currentFrame].ControlSurfaces = frames[currentFrame].ControlSurfaces | flaps;

            // The write index wraps at frameCount, so once the buffer is full the oldest frame is
            // overwritten next.
            currentFrame++;
            if (currentFrame == frameCount)
            {
                currentFrame = 0;
            }
            // lastFrame grows with the write index. Example with 50000 frames: writing index 49998
            // makes currentFrame and lastFrame 49999; writing 49999 wraps currentFrame to 0 while
            // lastFrame stays.
            if (currentFrame > lastFrame)
            {
                lastFrame = currentFrame;
            }
            // The playback index points at the frame just written; after a wrap to 0 that is
            // lastFrame.
            currentReplayFrame = currentFrame - 1;
            if (currentReplayFrame < 0)
            {
                currentReplayFrame = lastFrame;
            }
            if (lastFrame == frameCount - 1) //lastFrame sets itself after so is always the frame after first time around, frame count sits pointing at last frame after first time around
            {
                // The oldest frame is the one after the newest, wrapping to 0 past lastFrame.
                currentReplayStart = currentReplayFrame + 1;
                if (currentReplayStart > lastFrame)
                {
                    currentReplayStart = 0;
                }
                currentReplayEnd = currentReplayFrame;
                if (!replayRegionDefined)
                {
                    // Without an A-B region, the default region follows the whole buffer.
                    replayRegionStart = currentReplayFrame + 1;
                    if (replayRegionStart > lastFrame)
                    {
                        replayRegionStart = 0;
                    }
                    replayRegionEnd = currentReplayFrame;
                    replayRegionLength = frameCount;
                }
                else //reset region when recording overwrites it. since long as region defined it equals current - end is region end but start can be old so have to test full circle if same
                {
                    if (currentFrame == replayRegionStart) //after 1st loop end always = start and currently between loops a region couldnt be set until second loop done so auto fine
                    {
                        // The write index has reached the region start, so the region's first
                        // frame is overwritten next; the A-B region is dropped and reverts to the
                        // whole recording.
                        ResetReplayRegion();
                    }
                }
            }
            else //start and end are set to zero and current as no true length available (region not defined option should be denied until a loop done = lastFrame amount) 
            {      
                // First pass: the recording runs from 0 to the frame just written. Example: after
                // 100 frames the newest index is 99 and the default region length is 99.
                currentReplayStart = 0;
                currentReplayEnd = currentReplayFrame;
                if (!replayRegionDefined)
                {
                    replayRegionStart = 0;
                    replayRegionEnd = currentReplayFrame;
                    replayRegionLength = currentReplayFrame;
                }
            }
            
        }

        /// <summary>
        /// These three map the playback index and the region bounds through GetReplayPosition.
        /// </summary>
        public float GetCurrentReplayPosition()
        {
            return GetReplayPosition(currentReplayFrame);          
        }

        public float GetReplayRegionStartPosition()
        {
            return GetReplayPosition(replayRegionStart);           
        }

        public float GetReplayRegionEndPosition()
        {
            return GetReplayPosition(replayRegionEnd);
        }

        /// <summary>
        /// Maps a frame index to a 0 to 1 fraction of the recording, measured from
        /// currentReplayStart and wrapping for indices before it. Example: start 1000, lastFrame
        /// 49999: index 1500 gives 500 / 49998, about 0.010, and index 500 gives (49998 - 500) /
        /// 49998, about 0.990. With lastFrame 1 the divisor is 0, and float division gives infinity
        /// or NaN instead of throwing.
        /// </summary>
        public float GetReplayPosition(int pos)
        {
            float position = 0.0f;
            if (pos < currentReplayStart)
            {
                int distance = currentReplayStart - pos;
                position = Convert.ToSingle(lastFrame - 1 - distance) / Convert.ToSingle(lastFrame - 1);
            }
            else
            {
                int distance = pos - currentReplayStart;
                position = Convert.ToSingle(distance) / Convert.ToSingle(lastFrame - 1);
            }
            return position;
        }

        public void SetA()
        {
            // Sets the region start at the playback frame and recomputes the length against the
            // current end. When the start is past the end the region wraps: start 49000, end 500
            // and lastFrame 49999 give 999 + 500 = 1499. A zero length is raised to 1.
            replayRegionDefined = true;
            replayRegionStart = currentReplayFrame;
            if (replayRegionStart > replayRegionEnd)
            {
                replayRegionLength = (lastFrame - replayRegionStart) + replayRegionEnd;
            }
            else
            {
                replayRegionLength = replayRegionEnd - replayRegionStart;
            }
            if (replayRegionLength <= 0)
            {
                replayRegionLength = 1;
            }
        }

        public void SetB()
        {
            // Mirror of SetA for the end point, with the same wrap-aware length and minimum of 1.
            replayRegionDefined = true;
            replayRegionEnd = currentReplayFrame;
            if (replayRegionStart > replayRegionEnd)
            {
                replayRegionLength = (lastFrame - replayRegionStart) + replayRegionEnd;
            }
            else
            {
                replayRegionLength = replayRegionEnd - replayRegionStart;
            }
            if (replayRegionLength <= 0)
            {
                replayRegionLength = 1;
            }
        }
        //doesnt matter if not defined as Start/end will be automatically seen as zero/last all or nothing - must reset replayRegionDefined separately
        public void ResetReplayRegion()
        {
            // Reverts the region to the recording bounds Record maintains, with lastFrame as the
            // length.
            replayRegionDefined = false;
            replayRegionStart = currentReplayStart;
            replayRegionEnd = currentReplayEnd;
            replayRegionLength = lastFrame;
        }

        public void Play()
        {

            // Non-continuous playback stops one frame before the end, so pressing play there
            // restarts from the region or recording start instead of stopping again at once.
            // Example: region end 800 leaves playback at 799, and Play jumps to replayRegionStart.
            if (replayRegionDefined)
            {
                if (currentReplayFrame == (replayRegionEnd - 1))
                {
                    currentReplayFrame = replayRegionStart;
                }
            }
            else
            {
                if (currentReplayFrame == (currentReplayEnd - 1))
                {
                    currentReplayFrame = currentReplayStart;
                }
            }
            paused = false;
        }

        public void Pause()
        {
            paused = true;
        }

        /// <summary>
        /// Advances playback by one call: speed-factor steps, plus one frame when unpaused, then
        /// end handling and wrapping for either the whole recording or the A-B region.
        /// </summary>
        public void SetNextCurrentReplayFrame(float replayFactor)
        {
            // The factor is scaled by 10 and accumulated, so fractional speeds step whole frames
            // only after the buffer passes plus or minus 1. Example: 0.25 adds 2.5. The whole
            // part is taken, so 2 frames are taken and 0.5 is kept. A value of exactly 1.0 does
            // not step.
            float speedAdjustment = 10;
            // Zero counts as forwards; the direction chooses which region overrun check runs
            // below.
            bool forwards = replayFactor >= 0.0f;
            fractionBuffer += replayFactor * speedAdjustment;
            if (fractionBuffer > 1.0f) //for forwards and slow mo or backwards replay
            {
                currentReplayFrame += (int)fractionBuffer;
                // Float % keeps the dividend's sign, so the fraction carries over in the same
                // direction. Example: a buffer of -2.5 steps back 2 frames and keeps -0.5.
                fractionBuffer %= 1.0f;
            }
            else if (fractionBuffer < -1.0f) //for forwards and slow mo or backwards replay
            {
                currentReplayFrame += (int)fractionBuffer;
                fractionBuffer %= -1.0f;
            }
            if (!paused) //for forwards and manual forwards or super fast mo-forwards replay
            {
                // While playing, one frame is added on top of the factor steps.
                currentReplayFrame++;
            }

            if (!replayRegionDefined) //not defined so use entire series of frames
            {
                // Whole-recording mode: reaching the newest frame either loops to the oldest or
                // steps back one frame and pauses.
                if (currentReplayFrame == currentReplayEnd)
                {
                    if (continousReplay)
                    {
                        currentReplayFrame = currentReplayStart;
                    }
                    else
                    {                       
                        currentReplayFrame--; //bring back a step
                        paused = true;
                    }
                }
                if (currentReplayFrame < 0)
                {
                    // Wrapping adds or subtracts lastFrame; example: -3 with lastFrame 49999
                    // becomes 49996.
                    currentReplayFrame += lastFrame;
                }
                if (currentReplayFrame >= lastFrame)
                {
                    currentReplayFrame -= lastFrame;
                }
            }
            else //replay region start and end defined so replay contains scrolling pointer loop
            {
                if (currentReplayFrame == replayRegionEnd)
                {
                    if (continousReplay)
                    {
                        currentReplayFrame = replayRegionStart;
                    }
                    else
                    {
                        currentReplayFrame--; //bring back a step
                        paused = true;
                    }
                }

                if (forwards)  
                {
                    // An index past the end is still inside a wrapped region (end below start)
                    // when it is at or beyond the start, so it is left alone.
                    if (currentReplayFrame > replayRegionEnd)
                    {
                        bool handleRegionWrap = true;
                        if ((replayRegionEnd < replayRegionStart) && (currentReplayFrame >= replayRegionStart)) //handle regions that wrap (most in practice)
                        {
                            handleRegionWrap = false;
                        }
                        if (handleRegionWrap)
                        {
                            // Otherwise the overrun carries on from the start. Example: start 100,
                            // end 500, index 503 becomes 103. If the result is still past the end,
                            // as index 1000 giving 600, it jumps to the start.
                            currentReplayFrame = replayRegionStart + (currentReplayFrame - replayRegionEnd);
                            if (currentReplayFrame > replayRegionEnd) //came into region from outside and run through so need to jump to start of allowable region where it entered, otherwise if already in region only overruns not count twice so no jump
                            {
                                currentReplayFrame = replayRegionStart;// as already have current=a regionend that will then have +1 added before this calc so already in the +1 after regionend count so reset back
                            }
                        }
                    }
                }
                else
                {
                    // Backwards mirror: an index before the start is left alone when a wrapped
                    // region still covers it.
                    if (currentReplayFrame < replayRegionStart)
                    {
                        bool handleRegionWrap = true;
                        if ((replayRegionEnd < replayRegionStart) && (currentReplayFrame <= replayRegionEnd)) //handle regions that wrap (most in practice)
                        {
                            handleRegionWrap = false;
                        }
                        if (handleRegionWrap)
                        {
                            // The shortfall is taken back from the end. Example: start 100, end
                            // 500, index 97 becomes 497; a result still before the start jumps to
                            // the end.
                            currentReplayFrame = replayRegionEnd - (replayRegionStart - currentReplayFrame);
                            if (currentReplayFrame < replayRegionStart) //came into region from outside and run through so need to jump to end of allowable region where it entered, otherwise if already in region only overruns not count twice so no jump
                            {
                                currentReplayFrame = replayRegionEnd; //as already have current=a regionstart that will then have +1 added before this calc so already in the 1 count so reset back - might differ from fwds assignment as formula diff
                            }
                        }
                    }
                }
                if (currentReplayFrame < 0) //only happens if at "start + region" = -1 and then stationary at start until go fwds
                {
                    currentReplayFrame += lastFrame;
                }
                if (currentReplayFrame > lastFrame) //only happens if at "end + region" = last+1 and then moved forwards from end
                {
                    currentReplayFrame -= lastFrame;
                }

            }
        }
    }
}
