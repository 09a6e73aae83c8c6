using System;
using System.IO;
using BLCommon;

namespace BL
{
    /// <summary>
    /// Storage on the local file system. Callers build paths with Windows separators, which are
    /// mapped to this platform's separator.
    /// </summary>
    public class WindowsStorageServices : IStorageServices
    {
        private static readonly char[] mForbiddenNameChars = { '<', '>', ':', '"', '/', '\\', '|', '?', '*' };

        /// <summary>
        /// Replaces each character that Windows forbids in a name with '_' and drops the spaces and
        /// trailing dots Windows does not keep; false when nothing is left.
        /// </summary>
        public bool GetValidFolderName(string _name, out string _valid_name)
        {
            _valid_name = null;
            if (_name == null)
            {
                return false;
            }
            char[] name_chars = _name.ToCharArray();
            for (int i = 0; i < name_chars.Length; ++i)
            {
                if (name_chars[i] < ' ' || Array.IndexOf(mForbiddenNameChars, name_chars[i]) >= 0)
                {
                    name_chars[i] = '_';
                }
            }
            _valid_name = new string(name_chars).Trim().TrimEnd('.', ' ');
            return _valid_name.Length > 0;
        }

        /// <summary>
        /// True for an existing file or folder.
        /// </summary>
        public bool Exists(string _path)
        {
            string path = ToLocalPath(_path);
            return File.Exists(path) || Directory.Exists(path);
        }

        public string GetFileName(string _path)
        {
            return Path.GetFileName(ToLocalPath(_path));
        }

        public string GetFileNameWithoutExtension(string _path)
        {
            return Path.GetFileNameWithoutExtension(ToLocalPath(_path));
        }

        public string GetExtension(string _path)
        {
            return Path.GetExtension(ToLocalPath(_path));
        }

        /// <summary>
        /// Creates the destination folder and fills the {0} slot with nothing, or with _02, _03
        /// and so on while that file already exists.
        /// </summary>
        public bool Copy(string _source, string _destination)
        {
            try
            {
                string destination = ToLocalPath(_destination);
                Directory.CreateDirectory(Path.GetDirectoryName(destination));
                string target = destination.Replace("{0}", "");
                for (int number = 2; File.Exists(target); ++number)
                {
                    target = destination.Replace("{0}", "_" + number.ToString("00"));
                }
                File.Copy(ToLocalPath(_source), target);
                return true;
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

        private static string ToLocalPath(string _path)
        {
            return _path.Replace('\\', Path.DirectorySeparatorChar);
        }
    }
}
