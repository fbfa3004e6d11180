/*
 * Keeps the player's saved preferences and the settings-menu cursor state, and supplies a
 * two-language table of interface text. LoadSettings and SaveSettings use the storage device held
 * by a GuideInteraction. They open its named container and read or write one binary file called
 * UserSettings. ReadSettingsFromFile and WriteSettingsToFile must handle the fields in the same
 * order and with the same types, because the file holds neither field names nor a version marker.
 * Failures are reported by queueing a GuideMessageInfo on the GuideInteraction instead of
 * propagating an exception. The Get methods turn current values into display text, the SetNext
 * methods cycle enum values, and the Next...Option methods move wrapping menu indices;
 * LanguageStrings keeps every text ID for every language in one flat array.
 */
using System.IO;
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using ObroNex;
using GalveTec.Properties;

namespace GalveTec
{

    /// <summary>
    /// Callers read and write the public fields directly. Only the eighteen values handled by
    /// ReadSettingsFromFile and WriteSettingsToFile reach the settings file; the menu flags,
    /// indices and restore fields below exist only while the game runs.
    /// </summary>
    public class UserSettings
    {
        /// <summary>
        /// Default head offset. The same three numbers are stored in originalHeadPosition, which
        /// loading never overwrites, so the default remains available after a file has replaced
        /// this value.
        /// </summary>
        public Vector3 headPosition = new Vector3(2.889f, 0.404f, 0.223f);
        /// <summary>
        /// Has no initializer, so it holds the Languages value 0 until a settings file is read or
        /// SetNextLanguage changes it.
        /// </summary>
        public Languages currentLanguage;
        /// <summary>
        /// Default start position for a fresh profile; SetNextPlaneStartPosition cycles from here
        /// in enum order.
        /// </summary>
        public PlaneStartPositions planeStartPosition = PlaneStartPositions.rw33;
        public InstrumentDisplay instrumentDisplay = InstrumentDisplay.Large;
        public bool rumbleEnabled = true;
        public StickLayout stickLayout = StickLayout.LeftFlyer;
        public bool InvertYElevator = false;
        public bool InvertYView = false;
        public float planeVisibility = 1.0f;
        /// <summary>
        /// Default sun direction; originalSunPosition keeps the same pair so it survives a load.
        /// </summary>
        public Vector2 sunPosition = new Vector2(-0.47f, -1.518f);
        public float volumeFX = 0.5f;
        public float volumeMusic = 0.5f;
        public bool wireFrame = false;
        public bool hideOnScreenInstructions = false;
        /// <summary>
        /// Has no initializer, so it starts at the musicTitles value 0 until read from the file or
        /// advanced by SetNextMusicTitle.
        /// </summary>
        public musicTitles music;

        /// <summary>
        /// Row count of the top settings menu. NextMainMenuOption keeps settingsMenuSelectionIndex
        /// within 0 to 6 by wrapping at both ends.
        /// </summary>
        private int settingsMenuEntries = 7;
        public bool settingsMenuActive = false;
        public int settingsMenuSelectionIndex = 0;
        
        /// <summary>
        /// Row count of the plane section. NextPlaneOption keeps settingsMenuPlaneSectionIndex
        /// within 0 to 4.
        /// </summary>
        private int settingsMenuPlaneSectionEntries = 5;
        public bool settingsMenuPlaneSectionActive = false;
        public int settingsMenuPlaneSectionIndex = 0;

        /// <summary>
        /// Row count of the controller layout screen. NextControllerLayoutOption keeps
        /// setControllerLayoutIndex within 0 to 2.
        /// </summary>
        private int setControllerLayoutEntries = 3;
        public bool setControllerLayout = false;
        public int setControllerLayoutIndex = 0;

        /// <summary>
        /// Row count of the graphics section. NextGraphicsOption wraps
        /// settingsMenuGraphicsSectionIndex within 0 to 2.
        /// </summary>
        private int settingsMenuGraphicsSectionEntries = 3;
        public bool settingsMenuGraphicsSectionActive = false;
        public int settingsMenuGraphicsSectionIndex = 0;

        /// <summary>
        /// Row count of the sound section. NextSoundOption wraps settingsMenuSoundSectionIndex
        /// within 0 to 2.
        /// </summary>
        private int settingsMenuSoundSectionEntries = 3;
        public bool settingsMenuSoundSectionActive = false;
        public int settingsMenuSoundSectionIndex = 0;

        /// <summary>
        /// Adjustment-mode flags. Like the menu state above, they are never written to the settings
        /// file.
        /// </summary>
        public bool setHeadPositionActive = false;
        public bool setPlaneVisibility = false;
        public bool setStartPosition = false;
        public bool setSunPosition = false;
        public bool setVolumeFX = false;
        public bool setVolumeMusic = false;
        public bool pauseForMenu = false;
        /// <summary>
        /// No method in this class assigns these, so they hold zero vectors unless callers set
        /// them.
        /// </summary>
        public Vector3 restoreHeadPosition;
        public Vector2 restoreSunPosition;
        /// <summary>
        /// Same values as the initializers of headPosition and sunPosition. No method here changes
        /// them, so they still hold the defaults after a load.
        /// </summary>
        public Vector3 originalHeadPosition = new Vector3(2.889f, 0.404f, 0.223f);
        public Vector2 originalSunPosition = new Vector2(-0.47f, -1.518f);

