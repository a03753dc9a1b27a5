/*
 * Static helpers that resolve bare file names against Application.persistentDataPath to open,
 * read, write, delete or list files there. Load and save pass an open stream to a FileAction
 * callback and dispose it once the callback returns, so all reading or writing must finish inside
 * the callback. LoadAsset reads a Resources TextAsset instead of disk.
 */
using System.IO;
using UnityEngine;

namespace CardGameSystem
{
    public static class FileManager
    {
        public static Stream OpenFile ( string fileName )
        {
            // The caller owns and must dispose the returned stream. OpenOrCreate creates an empty
            // file when none exists.
            return File.Open ( Path.Combine ( Application.persistentDataPath, fileName ), FileMode.OpenOrCreate );
        }

        public static string LoadString ( string fileName )
        {
            using ( Stream stream = File.Open ( Path.Combine ( Application.persistentDataPath, fileName ), FileMode.OpenOrCreate ) )
            {
                using ( StreamReader reader = new StreamReader ( stream ) )
                {
                    // Returns only the first line, which is null for a newly created empty file.
                    return reader.ReadLine ();
                }
            }
        }

        public static void LoadFile ( string fileName, FileAction loadAction )
        {
            using ( Stream stream = File.Open ( Path.Combine ( Application.persistentDataPath, fileName ), FileMode.OpenOrCreate ) )
            {
                loadAction ( stream );
            }
        }

        public static void LoadAsset ( string fileName, FileAction loadAction )
        {
            // Resources.Load takes names without an extension, so "HG_3.txt" becomes "HG_3".
            fileName = Path.GetFileNameWithoutExtension ( fileName );
            TextAsset asset = Resources.Load<TextAsset> ( fileName );
            using ( Stream stream = new MemoryStream ( asset.bytes ) )
            {
                loadAction ( stream );
            }
        }

        public static void SaveFile ( string fileName, FileAction saveAction )
        {
            // File.Create truncates any existing file before saveAction writes.
            using ( Stream stream = File.Create ( Path.Combine ( Application.persistentDataPath, fileName ) ) )
            {
                saveAction ( stream );
            }
        }

        public static string FilePath ( string fileName )
        {
            return Path.Combine ( Application.persistentDataPath, fileName );
        }

        public static void DeleteFile ( string fileName )
        {
            File.Delete ( Path.Combine ( Application.persistentDataPath, fileName ) );
        }

        public static bool FileExists ( string fileName )
        {
            return File.Exists ( Path.Combine ( Application.persistentDataPath, fileName ) );
        }

        public static string[] GetFiles ( string pattern )
        {
            // Returns full paths from the top-level directory only.
            return Directory.GetFiles ( Application.persistentDataPath, pattern, SearchOption.TopDirectoryOnly );
        }
    }
}
