// Part of the stand-in for XNA 3.1 storage: plain folders. TitleLocation is the program's folder;
// a storage device (always connected) opens the container `<root>/<name>`, where root is the
// environment variable XNA_SAVED_GAMES, else `SavedGames` in the user's home folder.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageDevice
    {
        internal StorageDevice()
        {
        }

        public bool IsConnected
        {
            get { return true; }
        }

        public StorageContainer OpenContainer(string titleName)
        {
            string root = Environment.GetEnvironmentVariable("XNA_SAVED_GAMES");
            if (string.IsNullOrEmpty(root))
            {
                root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "SavedGames");
            }
            return new StorageContainer(Directory.CreateDirectory(Path.Combine(root, titleName)).FullName);
        }
    }

    public sealed class StorageContainer : IDisposable
    {
        internal StorageContainer(string path)
        {
            Path = path;
        }

        public static string TitleLocation
        {
            get { return AppContext.BaseDirectory; }
        }

        public string Path { get; private set; }

        public void Dispose()
        {
        }
    }
}