        // This is required to detect a change in the signed in user
        private string lastValidGamer = String.Empty;

        public UserSettings()
        {
        } // End UserSettings constructor

        public void Init()
        {
        } // End Init()

        /// <summary>
        /// Returns true only when the file existed and ReadSettingsFromFile read every field. It
        /// returns false when storage is not ready, the device is disconnected, no file exists, or
        /// opening fails. Every failure case except "not ready" and "no file" queues an error
        /// message for guideInteraction.playerIndex.
        /// </summary>
        public bool LoadSettings(ref GuideInteraction guideInteraction)
        {
            bool loadError = false;

            // When storage is not ready, the method returns false without queueing any message.
            if (guideInteraction.readyToLoad)
            {
                if (guideInteraction.storageDevice.IsConnected)
                {
                    // The "using" statement here ensures that container are properly disposed, which will cause them to flush any cached storage operations back to the actual storage device.
                    string filename = "UserSettings";

                    // Open a storage container.
                    try
                    {
                        // The container is opened under guideInteraction.storageName, and the file
                        // path is then built inside its Path.
                        using (StorageContainer container = guideInteraction.storageDevice.OpenContainer(guideInteraction.storageName))
                        {
                            // Add the container path to our filenames.
                            filename = Path.Combine(container.Path, filename);
                            // Check to see whether the save exists.
                            if (File.Exists(filename))
                            {
                                // Open the file.
                                FileStream stream = File.Open(filename, FileMode.Open);
                                // The reader wraps the stream opened above; closing that stream a
                                // few lines down also ends the reader's use of it.
                                BinaryReader reader = new BinaryReader(stream);
                                // ReadSettingsFromFile returns true on success. Despite the
                                // variable's name, loadError therefore holds true when all fields
                                // were read, and that is the value LoadSettings returns.
                                loadError = ReadSettingsFromFile(ref reader);
                                // This branch runs when reading failed part way, so fields read
                                // before the failure keep their new values while the rest keep
                                // their old ones.
                                if (loadError == false)
                                {
                                    guideInteraction.AddMessage(new GuideMessageInfo(guideInteraction.playerIndex, Strings.LoadingSettings, Strings.EnsureStorageConnected, MessageBoxIcon.Error));
                                }
                                // Close the file
                                stream.Close();
                            } // End check file exists
                        } // End Using
                    }
                    catch (Exception e)
                    {
                        // Catches exceptions from OpenContainer, Path.Combine, File.Exists or
                        // File.Open. loadError keeps the value it had before the throw, which is
                        // false unless reading had already finished.
                        guideInteraction.AddMessage(new GuideMessageInfo(guideInteraction.playerIndex, Strings.LoadingSettings, Strings.EnsureStorageConnected, MessageBoxIcon.Error));
                    }
                }
                else
                {
                    // A selected but disconnected device is reported with the same title and text
                    // as a failed read.
                    guideInteraction.AddMessage(new GuideMessageInfo(guideInteraction.playerIndex, Strings.LoadingSettings, Strings.EnsureStorageConnected, MessageBoxIcon.Error));
                }
            } // End Check signed in

            return loadError;
        } // End LoadSettings

