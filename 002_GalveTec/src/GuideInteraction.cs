/*
 * Shows the XNA Guide overlays a game needs (sign-in, storage device selection, message boxes and
 * on-screen keyboard input) one at a time from a per-frame Update call. Callers queue work with
 * EnsureSignIn, EnsureDeviceSelected, AddMessage and GetTextInput, which only set flags. While the
 * Guide is hidden, Update opens at most one overlay per frame, in the order sign-in, device,
 * messages, text. Sign-in results are read on the frame the Guide closes, device and keyboard
 * results arrive through async callbacks, and failures are queued as message boxes.
 * CheckSignedInGamer drops the chosen device when the gamer at playerIndex changes.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;
using GalveTec.Properties;

namespace GalveTec
{
    public class GuideInteraction
    {
        /// <summary>
        /// Until this is true, CheckSignedInGamer ignores sign-in changes, so the device is not
        /// cleared or re-requested.
        /// </summary>
        public bool validPlayerIndex = false;
        public PlayerIndex playerIndex = PlayerIndex.One;

        /// <summary>
        /// Null means no sign-in; set after the sign-in overlay closes and whenever
        /// CheckSignedInGamer sees a change.
        /// </summary>
        public SignedInGamer gamer = null;
        /// <summary>
        /// Cleared by Update when the device disconnects and by CheckSignedInGamer on a gamer
        /// change, which makes readyToSave false.
        /// </summary>
        public StorageDevice storageDevice = null;
        /// <summary>
        /// Holds the default text until the keyboard callback replaces it with the filtered entry,
        /// or with null if the keyboard returns null.
        /// </summary>
        public string userText = null;

        public string storageName = "FlightAdventure";

        public bool validSignIn
        {
            get { return (gamer != null); }
        }
        public bool validDevice
        {
            get { return (storageDevice != null); }
        }
        public bool readyToSave
        {
            get { return (validDevice && validSignIn); }
        }
        public bool readyToLoad
        {
            get { return (validDevice && validSignIn); }
        }

        /// <summary>
        /// Reset to false on every gamer change so the warning can be shown again to the new gamer.
        /// </summary>
        public bool saveSettingsWarningDisplayed = false;

        private List<GuideMessageInfo> guideMessages;
        private GuideMessageInfo signInError;
        private GuideMessageInfo deviceSelectError;

        /// <summary>
        /// Each Required flag marks a queued request; its Active partner marks that the overlay has
        /// been opened and a result is awaited, so Update does not open it twice.
        /// </summary>
        private bool signInRequired = false;
        private bool signInRequiredActive = false;
        private bool deviceSelectionRequired = false;
        private bool deviceSelectionRequiredActive = false;
        private bool textInputRequired = false;
        private bool textInputRequiredActive = false;

        private string userTextTitle = null;
        private string userTextDescription = null;

        public bool requestForDeviceActive = false;
        /// <summary>
        /// guideWasVisible remembers the previous frame; triggerGuideClosing is true during exactly
        /// one Update, the first in which the Guide is hidden again, and is cleared at its end.
        /// </summary>
        public bool guideWasVisible = false;
        public bool triggerGuideClosing = false;

        /// <summary>
        /// Stays true through the whole round trip, because the Required flags are cleared only
        /// when a result arrives.
        /// </summary>
        public bool busy
        {
            get { return (signInRequired || deviceSelectionRequired || (guideMessages.Count > 0) || textInputRequired); }
        }
        public bool pauseForGuide = false;

        public GuideInteraction()
        {
            guideMessages = new List<GuideMessageInfo>();
        }

        public void AddMessage(GuideMessageInfo info)
        {
            guideMessages.Add(info);
        }

        /// <summary>
        /// Does nothing when already signed in; the error message is queued only if the sign-in
        /// overlay closes without a gamer.
        /// </summary>
        public void EnsureSignIn(GuideMessageInfo errorCaseMessage)
        {
            if (gamer == null)
            {
                signInRequired = true;
                signInRequiredActive = false;
                signInError = errorCaseMessage;
                pauseForGuide = true;
            }
        }

        /// <summary>
        /// The error message is queued by the selector callback if the player picks no device.
        /// </summary>
        public void EnsureDeviceSelected(GuideMessageInfo errorCaseMessage)
        {
            if (storageDevice == null)
            {
                requestForDeviceActive = true;
                deviceSelectionRequired = true;
                deviceSelectionRequiredActive = false;
                deviceSelectError = errorCaseMessage;
                pauseForGuide = true;
            }
        }

        /// <summary>
        /// Unlike the other requests this does not set pauseForGuide itself; Update sets it while
        /// the request is pending.
        /// </summary>
        public void GetTextInput(string title, string description, string defaultText)
        {
            userText = defaultText;
            userTextTitle = title;
            userTextDescription = description;
            textInputRequired = true;
            textInputRequiredActive = false;
        }

        public void Update()
        {
            if (storageDevice != null)
            {
                if (!storageDevice.IsConnected)
                {
                    storageDevice = null;
                }
            }

            // The pause follows the Guide's visibility, and the request branches below set it
            // again while work is pending.
            if (Guide.IsVisible)
            {
                guideWasVisible = true;
                pauseForGuide = true;
            }
            else
            {
                if (guideWasVisible)
                {
                    triggerGuideClosing = true;
                }
                guideWasVisible = false;
                pauseForGuide = false;
            }

            if (!Guide.IsVisible)
            {
                if (signInRequired)
                {
                    if (!signInRequiredActive)
                    {
                        try
                        {
                            // One sign-in pane, not restricted to online profiles; if the Guide is
                            // already up the exception is swallowed and Active stays false, so the
                            // next frame retries.
                            Guide.ShowSignIn(1, false);
                            signInRequiredActive = true;
                        }
                        catch (GuideAlreadyVisibleException ex)
                        {

                        }
                    }

                    // The sign-in result is read only on the frame after the sign-in overlay
                    // closes, when Update has set triggerGuideClosing; not on the frame that opens
                    // it, where another overlay may just have closed. Reading it earlier would see
                    // the player still signed out and queue the error message at once.
                    else if (triggerGuideClosing)
                    {
                        signInRequired = false;
                        signInRequiredActive = false;
                        // Because gamer is set here, CheckSignedInGamer sees no change afterwards
                        // and does not request a device for this sign-in.
                        gamer = Gamer.SignedInGamers[playerIndex];
                        if (gamer == null)
                        {
                            AddMessage(signInError);
                        }
                    }
                    pauseForGuide = true;
                }
                else if (deviceSelectionRequired)
                {
                    if (!deviceSelectionRequiredActive)
                    {
                        try
                        {
                            Guide.BeginShowStorageDeviceSelector(playerIndex, new AsyncCallback(StorageDeviceSelectorCallback), null);
                            deviceSelectionRequiredActive = true;
                        }
                        catch (GuideAlreadyVisibleException ex)
                        {

                        }
                    }
                    pauseForGuide = true;
                }
                else if (guideMessages.Count > 0)
                {
                    try
                    {
                        if (!Guide.IsVisible)
                        {
                            // A single OK button and no callback, so the player's response is not
                            // read.
                            Guide.BeginShowMessageBox(guideMessages[0].playerIndex, guideMessages[0].title, guideMessages[0].message, new string[] { Strings.OK }, 0, guideMessages[0].type,
                                null, null);
                            // Removed only after the box opens, so a GuideAlreadyVisibleException
                            // leaves it first in the queue for the next frame.
                            guideMessages.RemoveAt(0);
                        }
                    }
                    catch (GuideAlreadyVisibleException ex)
                    {

                    }
                    pauseForGuide = true;
                }
                else if (textInputRequired)
                {
                    if (!textInputRequiredActive)
                    {
                        try
                        {
                            Guide.BeginShowKeyboardInput(playerIndex, userTextTitle, userTextDescription, userText,
                                new AsyncCallback(TextInputCallback), null);
                            textInputRequiredActive = true;
                        }
                        catch (GuideAlreadyVisibleException ex)
                        {

                        }
                    }
                    pauseForGuide = true;
                }
            }

            // Runs every frame, whether or not the Guide is visible.
            CheckSignedInGamer();
            triggerGuideClosing = false;
        }

        /// <summary>
        /// Example: gamer A replaced by B sets swapped and clean, drops the device, resets the
        /// warning and requests a new device; A replaced by null only drops the device; null
        /// replaced by A drops it and requests a device.
        /// </summary>
        public void CheckSignedInGamer()
        {
            if (validPlayerIndex)
            {
                if (gamer != Gamer.SignedInGamers[playerIndex])
                {
                    bool clean = false;
                    bool swappedNonNull = false;
                    bool swapped = false;
                    SignedInGamer newGamer = Gamer.SignedInGamers[playerIndex];
                    if ((gamer != null) && (newGamer != null) && (gamer != newGamer))
                    {
                        swapped = true;
                        clean = true;
                    }
                    if ((gamer != null) && (newGamer == null))
                    {
                        swappedNonNull = true;
                    }
                    if ((gamer == null) && (newGamer != null))
                    {
                        clean = true;
                    }
                    gamer = Gamer.SignedInGamers[playerIndex];

                    if (swapped || swappedNonNull || clean)
                    {
                        storageDevice = null;
                        saveSettingsWarningDisplayed = false;
                    }
                    if (clean)
                    {
                        EnsureDeviceSelected(new GuideMessageInfo(playerIndex, Strings.LoadingSettings, Strings.SelectStorageSettings, MessageBoxIcon.Warning));
                    }
                }
            }
        }

        private void TextInputCallback(IAsyncResult result)
        {
            userText = Guide.EndShowKeyboardInput(result);
            if (userText != null)
            {
                // Characters outside ' ' to 'ü' (U+0020–U+00FC) become '_', so "a\tb" gives "a_b"
                // and "Ω" gives "_".
                char[] chars = userText.ToCharArray();
                for (int i = 0; i < chars.Length; i++)
                {
                    if (chars[i] < ' ' || chars[i] > '\u00FC')
                    {
                        chars[i] = '_';
                    }
                }
                userText = new string(chars);
            }
            // Cleared even when the keyboard returns null, so a cancelled entry is not shown
            // again.
            textInputRequired = false;
            textInputRequiredActive = false;
        }

        private void StorageDeviceSelectorCallback(IAsyncResult result)
        {
            // Null when no device was chosen, in which case the stored error message is queued for
            // the next Update.
            storageDevice = Guide.EndShowStorageDeviceSelector(result);
            deviceSelectionRequired = false;
            deviceSelectionRequiredActive = false;
            if (storageDevice == null)
            {
                AddMessage(deviceSelectError);
            }
        }
    }

    /// <summary>
    /// Holds one queued message box; playerIndex picks the controller that must dismiss it.
    /// </summary>
    public class GuideMessageInfo
    {
        public PlayerIndex playerIndex;
        public string title;
        public string message;
        public MessageBoxIcon type;

        public GuideMessageInfo(PlayerIndex index, String messageTitle, String messageText, MessageBoxIcon messageType)
        {
            this.playerIndex = index;
            this.title = messageTitle;
            this.message = messageText;
            this.type = messageType;
        }
    }
}
