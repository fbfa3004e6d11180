using System;
using System.IO;

namespace MakeData
{
    /// <summary>
    /// Writes the game's data files into 002_GalveTec/Content and TerrainData. The repository root
    /// is the first argument, or else the first folder upward from the working folder holding
    /// 002_GalveTec.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            string root = args.Length > 0 ? args[0] : Directory.GetCurrentDirectory();
            while (args.Length == 0 && !Directory.Exists(Path.Combine(root, "002_GalveTec")))
            {
                root = Path.GetDirectoryName(root);
            }
            string content = Path.Combine(root, "002_GalveTec", "Content");
            AircraftData.WritePng(Path.Combine(content, "VDData_202.png"));
            IslandData.Write(Path.Combine(root, "002_GalveTec", "TerrainData"));
            ReplayData.Write(Path.Combine(content, "PatternReplay.WHD"));
            Console.WriteLine("Written to " + content);
        }
    }
}
