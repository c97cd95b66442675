// Stand-in for XNA Framework 3.1 (Microsoft.Xna.Framework.Storage: storage device and containers): not the real
// framework, written for this game's calls. The one device is a folder on this machine: RootDirectory, set from the
// XNA_STORAGE_ROOT environment variable, else the "Storage" folder beside the program (tests point it elsewhere).
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    public class StorageDevice
    {
        public static string RootDirectory = Environment.GetEnvironmentVariable("XNA_STORAGE_ROOT") ?? Path.Combine(AppContext.BaseDirectory, "Storage");

        public bool IsConnected { get { return true; } }

        public StorageContainer OpenContainer(string titleName)
        {
            return new StorageContainer(Path.Combine(RootDirectory, titleName));
        }
    }

    public class StorageContainer : IDisposable
    {
        public string Path;

        public StorageContainer(string path)
        {
            Path = path;
            Directory.CreateDirectory(path);
        }

        public void Dispose() { }
    }
}
