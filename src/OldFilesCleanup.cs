/*
 * Removes a leftover translations folder under the BepInEx config directory when Run is called. A
 * missing folder simply returns, and any failure to delete is reported as a warning instead of
 * being thrown to the caller.
 */
using System;
using System.IO;

namespace Culinary_Horizons
{
    public static class OldFilesCleanup
    {
        private const bool EnableLogs = false;

        public static void Run()
        {
            DeleteDirectory(Path.Combine(
                BepInEx.Paths.ConfigPath,
                "DistantOrigins",
                "Translations"
            ));
        }

        private static void DeleteDirectory(string path)
        {
            try
            {
                if (!Directory.Exists(path))
                {
                    Log($"Old folder not found: {path}");
                    return;
                }

                // Passing true deletes the folder's files and subfolders along with the folder.
                Directory.Delete(path, true);
                Log($"Deleted old folder: {path}");
            }
            catch (Exception e)
            {
                // Failures are written to the plugin log directly, so they appear whatever Log
                // does.
                Culinary_HorizonsPlugin.Culinary_HorizonsLogger.LogWarning(
                    $"[OldFilesCleanup] Failed to delete old folder: {path}\n{e}"
                );
            }
        }

        private static void DeleteFile(string path)
        {
            try
            {
                if (!File.Exists(path))
                {
                    Log($"Old file not found: {path}");
                    return;
                }

                File.Delete(path);
                Log($"Deleted old file: {path}");
            }
            catch (Exception e)
            {
                Culinary_HorizonsPlugin.Culinary_HorizonsLogger.LogWarning(
                    $"[OldFilesCleanup] Failed to delete old file: {path}\n{e}"
                );
            }
        }

        private static void Log(string message)
        {
            if (!EnableLogs) return;
        }
    }
}
