using System;
using System.IO;

namespace Tests.BaseModel
{
    /// <summary>
    /// A new folder under the temp path, deleted with its content on Dispose.
    /// </summary>
    public sealed class TempFolder : IDisposable
    {
        public TempFolder()
        {
            Path = Directory.CreateDirectory(System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
        }

        public string Path { get; private set; }

        public string File(string name, params string[] lines)
        {
            var path = System.IO.Path.Combine(Path, name);
            System.IO.File.WriteAllLines(path, lines);
            return path;
        }

        public void Dispose()
        {
            Directory.Delete(Path, true);
        }
    }
}
