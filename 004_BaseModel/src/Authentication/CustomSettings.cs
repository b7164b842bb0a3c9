/*
 * Keeps the last user name and password as two prefixed text lines in a settings file under the
 * user's application-data folder. GetInstance builds a new object that reads the file each time,
 * so changes to UserName or UserPass outlast the object only once Save writes both lines back.
 * Reset clears both values and deletes the file.
 */
using System;
using System.IO;

namespace BaseModel.Authentication
{
    /// <summary>
    /// The last sign-in, kept in a settings file in the user's application-data folder.
    /// </summary>
    public class CustomSettings
    {
        private const string NameKey = "UserName=";

        private const string PassKey = "UserPass=";

        private CustomSettings()
        {
            UserName = string.Empty;
            UserPass = string.Empty;
            if (File.Exists(FilePath))
            {
                foreach (var line in File.ReadAllLines(FilePath))
                {
                    // Only lines that start with a known prefix count, and the value is the rest
                    // of the line, so "UserName=ann" gives "ann". A later line with the same
                    // prefix overwrites an earlier one.
                    if (line.StartsWith(NameKey))
                        UserName = line.Substring(NameKey.Length);
                    else if (line.StartsWith(PassKey))
                        UserPass = line.Substring(PassKey.Length);
                }
            }
        }

        public string UserName { get; set; }

        public string UserPass { get; set; }

        private static string FilePath
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    "UserInterface", "user.settings");
            }
        }

        /// <summary>
        /// The settings as last saved.
        /// </summary>
        public static CustomSettings GetInstance()
        {
            return new CustomSettings();
        }

        /// <summary>
        /// Forgets the stored sign-in.
        /// </summary>
        public void Reset()
        {
            UserName = string.Empty;
            UserPass = string.Empty;
            if (File.Exists(FilePath))
            {
                File.Delete(FilePath);
            }
        }

        public void Save()
        {
            // The folder may not exist before the first save, and File.WriteAllLines would fail
            // without it.
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllLines(FilePath, new[] { NameKey + UserName, PassKey + UserPass });
        }
    }
}