        /// <summary>
        /// Each call first updates the sign-in tracking. It then takes exactly one branch: write
        /// the file when readyToSave is set, warn once when nobody is signed in, or ask for a
        /// device when signed in without a valid one. When none of these conditions holds, nothing
        /// else happens.
        /// </summary>
        public void SaveSettings(ref GuideInteraction guideInteraction)
        {
            // If the previous Gamer has changed then we need to check to save settings
            if (guideInteraction.gamer != null)
            {
                // The gamertag is refreshed on every call while someone is signed in. A later
                // sign-out can then be told apart from never having signed in.
                lastValidGamer = guideInteraction.gamer.Gamertag;
            }
            else if (lastValidGamer != String.Empty)
            {
                // Runs once per sign-out. Clearing saveSettingsWarningDisplayed lets the sign-in
                // warning below appear again, and emptying lastValidGamer stops this branch from
                // repeating until someone signs in again.
                guideInteraction.saveSettingsWarningDisplayed = false;
                lastValidGamer = String.Empty;
            }

            if (guideInteraction.readyToSave)
            {
                // The "using" statement here ensures that container are properly disposed, which will cause them to flush any cached storage operations back to the actual storage device.
                if (guideInteraction.storageDevice.IsConnected)
                {
                    string filename = "UserSettings";

                    // Open a storage container.
                    try
                    {
                        using (StorageContainer container = guideInteraction.storageDevice.OpenContainer(guideInteraction.storageName))
                        {
                            // Add the container path to our filenames.
                            filename = Path.Combine(container.Path, filename);

                            // File.Create replaces any existing UserSettings file, so every save
                            // writes the complete 57-byte record from scratch.
                            FileStream stream = File.Create(filename);
                            BinaryWriter writer = new BinaryWriter(stream);
                            // Returns true when every field was written.
                            bool writeError = WriteSettingsToFile(ref writer);
                            // WriteSettingsToFile catches its own exceptions, so this Close runs
                            // whether or not the write succeeded.
                            stream.Close();
                            if (writeError == false)
                            {
                                guideInteraction.AddMessage(new GuideMessageInfo(guideInteraction.playerIndex, Strings.SavingSettings, Strings.EnsureStorageConnected, MessageBoxIcon.Error));
                            }
                        } // End Using container
                    }
                    catch (Exception e)
                    {
                        // Reached when OpenContainer or File.Create throws; the user sees the same
                        // storage-connection message as for a failed write.
                        guideInteraction.AddMessage(new GuideMessageInfo(guideInteraction.playerIndex, Strings.SavingSettings, Strings.EnsureStorageConnected, MessageBoxIcon.Error));
                    }
                }
                else
                {
                    // The device was selected but is no longer connected. The return ends the call
                    // here without the sign-in or device checks below.
                    guideInteraction.AddMessage(new GuideMessageInfo(guideInteraction.playerIndex, Strings.SavingSettings, Strings.EnsureStorageConnected, MessageBoxIcon.Error));
                    return;
                }
            }
            else if (!guideInteraction.validSignIn)
            {
                // The warning is queued at most once until the next sign-out resets the flag, so
                // calling SaveSettings repeatedly while signed out does not flood the message
                // queue.
                if (!guideInteraction.saveSettingsWarningDisplayed)
                {
                    guideInteraction.AddMessage(new GuideMessageInfo(guideInteraction.playerIndex, Strings.SavingSettings, Strings.SignInToSaveSettings, MessageBoxIcon.Warning));
                    guideInteraction.saveSettingsWarningDisplayed = true;
                }
            }
            else if (!guideInteraction.validDevice)
            {
                // Runs on every call while signed in without a valid device. The request carries
                // the LoadingSettings title together with the SelectStorageSettings text.
                guideInteraction.EnsureDeviceSelected(new GuideMessageInfo(guideInteraction.playerIndex, Strings.LoadingSettings, Strings.SelectStorageSettings, MessageBoxIcon.Warning));
            } // End settings not signed in
        } // End SaveSettings

        /// <summary>
        /// Reads the fields in exactly the order WriteSettingsToFile writes them. It returns true
        /// on success and false if any read throws, for example an EndOfStreamException from a
        /// shorter file. Values read before the exception are not rolled back.
        /// </summary>
        public bool ReadSettingsFromFile(ref BinaryReader reader)
        {
            bool loadError = false;
            try
            {
                // Enums are stored as Int32 and cast back without any range check. Moving, adding
                // or removing a line here requires the same change in WriteSettingsToFile, or
                // every later field is read from the wrong bytes.
                currentLanguage = (Languages)reader.ReadInt32();
                hideOnScreenInstructions = reader.ReadBoolean();
                headPosition.X = reader.ReadSingle();
                headPosition.Y = reader.ReadSingle();
                headPosition.Z = reader.ReadSingle();
                planeStartPosition = (PlaneStartPositions)reader.ReadInt32();
                instrumentDisplay = (InstrumentDisplay)reader.ReadInt32();
                rumbleEnabled = reader.ReadBoolean();
                stickLayout = (StickLayout)reader.ReadInt32();
                InvertYElevator = reader.ReadBoolean();
                InvertYView = reader.ReadBoolean();
                planeVisibility = reader.ReadSingle();
                sunPosition.X = reader.ReadSingle();
                sunPosition.Y = reader.ReadSingle();
                wireFrame = reader.ReadBoolean();
                volumeFX = reader.ReadSingle();
                volumeMusic = reader.ReadSingle();
                music = (musicTitles)reader.ReadInt32();
            }
            catch
            {
                loadError = true;
            }
            // The success flag is inverted on return, so callers receive true when nothing threw.
            return !loadError;
        } // End ReadSettingsFromFile

        /// <summary>
        /// Writes the eighteen persisted values and returns true when no exception occurred. The
        /// record is five Int32 enums (20 bytes), five booleans (5 bytes) and eight singles (32
        /// bytes), 57 bytes in total.
        /// </summary>
        private bool WriteSettingsToFile(ref BinaryWriter writer)
        {
            bool writeError = false;
            try
            {
                // This order defines the file format that ReadSettingsFromFile expects. Each enum
                // is written as its underlying int, so changing an enum's declared values changes
                // what old files decode to.
                writer.Write((int)currentLanguage);
                writer.Write(hideOnScreenInstructions);
                writer.Write(headPosition.X);
                writer.Write(headPosition.Y);
                writer.Write(headPosition.Z);
                writer.Write((int)planeStartPosition);
                writer.Write((int)instrumentDisplay);
                writer.Write(rumbleEnabled);
                writer.Write((int)stickLayout);
                writer.Write(InvertYElevator);
                writer.Write(InvertYView);
                writer.Write(planeVisibility);
                writer.Write(sunPosition.X);
                writer.Write(sunPosition.Y);
                writer.Write(wireFrame);
                writer.Write(volumeFX);
                writer.Write(volumeMusic);
                writer.Write((int)music);
            }
            catch (Exception e)
            {
                writeError = true;
            }
            return !writeError;
        } // End WriteSettingsToFile

