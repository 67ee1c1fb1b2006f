/*
 * Locates, seeds and edits asset bundle files on the device. GetBundlePath builds a path under
 * Application.persistentDataPath. CopyInitialFile is a coroutine that reads a JSON manifest of
 * file names from the streaming assets folder and copies each listed file into a target folder.
 * The other helpers create a folder, write a file or delete one only when the file system calls
 * for it.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Game;
using UnityEngine;

public class AssetUtility {
    /// <summary>
    /// Plain string concatenation with no separator added, so any slashes between the parts must
    /// come from Parameter.BUNDLE_FOLDER.
    /// </summary>
    public static string GetBundlePath(string bundleName) {
        return Application.persistentDataPath + Parameter.BUNDLE_FOLDER + bundleName;
    }

    public static IEnumerator CopyInitialFile(string source, string target) {
        string copyFileFullPath = Application.streamingAssetsPath + "/" + Parameter.INITIAL_TO_COPY_FILE;
        string fullPath = Application.streamingAssetsPath + Parameter.BUNDLE_FOLDER;
        WWW www = new WWW(copyFileFullPath);
        yield return www;
        string json = www.text;
        InitialFilesToCopy toCopy = JsonUtility.FromJson<InitialFilesToCopy>(json);

        if (toCopy != null) {
            int fileCount = toCopy.files.Count;
            for (int index = 0; index < fileCount; index++) {
                string fileName = toCopy.files[index];
                string sourcePath = fullPath + fileName;
                // File.WriteAllBytes does not create folders, so target must already exist, for
                // example through CreateDirectory.
                string targetPath = Path.Combine(target, fileName);
                WWW fileWWW = new WWW(sourcePath);
                yield return fileWWW;
                File.WriteAllBytes(targetPath, fileWWW.bytes);
                fileWWW.Dispose();
                fileWWW = null;
            }
        }
    }

    public static void CreateDirectory(string target) {
        if (!Directory.Exists(target)) {
            Directory.CreateDirectory(target);
        }
    }

    public static void WriteFile(byte[] data, string fileNameWithFullPath) {
        if (!File.Exists(fileNameWithFullPath)) {
            File.Create(fileNameWithFullPath).Dispose();
        }
        File.WriteAllBytes(fileNameWithFullPath, data);
    }

    public static void DeleteFile(string fileNameWithFullPath) {
        if (File.Exists(fileNameWithFullPath)) {
            File.Delete(fileNameWithFullPath);
        }
    }
}
