/*
 * Checks that starting the shared game leaves a plug-in instance, a Harmony patch on
 * FejdStartup.Update owned by its GUID, and its config file.
 */
using HarmonyLib;
using Xunit;

namespace Culinary_Horizons.Tests;

public class PluginLoadTests
{
    [Fact]
    public void Awake_runs_through_to_PatchAll()
    {
        TheGame.Start();

        Assert.NotNull(TheGame.Plugin);
        Patches patches = Harmony.GetPatchInfo(AccessTools.Method(typeof(FejdStartup), "Update"));
        Assert.Contains(TheGame.ModGUID, patches.Owners);
        Assert.True(File.Exists(TheGame.ConfigFile));
    }
}