        /// <summary>
        /// Every value other than LeftFlyer yields the RightFlyer text. Like the other Get methods,
        /// the result begins with a space and is taken from the Strings resource.
        /// </summary>
        public string GetStickLayout(Languages language)
        {
            string stickLayoutText;

            if (this.stickLayout == StickLayout.LeftFlyer)
            {
                stickLayoutText = " " + Strings.LeftFlyer;
            }
            else
            {
                stickLayoutText = " " + Strings.RightFlyer;
            }
            return stickLayoutText;
        } // End GetStickLayout

        /// <summary>
        /// Produces the ON or OFF text for the elevator inversion flag.
        /// </summary>
        public string GetInvertYElevator(Languages language)
        {
            string InvertYEleveatorDirection;

            if (this.InvertYElevator)
            {
                InvertYEleveatorDirection = " " + Strings.ON;
            }
            else
            {
                InvertYEleveatorDirection = " " + Strings.OFF;
            }
            return InvertYEleveatorDirection;
        } // End GetInvertYElevator

        /// <summary>
        /// Produces the ON or OFF text for the view inversion flag.
        /// </summary>
        public string GetInvertYView(Languages language)
        {
            string InvertYViewDirection;

            if (this.InvertYView)
            {
                InvertYViewDirection = " " + Strings.ON;
            }
            else
            {
                InvertYViewDirection = " " + Strings.OFF;
            }
            return InvertYViewDirection;
        } // End GetInvertYView

        /// <summary>
        /// Produces the ON or OFF text for controller rumble.
        /// </summary>
        public string GetRumbleStatus(Languages language)
        {
            string rumbleStatus;

            if (this.rumbleEnabled)
            {
                rumbleStatus = " " + Strings.ON;
            }
            else
            {
                rumbleStatus = " " + Strings.OFF;
            }
            return rumbleStatus;
        } // End GetRumbleStatus

        /// <summary>
        /// The stored flag means hide, but the menu item reads as show, so the result is inverted.
        /// </summary>
        public string GetShowInstructionsStatus(Languages language)
        {
            string showInstructions;

            // Example: hideOnScreenInstructions set to true displays " " followed by the OFF text.
            if (this.hideOnScreenInstructions)
            {
                showInstructions = " " + Strings.OFF;
            }
            else
            {
                showInstructions = " " + Strings.ON;
            }
            return showInstructions;
        }

        /// <summary>
        /// A value matching no case returns an empty string rather than failing.
        /// </summary>
        public string GetInstrumentDisplay(Languages language)
        {
            string displayInstruments = "";

            switch (instrumentDisplay)
            {
                case InstrumentDisplay.Large:
                    displayInstruments = " " + Strings.Large;
                    break;
                case InstrumentDisplay.Medium:
                    displayInstruments = " " + Strings.Medium;
                    break;
                case InstrumentDisplay.Small:
                    displayInstruments = " " + Strings.Small;
                    break;
                case InstrumentDisplay.None:
                    displayInstruments = " " + Strings.None;
                    break;
            }
            return displayInstruments;
        } // End GetInstrumentDisplay

        /// <summary>
        /// Cycles Large, then the values after it in declared order, until None wraps back to
        /// Large. Incrementing depends on Large and None being the first and last members of that
        /// cycle.
        /// </summary>
        public void SetNextInstrumentDisplay()
        {
            if (instrumentDisplay == InstrumentDisplay.None)
            {
                instrumentDisplay = InstrumentDisplay.Large;
            }
            else
            {
                instrumentDisplay++;
            }
        } // End SetNextInstrumentDisplay

        /// <summary>
        /// Covers ten start positions. Any other value returns an empty string.
        /// </summary>
        public string GetPlaneStartPosition(Languages language)
        {
            string startPosition = "";

            switch (planeStartPosition)
            {
                case PlaneStartPositions.apron1:
                    startPosition = " " + Strings.Apron1;
                    break;
                case PlaneStartPositions.apron2:
                    startPosition = " " + Strings.Apron2;
                    break;
                case PlaneStartPositions.apron3:
                    startPosition = " " + Strings.Apron3;
                    break;
                case PlaneStartPositions.hangar1:
                    startPosition = " " + Strings.HangarApron1;
                    break;
                case PlaneStartPositions.hangar2:
                    startPosition = " " + Strings.HangarApron2;
                    break;
                case PlaneStartPositions.rw15:
                    startPosition = " " + Strings.Rwy15;
                    break;
                case PlaneStartPositions.rw33:
                    startPosition = " " + Strings.Rwy33;
                    break;
                case PlaneStartPositions.final15:
                    startPosition = " " + Strings.final15;
                    break;
                case PlaneStartPositions.valley1:
                    startPosition = " " + Strings.Valley1;
                    break;
                case PlaneStartPositions.valley2:
                    startPosition = " " + Strings.Valley2;
                    break;
                default:
                    break;
            }
            return startPosition;
        } // End GetPlaneStartPosition

