// Stand-in for the XNA storage, gamer-services and network namespaces, which MonoGame does not have.
// StorageDevice opens a StorageContainer as a folder under the user's data folder; GamerServices and
// Net are declared empty, as nothing in the game calls into them.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Microsoft.Xna.Framework.GamerServices
{
}

namespace Microsoft.Xna.Framework.Net
{
}

namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageContainer : IDisposable
    {
        public string Path;

        public void Dispose()
        {
        }
    }

    public sealed class StorageDevice
    {
        public IAsyncResult BeginOpenContainer(string displayName, AsyncCallback callback, object state)
        {
            Task<StorageContainer> open = Task.Run(() =>
            {
                string path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), displayName);
                Directory.CreateDirectory(path);
                return new StorageContainer { Path = path };
            });
            if (callback != null)
                open.ContinueWith(t => callback(t));
            return open;
        }

        public StorageContainer EndOpenContainer(IAsyncResult result)
        {
            return ((Task<StorageContainer>)result).Result;
        }
    }
}
