/*
 * Exercises the plugin's configuration: the one-time version popup and its reset, removal of a
 * leftover translations folder, live reload on file edits, the logging switches and generated
 * piece configs. Entries are reached by binding the same section and key again, and changed values
 * are set back in finally blocks so later tests see defaults.
 */
using BepInEx.Configuration;
using HarmonyLib;
using UnityEngine;
using Xunit;
using static Culinary_Horizons.Culinary_HorizonsPlugin;

namespace Culinary_Horizons.Tests;

public class ConfigTests
{
    private static ConfigEntry<bool> Logging(string key) => TheGame.Plugin.Config.Bind("Logging", key, false, "");

    [Fact]
    public void Version_prompt_shows_once_and_reset_restores_defaults_and_records_the_version()
    {
        TheGame.Start();
        UnifiedPopup popup = TheGame.Main.GetComponent<UnifiedPopup>();
        // Logging is switched on first so the reset below has a non-default value to undo.
        Logging("Enable Log Output").Value = true;

        TheGame.Main.SendMessage("Update");
        Assert.True(UnifiedPopup.IsVisible());
        Assert.Contains("Culinary Horizons Updated", popup.headerText.text);
        Assert.Contains("has been updated to version 1.1.1", popup.bodyText.text);

        // The left button puts logging back to its default, records the version in the separate
        // internal cfg file and closes the popup; the next Update shows nothing.
        popup.buttonLeft.onClick.Invoke();

        Assert.False(UnifiedPopup.IsVisible());
        Assert.False(Logging("Enable Log Output").Value);
        Assert.Equal("1.1.1", ConfigVersionManager.LastHandledVersion);
        Assert.Contains("LastHandledVersion = 1.1.1", File.ReadAllText(Path.Combine(TheGame.ConfigPath, "SolvaVio", "Internal", "Culinary_Horizons_Internal.cfg")));
        TheGame.Main.SendMessage("Update");
        Assert.False(UnifiedPopup.IsVisible());
    }

    [Fact]
    public void Load_removes_the_leftover_translations_folder_and_a_missing_one_is_no_error()
    {
        TheGame.Start();
        Assert.False(Directory.Exists(TheGame.LeftoverTranslations));
        // Run again with the folder already gone; the test passes only if that throws nothing.
        OldFilesCleanup.Run();
    }

    [Fact]
    public void Editing_the_cfg_file_reloads_it_and_logging_follows_at_once()
    {
        TheGame.Start();
        try
        {
            string text = File.ReadAllText(TheGame.ConfigFile);
            File.WriteAllText(TheGame.ConfigFile, text.Replace("Enable Log Output = False", "Enable Log Output = True")
                .Replace("Plugin.cs Logs = False", "Plugin.cs Logs = True"));
            // The reload comes from a file watcher, so frames are run until the Plugin category
            // turns on, giving up after ten seconds.
            SpinWait.SpinUntil(() => { MonoBehaviour.RunFrame(); return IsLogEnabled(LogCategory.Plugin); }, TimeSpan.FromSeconds(10));
            Assert.True(IsLogEnabled(LogCategory.Plugin));
        }
        finally
        {
            Logging("Enable Log Output").Value = false;
            Logging("Plugin.cs Logs").Value = false;
            // Save writes the restored values back so the edited file does not carry into later
            // tests.
            TheGame.Plugin.Config.Save();
        }
    }

    [Fact]
    public void A_failed_reload_is_caught()
    {
        TheGame.Start();
        FileStream locked = null;
        // Retries until an exclusive handle on the cfg file is taken, so any read of it fails with
        // IOException.
        SpinWait.SpinUntil(() => { try { locked = new FileStream(TheGame.ConfigFile, FileMode.Open, FileAccess.ReadWrite, FileShare.None); } catch (IOException) { } return locked != null; }, TimeSpan.FromSeconds(10));
        using FileStream _ = locked;
        Assert.Throws<IOException>(() => TheGame.Plugin.Config.Reload());
        // The change handler is invoked by reflection as the watcher would call it; the test fails
        // if the IOException from the locked file escapes.
        AccessTools.Method(typeof(Culinary_HorizonsPlugin), "ReadConfigValues")
            .Invoke(TheGame.Plugin, new object[] { null, new FileSystemEventArgs(WatcherChangeTypes.Changed, TheGame.ConfigPath, TheGame.ModGUID + ".cfg") });
    }

    [Fact]
    public void Master_logging_toggle_overrides_the_per_file_toggles()
    {
        TheGame.Start();
        try
        {
            Logging("CookingStationSlidePatch.cs Logs").Value = true;
            // A per-file switch alone enables nothing; once the master is on, only categories
            // whose own switch is on are enabled.
            Assert.False(IsLogEnabled(LogCategory.CookingStationSlide));
            Logging("Enable Log Output").Value = true;
            Assert.True(IsLogEnabled(LogCategory.CookingStationSlide));
            Assert.False(IsLogEnabled(LogCategory.Plugin));
        }
        finally
        {
            Logging("Enable Log Output").Value = false;
            Logging("CookingStationSlidePatch.cs Logs").Value = false;
        }
    }

    [Fact]
    public void Generated_configs_are_off_by_default_so_pieces_bind_no_entries()
    {
        TheGame.Start();
        Assert.False(PieceManager.BuildPiece.ConfigurationEnabled);
        Assert.DoesNotContain(TheGame.Plugin.Config, e => e.Key.Section == "spicetable");
    }
}
