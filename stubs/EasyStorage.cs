// Stand-in for the EasyStorage save device, which is not served for MonoGame. There is one
// device, the user's data folder (Environment.SpecialFolder.LocalApplicationData, which
// XDG_DATA_HOME moves), and the containers are folders in it; the files are real files.
using System;
using System.IO;

namespace TheDeepCave2
{
    /// <summary>
    /// Somewhere to write and read save files. The action is handed the open file stream.
    /// </summary>
    public interface ISaveDevice
    {
        void Save(string containerName, string fileName, Action<Stream> saveAction);

        /// <summary>
        /// Returns false, without calling the action, when the file does not exist yet.
        /// </summary>
        bool Load(string containerName, string fileName, Action<Stream> loadAction);
    }

    public class SharedSaveDevice : ISaveDevice
    {
        /// <summary>
        /// Nothing to choose from here: the data folder is made ready.
        /// </summary>
        public void PromptForDevice()
        {
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create));
        }

        public void Save(string containerName, string fileName, Action<Stream> saveAction)
        {
            string path = GetPath(containerName, fileName);
            Directory.CreateDirectory(Path.GetDirectoryName(path));

            using (FileStream stream = File.Create(path))
            {
                saveAction(stream);
            }
        }

        public bool Load(string containerName, string fileName, Action<Stream> loadAction)
        {
            string path = GetPath(containerName, fileName);

            if (!File.Exists(path))
                return false;

            using (FileStream stream = File.OpenRead(path))
            {
                loadAction(stream);
            }

            return true;
        }

        private string GetPath(string containerName, string fileName)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), containerName, fileName);
        }
    }
}