        /// <summary>
        /// Steps through all ten start positions in enum order and wraps from valley2 to rw15.
        /// </summary>
        public void SetNextPlaneStartPosition()
        {
            if (planeStartPosition == PlaneStartPositions.valley2)
            {
                planeStartPosition = PlaneStartPositions.rw15;
            }
            else
            {
                planeStartPosition++;
            }
        } // End SetNextPlaneStartPosition

        /// <summary>
        /// Maps each music selection to its resource text; unmatched values give an empty string.
        /// </summary>
        public string GetMusicTitle(Languages language)
        {
            string musicTitle = "";

            switch (music)
            {
                case musicTitles.Off:
                    musicTitle = " " + Strings.OFF;
                    break;
                case musicTitles.Track1:
                    musicTitle = " " + Strings.Track1;
                    break;
                case musicTitles.Track2:
                    musicTitle = " " + Strings.Track2;
                    break;
                case musicTitles.Track3:
                    musicTitle = " " + Strings.Track3;
                    break;
                case musicTitles.Track4:
                    musicTitle = " " + Strings.Track4;
                    break;
                case musicTitles.Track5:
                    musicTitle = " " + Strings.Track5;
                    break;
                default:
                    break;
            }
            return musicTitle;
        } // End GetMusicTitle

        /// <summary>
        /// Off moves to Track1. Any other value advances by one underlying integer, so the sequence
        /// follows the enum's declared order.
        /// </summary>
        public void SetNextMusicTitle()
        {
            if (music == musicTitles.Off)
            {
                music = musicTitles.Track1;
            }
            else
            {
                music = music+1;
            }
        } // End SetNextMusicTitle

        /// <summary>
        /// Each language name is a fixed literal in that language, so the list reads the same
        /// whatever the current language is. Unmatched values give an empty string.
        /// </summary>
        public string GetLanguage()
        {
            string language = "";

            switch (currentLanguage)
            {
                case Languages.English:
                    language = " English";
                    break;
                case Languages.German:
                    language = " Deutsch";
                    break;
                default:
                    break;
            }
            return language;
        } // End GetLanguage

        /// <summary>
        /// RightFlyer wraps to LeftFlyer; any other value advances by one in declared order.
        /// </summary>
        public void SetNextStickLayout()
        {
            if (stickLayout == StickLayout.RightFlyer)
            {
                stickLayout = StickLayout.LeftFlyer;
            }
            else
            {
                stickLayout = stickLayout+1;
            }
        } // End SetNextStickLayout

        /// <summary>
        /// English moves to German; any other value advances by one underlying integer.
        /// </summary>
        public void SetNextLanguage()
        {
            if (currentLanguage == Languages.English)
            {
                currentLanguage = Languages.German;
            }
            else
            {
                currentLanguage = currentLanguage+1;
            }
        } // End SetNextLanguage


        /// <summary>
        /// Produces the ON or OFF text for wireframe rendering.
        /// </summary>
        public string GetWireFrameStatus(Languages language)
        {
            string wireFrameStatus;

            if (wireFrame)
            {
                wireFrameStatus = " " + Strings.ON;
            }
            else
            {
                wireFrameStatus = " " + Strings.OFF;
            }
            return wireFrameStatus;
        } // End GetWireFrameStatus

        /// <summary>
        /// Moves the top-menu cursor one step and wraps at both ends. Example with seven entries:
        /// index 6 forward becomes 7 and then 0; index 0 backward becomes -1 and then 6.
        /// </summary>
        public void NextMainMenuOption(bool forward)
        {
            if (forward)
            {
                this.settingsMenuSelectionIndex++;
            }
            else
            {
                this.settingsMenuSelectionIndex--;
            }

            if (this.settingsMenuSelectionIndex >= this.settingsMenuEntries)
            {
                this.settingsMenuSelectionIndex = 0;
            }

            if (this.settingsMenuSelectionIndex < 0)
            {
                this.settingsMenuSelectionIndex = this.settingsMenuEntries - 1;
            }
        } // End NextMainMenuOption

        /// <summary>
        /// Same wrapping rule over three controller layout rows: index 2 forward becomes 0, index 0
        /// backward becomes 2.
        /// </summary>
        public void NextControllerLayoutOption(bool forward)
        {
            if (forward)
            {
                this.setControllerLayoutIndex++;
            }
            else
            {
                this.setControllerLayoutIndex--;
            }

            if (this.setControllerLayoutIndex >= this.setControllerLayoutEntries)
            {
                this.setControllerLayoutIndex = 0;
            }

            if (this.setControllerLayoutIndex < 0)
            {
                this.setControllerLayoutIndex = this.setControllerLayoutEntries - 1;
            }
        } // End NextControllerLayoutOption

