/*
 * Checks the two mods by running the example program and matching its console output. Many tests
 * make two or more runs in sequence: an early run clicks a background in the settings window, and
 * a later run reads that choice back from the per-instance config folder. Run puts the texture
 * pack ahead of the mod folders, so its textures are listed first.
 */
using System.Diagnostics;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// Each run is the example program in a process of its own, since static constructors and Harmony
/// patches last for a process, with its own settings folder and a texture pack beside the mods.
/// </summary>
public class JobTests
{
    /// <summary>
    /// Walks up from the build output to the folder holding Mods.slnx, where the mod folders live.
    /// </summary>
    static readonly string Root = FindRoot(AppContext.BaseDirectory);
    const string CalsaRa = "001_CalsaRa";
    const string Orbit = "002_OrbitBlackBackground";
    /// <summary>
    /// Expands to "001_CalsaRa settings 001_CalsaRa": load the mod, then open its settings window.
    /// </summary>
    const string Window = CalsaRa + " settings " + CalsaRa;
    /// <summary>
    /// The stub camera's print for a skybox camera cleared to Color.black, in the record struct's
    /// ToString form.
    /// </summary>
    const string BlackClear = "camera WorldSkybox: clear SolidColor Color { r = 0, g = 0, b = 0, a = 1 }";
    /// <summary>
    /// Requires the Nebula ortho quad to sit between the skybox camera's clear and the main
    /// camera's line, so it was drawn during the skybox render.
    /// </summary>
    static readonly string SkyboxQuad = Regex.Escape(BlackClear) + @"\nGL ortho quad .* texture Nebula\ncamera Main";
    /// <summary>
    /// xUnit builds a new instance per test, so each test starts with empty settings and a fresh
    /// pack.
    /// </summary>
    readonly string config = Directory.CreateTempSubdirectory().FullName;
    readonly string pack = Directory.CreateTempSubdirectory().FullName;
    readonly string nebula;

    public JobTests()
    {
        nebula = Path.Combine(Directory.CreateDirectory(Path.Combine(pack, "Textures", "Backgrounds")).FullName, "Nebula.png");
        // Blank.png copied under a second name; since the pack loads before the mod, Nebula is
        // listed before Blank.
        File.Copy(Path.Combine(Root, CalsaRa, "Textures", "Backgrounds", "Blank.png"), nebula);
    }

    static string FindRoot(string dir) => File.Exists(Path.Combine(dir, "Mods.slnx")) ? dir : FindRoot(Path.GetDirectoryName(dir));

    /// <summary>Runs the example on the texture pack and the mod folders and steps of the line.</summary>
    string Run(string line)
    {
        var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, WorkingDirectory = Root };
        foreach (string arg in new[] { Path.Combine(AppContext.BaseDirectory, "Example.dll"), "--config", config, pack })
            start.ArgumentList.Add(arg);
        // Quoted words stay one argument with quotes trimmed, so "click \"None (black
        // background)\"" gives two arguments.
        foreach (Match arg in Regex.Matches(line, "\"[^\"]*\"|\\S+"))
            start.ArgumentList.Add(arg.Value.Trim('"'));
        using Process process = Process.Start(start);
        // Reads all output before waiting, so a full pipe cannot stall the child process.
        string output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        Assert.Equal(0, process.ExitCode);
        return output;
    }

    static int Count(string output, string text) => Regex.Matches(output, Regex.Escape(text)).Count;

    [Fact]
    public void CalsaRaStartupListsBackgroundsAndAppliesPatches()
    {
        string output = Run(CalsaRa);
        Assert.Contains("[NoPlanetBG] Background found: Nebula\n", output);
        Assert.Contains("[NoPlanetBG] Background found: Blank\n", output);
        Assert.Contains("[NoPlanetBG] Patches applied successfully.", output);
    }

    [Fact]
    public void SettingsClickIsStoredAndMarkedAfterRestart()
    {
        // The second run is a new process, so the Nebula mark can only come from the saved
        // settings file.
        Assert.Matches(SkyboxQuad, Run(Window + " click Nebula skybox background on frame"));
        string output = Run(Window);
        Assert.Contains("== Lanrirel's No Planet Background\nMap background:\n( ) None (black background)\n(*) Nebula\n( ) Blank\n", output);
    }

    [Fact]
    public void WorldBackgroundDrawsSavedTextureOnSkyboxCameraOnly()
    {
        Run(Window + " click Nebula");
        string output = Run(CalsaRa + " skybox background on frame");
        Assert.Matches(SkyboxQuad, output);
        Assert.Equal(1, Count(output, "GL "));
        Assert.DoesNotContain("layer ", output);
    }

    [Fact]
    public void MissingOrNoneBackgroundShowsOnlyTheBlackClear()
    {
        Run(Window + " click Nebula");
        string none = Run(Window + " click \"None (black background)\" skybox background on frame");
        // With None chosen, the skybox gets only the black clear and no quad, while the main
        // camera keeps its default Skybox clear and an all-zero color.
        Assert.EndsWith("(*) None (black background)\n( ) Nebula\n( ) Blank\n[NoPlanetBG] BackgroundRenderer initialized.\n" + BlackClear + "\ncamera Main: clear Skybox Color { r = 0, g = 0, b = 0, a = 0 }\n", none);

        Run(Window + " click Nebula");
        // The saved choice now names a texture that is gone: a warning, no marked row, and still a
        // black clear.
        File.Delete(nebula);
        string missing = Run(Window + " skybox background on frame");
        Assert.Contains("Warning: [NoPlanetBG] Background texture not found: Nebula", missing);
        Assert.DoesNotContain("(*)", missing);
        Assert.Contains(BlackClear, missing);
        Assert.DoesNotContain("GL ", missing);
    }

    [Fact]
    public void SkyboxSetupWaitsForTheCameraAndRunsOnce()
    {
        // The first frame has no skybox camera yet; two later frames give two black clears but
        // only one initialization.
        string output = Run(CalsaRa + " background on frame skybox frame frame");
        Assert.Equal(1, Count(output, "[NoPlanetBG] BackgroundRenderer initialized."));
        Assert.Equal(2, Count(output, BlackClear));
    }

    [Fact]
    public void BackgroundOffDrawsLayersAndNoQuad()
    {
        Run(Window + " click Nebula");
        string output = Run(CalsaRa + " skybox background off frame");
        // All three layers draw when the world background is off.
        Assert.Equal(3, Count(output, " drawn"));
        Assert.DoesNotContain("GL ", output);
    }

    [Fact]
    public void OrbitStartupAppliesPatches()
    {
        Assert.Contains("[OrbitBlackBackground] Loaded OK.", Run(Orbit));
    }

    [Fact]
    public void OrbitHidesStarsSunAndWorldLayersOnSpaceMap()
    {
        string output = Run(Orbit + " map space frame");
        Assert.DoesNotContain("layer ", output);
    }

    [Fact]
    public void OrbitKeepsLayersOnPlanetMapAndWithNoMap()
    {
        string output = Run(Orbit + " map planet frame map none frame");
        foreach (string layer in new[] { "WorldDrawLayer", "GlobalDrawLayer_Stars", "GlobalDrawLayer_Sun" })
            Assert.Equal(2, Count(output, $"layer {layer} drawn"));
    }
}
