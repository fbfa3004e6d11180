// Part of the stand-in for XNA 3.1: gamer services (profiles, the Guide, trial mode). No Live
// service and no overlay on screen: one profile is signed in on pad one from the start, the
// Guide prints what it would show as `frame N: ...`, stays visible for one frame and then
// completes. Trial mode is Guide.SimulateTrialMode, which starts true; nothing here buys the game.
using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum MessageBoxIcon
    {
        Error = 1,
        Warning = 2
    }

    public class GuideAlreadyVisibleException : Exception
    {
        internal GuideAlreadyVisibleException()
            : base("The Guide is already visible.")
        {
        }
    }

    public class GamerServicesComponent : IGameComponent
    {
        public GamerServicesComponent(Game game)
        {
        }

        public void Initialize()
        {
        }
    }

    public sealed class GameDefaults
    {
        public bool InvertYAxis
        {
            get { return false; }
        }

        public bool MoveWithRightThumbStick
        {
            get { return false; }
        }
    }

    public sealed class GamerPrivileges
    {
        public bool AllowPurchaseContent
        {
            get { return true; }
        }
    }

    public abstract class Gamer
    {
        private static readonly SignedInGamerCollection signedInGamers = new SignedInGamerCollection();

        public static SignedInGamerCollection SignedInGamers
        {
            get { return signedInGamers; }
        }

        public string Gamertag { get; internal set; }
    }

    public sealed class SignedInGamer : Gamer
    {
        private readonly GameDefaults gameDefaults = new GameDefaults();
        private readonly GamerPrivileges privileges = new GamerPrivileges();

        internal SignedInGamer(string gamertag)
        {
            Gamertag = gamertag;
        }

        public GameDefaults GameDefaults
        {
            get { return gameDefaults; }
        }

        public bool IsSignedInToLive
        {
            get { return true; }
        }

        public GamerPrivileges Privileges
        {
            get { return privileges; }
        }
    }

    public sealed class SignedInGamerCollection
    {
        private readonly SignedInGamer padOneGamer = new SignedInGamer("Player1");

        internal SignedInGamerCollection()
        {
        }

        public SignedInGamer this[PlayerIndex index]
        {
            get { return index == PlayerIndex.One ? padOneGamer : null; }
        }
    }

    /// <summary>
    /// The IAsyncResult of a Guide overlay, holding what the overlay ends with.
    /// </summary>
    internal class GuideResult : IAsyncResult
    {
        internal readonly object value;

        internal GuideResult(object value, object asyncState)
        {
            this.value = value;
            AsyncState = asyncState;
        }

        public object AsyncState { get; private set; }
        public bool IsCompleted { get; internal set; }

        public WaitHandle AsyncWaitHandle
        {
            get { return null; }
        }

        public bool CompletedSynchronously
        {
            get { return false; }
        }
    }

    public static class Guide
    {
        /// <summary>
        /// What IsTrialMode returns; true (the unpaid trial) unless a test sets it false.
        /// </summary>
        public static bool SimulateTrialMode = true;

        private static int shownInFrame;
        private static GuideResult overlay;
        private static AsyncCallback overlayCallback;

        public static bool IsTrialMode
        {
            get { return SimulateTrialMode; }
        }

        public static bool IsVisible { get; internal set; }

        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            Show("sign in", null, null, null);
        }

        public static void ShowMarketplace(PlayerIndex player)
        {
            Show("marketplace", null, null, null);
        }

        public static IAsyncResult BeginShowMessageBox(PlayerIndex player, string title, string text, IEnumerable<string> buttons, int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            return Show("message " + title + " | " + text + " | " + string.Join(", ", buttons), (int?)focusButton, callback, state);
        }

        public static IAsyncResult BeginShowKeyboardInput(PlayerIndex player, string title, string description, string defaultText, AsyncCallback callback, object state)
        {
            return Show("keyboard " + title + " | " + description + " | " + defaultText, defaultText, callback, state);
        }

        public static string EndShowKeyboardInput(IAsyncResult result)
        {
            return (string)((GuideResult)result).value;
        }

        public static IAsyncResult BeginShowStorageDeviceSelector(PlayerIndex player, AsyncCallback callback, object state)
        {
            return Show("storage device selector", new StorageDevice(), callback, state);
        }

        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
        {
            return (StorageDevice)((GuideResult)result).value;
        }

        private static IAsyncResult Show(string text, object value, AsyncCallback callback, object state)
        {
            if (IsVisible)
            {
                throw new GuideAlreadyVisibleException();
            }
            FrameLog.Write(text);
            IsVisible = true;
            shownInFrame = FrameLog.Frame;
            overlay = new GuideResult(value, state);
            overlayCallback = callback;
            return overlay;
        }

        /// <summary>
        /// Called by Game.Run at the start of each frame, before Update. An overlay shown during
        /// frame N is visible for the whole of frame N + 1 and closes at the start of frame N + 2,
        /// where its callback runs.
        /// </summary>
        internal static void CompleteOverlay()
        {
            if (IsVisible && FrameLog.Frame >= shownInFrame + 2)
            {
                IsVisible = false;
                overlay.IsCompleted = true;
                if (overlayCallback != null)
                {
                    overlayCallback(overlay);
                }
            }
        }
    }
}