        /// <summary>
        /// Same wrapping rule over the five plane section rows.
        /// </summary>
        public void NextPlaneOption(bool forward)
        {
            if (forward)
            {
                this.settingsMenuPlaneSectionIndex++;
            }
            else
            {
                this.settingsMenuPlaneSectionIndex--;
            }

            if (this.settingsMenuPlaneSectionIndex >= this.settingsMenuPlaneSectionEntries)
            {
                this.settingsMenuPlaneSectionIndex = 0;
            }

            if (this.settingsMenuPlaneSectionIndex < 0)
            {
                this.settingsMenuPlaneSectionIndex = this.settingsMenuPlaneSectionEntries - 1;
            }
        } // End NextPlaneOption

        /// <summary>
        /// Same wrapping rule over the three graphics section rows.
        /// </summary>
        public void NextGraphicsOption(bool forward)
        {
            if (forward)
            {
                this.settingsMenuGraphicsSectionIndex++;
            }
            else
            {
                this.settingsMenuGraphicsSectionIndex--;
            }

            if (this.settingsMenuGraphicsSectionIndex >= this.settingsMenuGraphicsSectionEntries)
            {
                this.settingsMenuGraphicsSectionIndex = 0;
            }

            if (this.settingsMenuGraphicsSectionIndex < 0)
            {
                this.settingsMenuGraphicsSectionIndex = this.settingsMenuGraphicsSectionEntries - 1;
            }
        } // End NextGraphicsOption

        /// <summary>
        /// Same wrapping rule over the three sound section rows.
        /// </summary>
        public void NextSoundOption(bool forward)
        {
            if (forward)
            {
                this.settingsMenuSoundSectionIndex++;
            }
            else
            {
                this.settingsMenuSoundSectionIndex--;
            }

            if (this.settingsMenuSoundSectionIndex >= this.settingsMenuSoundSectionEntries)
            {
                this.settingsMenuSoundSectionIndex = 0;
            }

            if (this.settingsMenuSoundSectionIndex < 0)
            {
                this.settingsMenuSoundSectionIndex = this.settingsMenuSoundSectionEntries - 1;
            }
        } // End NextSoundOption
    } // End UserSettings

    /// <summary>
    /// Stores interface text for every language in one flat array, in which each ID occupies
    /// languageCount adjacent slots. Lookups before Init return null.
    /// </summary>
    public class LanguageStrings
    {
        private string[] strings;
        /// <summary>
        /// Both SetString and GetString multiply by this value. The integer value of every
        /// Languages member used must be below it, or entries overlap or fall outside the array.
        /// </summary>
        private int languageCount = 2;
        /// <summary>
        /// Valid IDs run from 0 to 111. A larger ID makes SetString or GetString throw
        /// IndexOutOfRangeException.
        /// </summary>
        private int entries = 112;

        public LanguageStrings()
        {
            // Allocates 2 × 112 = 224 slots, all null until Init fills them.
            strings = new string[languageCount * entries];
        } // End LanguageStrings constructor

        /// <summary>
        /// Each of the two calls writes only its own language's slots, so the order of the calls
        /// does not affect the result.
        /// </summary>
        public void Init()
        {
            InitGerman();
            InitEnglish();
        }

