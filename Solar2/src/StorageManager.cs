using System;
using System.IO;

namespace Solar2
{
    /// <summary>
    /// Reads and writes whole files in a folder through a callback that is handed the open stream,
    /// such as the save game's serializer.
    /// </summary>
    public static class StorageManager
    {
        /// <summary>
        /// Returns false if the directory or file is missing, or opening it or the callback throws.
        /// </summary>
        public static bool TryLoadFromPath(string directory, string fileName, Action<Stream> load)
        {
            try
            {
                if (!Directory.Exists(directory))
                {
                    return false;
                }
                string fullPath = Path.Combine(directory, fileName);
                if (!File.Exists(fullPath))
                {
                    return false;
                }
                using (FileStream stream = File.Open(fullPath, FileMode.Open, FileAccess.Read))
                {
                    load(stream);
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Creates the directory if needed and overwrites the file with what the callback writes.
        /// Any exception gives false.
        /// </summary>
        public static bool TrySaveToPath(string directory, string fileName, Action<Stream> save)
        {
            try
            {
                if (!Directory.Exists(directory))
                    Directory.CreateDirectory(directory);
                string fullPath = Path.Combine(directory, fileName);
                using (FileStream stream = File.Open(fullPath, FileMode.Create, FileAccess.Write))
                {
                    save(stream);
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
    }
}
