// Small working replacement for XNA's Microsoft.Xna.Framework.Storage, which MonoGame lacks:
// the one device is the user's data folder, and each container is a folder of real files in it
// ($XDG_DATA_HOME or ~/.local/share on Linux), so options and saved games persist between runs.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Microsoft.Xna.Framework.Storage
{
    public class StorageDevice
    {
        readonly string folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);

        public bool IsConnected
        {
            get { return Directory.Exists(folder); }
        }

        public long TotalSpace
        {
            get { return new DriveInfo(folder).TotalSize; }
        }

        /// <summary>No selector is shown: the user's data folder is always the device.</summary>
        public static IAsyncResult BeginShowSelector(AsyncCallback callback, object state)
        {
            return Task.FromResult(new StorageDevice());
        }

        public static StorageDevice EndShowSelector(IAsyncResult result)
        {
            return ((Task<StorageDevice>)result).Result;
        }

        public IAsyncResult BeginOpenContainer(string displayName, AsyncCallback callback, object state)
        {
            return Task.FromResult(new StorageContainer(Directory.CreateDirectory(Path.Combine(folder, displayName)).FullName));
        }

        public StorageContainer EndOpenContainer(IAsyncResult result)
        {
            return ((Task<StorageContainer>)result).Result;
        }
    }

    public class StorageContainer : IDisposable
    {
        readonly string folder;

        internal StorageContainer(string folder)
        {
            this.folder = folder;
        }

        public Stream OpenFile(string file, FileMode fileMode, FileAccess fileAccess)
        {
            return new FileStream(Path.Combine(folder, file), fileMode, fileAccess);
        }

        public void Dispose()
        {
        }
    }
}