        /// <summary>
        /// Fills IDs 0 to 111 for German. Each ID must carry the same meaning as the same ID in
        /// InitEnglish, because callers look up text by ID alone.
        /// </summary>
        public void InitGerman()
        {
            Languages language = Languages.German;
            SetString(0, "Waehlen Sie eine Landschaft", language);
            SetString(1, "... Lade Landschaft ...", language);
            SetString(2, "Kleine Karte", language);
            SetString(3, "Grosse Karte", language);
            SetString(4, "Laden der Einstellungen", language);
            SetString(5, "Bitte waehlen Sie einen Speicherort fuer Ihre Einstellungen", language);
            SetString(6, "Wiederholung laden", language);
            SetString(7, "Bitte stellen Sie sicher, dass das Speichergeraet richtig angeschlossen ist", language);
            SetString(8, "Sicht: dynamische Kamera", language);
            SetString(9, "Sicht: dynamische Kamera - stabiler Horizont", language);
            SetString(10, "Sicht: statische Kamera", language);
            SetString(11, "Sicht: statische Kamera - stabiler Horizont", language);
            SetString(12, "Sicht: frei", language);
            SetString(13, "Sicht: Unfall Kamera", language);
            SetString(14, "Sicht: Innen", language);
            SetString(15, "Beginnen mit 'Start'", language);
            SetString(16, "... Lade Landschaft: ", language);
            SetString(17, "Waehlen", language);
            SetString(18, "Zurueck", language);
            SetString(19, "Lautstaerke Effekt:", language);
            SetString(20, "OK", language);
            SetString(21, "Lautstaerke Musik", language);
            SetString(22, "Ruder (+ Bremse)", language);
            SetString(23, "Trimmung", language);
            SetString(24, "Hoch/Runter: Leistung", language);
            SetString(25, "Links/Rechts: Klappen", language);
            SetString(26, "Hoch/Runter: Hoehenruder", language);
            SetString(27, "Links/Rechts: Seitenruder", language);
            SetString(28, "Hoch/Runter: Sicht", language);
            SetString(29, "Links/Rechts: Sicht", language);
            SetString(30, "Steuerknueppel: ", language);
            SetString(31, "Invertiere Y Hoehenruder: ", language);
            SetString(32, "Invertiere Y Sicht: ", language);
            SetString(33, "Hoch", language);
            SetString(34, "Runter", language);
            SetString(35, "Links", language);
            SetString(36, "Rechts", language);
            SetString(37, "Setzen", language);
            SetString(38, "Abbrechen", language);
            SetString(39, "Zurueck", language);
            SetString(40, "Vorne", language);
            SetString(41, "Flugzeug Menue", language);
            SetString(42, "Steuerung Einstellung", language);
            SetString(43, "Sitz Position einstellen", language);
            SetString(44, "Flugzeug Start Position: ", language);
            SetString(45, "Instrumenten Anzeige: ", language);
            SetString(46, "Controller Vibration: ", language);
            SetString(47, "Landschafts Menue", language);
            SetString(48, "Sonnenposition setzen", language);
            SetString(49, "Drahtgitter Darstellung: ", language);
            SetString(50, "Ton Menue", language);
            SetString(51, "Effekte Lautstaerke einstellen", language);
            SetString(52, "Musik Lautstaerke einstellen", language);
            SetString(53, "Musik: ", language);
            SetString(54, "Haupt Menue", language);
            SetString(55, "Anleitung zeigen: ", language);
            SetString(56, "Sprache: ", language);
            SetString(57, "Flug zureucksetzen", language);
            SetString(58, "Spiel beenden", language);
            SetString(59, "Menue", language);
            SetString(60, "Frei", language);
            SetString(61, "Flugzeug", language);
            SetString(62, "Zoom", language);
            SetString(63, "R", language);
            SetString(64, "Optionen", language);
            SetString(65, "Speicherplatz waehlen:", language);
            SetString(66, "kleine Insel", language);
            SetString(67, "grosse Insel", language);
            SetString(68, "Speicherplatz waehlen:", language);
            SetString(69, "Anfang setzen", language);
            SetString(70, "Ende setzen", language);
            SetString(71, "Alles setzen", language);
            SetString(72, "Setzen des Wiederholungsbereiches", language);
            SetString(73, "Kontinuierliche Wiederholung: ", language);
            SetString(74, "Wiederholung speichern", language);
            SetString(75, "Wiederholung laden", language);
            SetString(76, "Wiederholung beenden", language);
            SetString(77, "Wiederholung", language);
            SetString(78, "Leer", language);
            SetString(79, "AN", language);
            SetString(80, "AUS", language);
            SetString(81, "Wiederholung speichern", language);
            SetString(82, "Um eine Wiederholung zu speichern muessen Sie angemeldet sein", language);
            SetString(83, "Um eine Wiederholung zu speichern muessen Sie einen gueltigen Speicherplatz gewaehlt haben", language);
            SetString(84, "Wiederholung laden", language);
            SetString(85, "Um eine Wiederholung zu laden muessen Sie angemeldet sein", language);
            SetString(86, "Um eine Wiederholung zu laden muessen Sie einen gueltigen Speicherplatz gewaehlt haben", language);
            SetString(87, "Name der Wiederholung", language);
            SetString(88, "Der Name hilft um eine Wiederholung wieder zu finden", language);
            SetString(89, "Platz_", language);
            SetString(90, "Speichern der Einstellungen", language);
            SetString(91, "Bitte melden Sie sich an, wenn sie Ihren Einstellungen speichern moechten", language);
            SetString(92, "Links Flieger", language);
            SetString(93, "Rechts Flieger", language);
            SetString(94, "Gross", language);
            SetString(95, "Mittel", language);
            SetString(96, "Klein", language);
            SetString(97, "Keine", language);
            SetString(98, "Stellplatz 1", language);
            SetString(99, "Stellplatz 2", language);
            SetString(100, "Stellplatz 3", language);
            SetString(101, "Halle 1", language);
            SetString(102, "Halle 2", language);
            SetString(103, "Startbahn 15", language);
            SetString(104, "Startbahn 33", language);
            SetString(105, "Alle", language);
            SetString(106, "Stueck 1", language);
            SetString(107, "Stueck 2", language);
            SetString(108, "Stueck 3", language);
            SetString(109, "Stueck 4", language);
            SetString(110, "Stueck 5", language);
            SetString(111, "Bitte schliessen Sie Ihren Controller wieder an.", language);
         } // End InitGerman

        /// <summary>
        /// Fills the English texts for the same 112 IDs used by InitGerman.
        /// </summary>
        public void InitEnglish()
        {
            Languages language = Languages.English;
            SetString(0, "Select Terrain", language);
            SetString(1, "...Loading Terrain ...", language);
            SetString(2, "Small Map", language);
            SetString(3, "Large Map", language);
            SetString(4, "Loading your settings", language);
            SetString(5, "Please select a storage device to save and load your settings", language);
            SetString(6, "Load Replay", language);
            SetString(7, "Please ensure the storage device is properly connected", language);
            SetString(8, "View: dynamic camera", language);
            SetString(9, "View: dynamic camera - stable horizon", language);
            SetString(10, "View: static camera", language);
            SetString(11, "View: static camera - stable horizon", language);
            SetString(12, "View: free", language);
            SetString(13, "View: crash camera", language);
            SetString(14, "View: inside", language);
            SetString(15, "Press 'Start' to begin", language);
            SetString(16, "...Loading Terrain: ", language);
            SetString(17, "Select", language);
            SetString(18, "Back", language);
            SetString(19, "Volume FX:", language);
            SetString(20, "OK", language);
            SetString(21, "Volume Music", language);
            SetString(22, "Rudder (+ Break)", language);
            SetString(23, "Trim", language);
            SetString(24, "Up/Down: Power", language);
            SetString(25, "Left/Right: Flaps", language);
            SetString(26, "Up/Down: Elevator", language);
            SetString(27, "Left/Right: Aileron", language);
            SetString(28, "Up/Down: View", language);
            SetString(29, "Left/Right: View", language);
            SetString(30, "Stick Layout: ", language);
            SetString(31, "Invert Y Elevator: ", language);
            SetString(32, "Invert Y View: ", language);
            SetString(33, "Up", language);
            SetString(34, "Down", language);
            SetString(35, "Left", language);
            SetString(36, "Right", language);
            SetString(37, "Set", language);
            SetString(38, "Cancel", language);
            SetString(39, "Reset", language);
            SetString(40, "Front", language);
            SetString(41, "Airplane menu", language);
            SetString(42, "Controller Layout", language);
            SetString(43, "Adjust Seat Position", language);
            SetString(44, "Plane Start Position: ", language);
            SetString(45, "Instrument display: ", language);
            SetString(46, "Controller Rumble: ", language);
            SetString(47, "Graphics menu", language);
            SetString(48, "Set Sun Position", language);
            SetString(49, "Wireframe Display: ", language);
            SetString(50, "Sound menu", language);
            SetString(51, "Set effects volume", language);
            SetString(52, "Set music volume", language);
            SetString(53, "Music: ", language);
            SetString(54, "Main menu", language);
            SetString(55, "Show Instructions: ", language);
            SetString(56, "Language: ", language);
            SetString(57, "Reset Flight", language);
            SetString(58, "Exit Game", language);
            SetString(59, "Menu", language);
            SetString(60, "Free", language);
            SetString(61, "Plane", language);
            SetString(62, "Zoom", language);
            SetString(63, "R", language);
            SetString(64, "Options", language);
            SetString(65, "Select Save Slot:", language);
            SetString(66, "small Island", language);
            SetString(67, "large Island", language);
            SetString(68, "Select Load Slot:", language);
            SetString(69, "Set Start", language);
            SetString(70, "Set End", language);
            SetString(71, "Clear", language);
            SetString(72, "Set Replay Region", language);
            SetString(73, "Continous Replay: ", language);
            SetString(74, "Save Replay", language);
            SetString(75, "Load Replay", language);
            SetString(76, "End Replay", language);
            SetString(77, "Replay", language);
            SetString(78, "Empty",language);
            SetString(79, "ON",language);
            SetString(80, "OFF",language);
            SetString(81, "Saving a Replay",language);
            SetString(82,"You must be signed in to save a replay",language);
            SetString(83,"You must select a valid storage device to save a replay",language);
            SetString(84,"Loading a Replay",language);
            SetString(85,"You must be signed in to load a replay",language);
            SetString(86,"You must select a valid storage device to load a replay",language);
            SetString(87,"Enter Replay Name",language);
            SetString(88,"This name can help you find your best replays",language);
            SetString(89, "Slot_", language);
            SetString(90, "Saving your Settings", language);
            SetString(91, "Please sign in if you want to save your settings.", language);
            SetString(92, "Left Flyer", language);
            SetString(93, "Right Flyer", language);
            SetString(94, "Large", language);
            SetString(95, "Medium", language);
            SetString(96, "Small", language);
            SetString(97, "None", language);
            SetString(98, "Apron 1", language);
            SetString(99, "Apron 2", language);
            SetString(100, "Apron 3", language);
            SetString(101, "Hangar Apron 1", language);
            SetString(102, "Hangar Apron 2", language);
            SetString(103, "Runway 15", language);
            SetString(104, "Runway 33", language);
            SetString(105, "Medley",  language);
            SetString(106, "Track 1", language);
            SetString(107, "Track 2", language);
            SetString(108, "Track 3", language);
            SetString(109, "Track 4", language);
            SetString(110, "Track 5", language);
            SetString(111, "Please reconnect your controller.", language);
        } // End InitEnglish

        /// <summary>
        /// The index interleaves languages by ID. For example, ID 5 with a language whose integer
        /// value is 1 goes to slot 5 × 2 + 1 = 11. Writing the same ID and language again
        /// overwrites the earlier text.
        /// </summary>
        public void SetString(int ID, string value, Languages language)
        {
            strings[ID * languageCount + (int)language] = value;
        } // End SetString

        /// <summary>
        /// Uses the same ID × languageCount + language index as SetString and returns null for a
        /// slot Init never filled.
        /// </summary>
        public string GetString(int ID, Languages language, bool obsolete)
        {
            return strings[ID * languageCount + (int)language];
        } // End GetString
   } // End LanguageStrings 
}
