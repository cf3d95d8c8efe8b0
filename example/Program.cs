/*
 * Plays the game's part for the mods, on the stand-in in stubs/, and prints what the game would
 * show. It loads each mod folder's Assemblies/*.dll, constructs the Mod subclasses, runs the
 * [StaticConstructorOnStartup] classes, then runs the steps in order.
 * Usage and steps: README.md.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using RimWorld;
using RimWorld.Planet;
using UnityEngine;
using Verse;

// Optional leading "--config <folder>" pair; it has to be set before any Mod is constructed,
// because settings file paths are built from Mod.ConfigFolder when GetSettings first runs.
int at = 0;
if (args.Length > 1 && args[0] == "--config")
{
    Mod.ConfigFolder = args[1];
    at = 2;
}
var mods = new Dictionary<string, Mod>();
var assemblies = new List<Assembly>();
// Leading arguments that are existing directories are mod folders; the first one that is not a
// directory starts the steps. For example, in "pack 001_CalsaRa settings 001_CalsaRa", two folders
// load and "settings" begins the steps.
for (; at < args.Length && Directory.Exists(args[at]); at++)
{
    // Made even for folders without Assemblies, since the constructor registers the folder in
    // ModContentPack.Loaded, so a texture-only folder still supplies Textures/ to ContentFinder.
    var pack = new ModContentPack(args[at]);
    string dir = Path.Combine(args[at], "Assemblies");
    foreach (string dll in Directory.Exists(dir) ? Directory.GetFiles(dir, "*.dll") : [])
    {
        Assembly assembly = Assembly.LoadFrom(dll);
        assemblies.Add(assembly);
        // Keyed by folder name so the "settings" step can name the mod; a second Mod subclass in
        // the same folder replaces the first.
        foreach (Type type in assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(Mod)) && !t.IsAbstract))
            mods[new DirectoryInfo(args[at]).Name] = (Mod)Activator.CreateInstance(type, pack);
    }
}
// Runs only after every assembly is loaded, so these constructors see all loaded mods.
foreach (Type type in assemblies.SelectMany(a => a.GetTypes()).Where(t => t.IsDefined(typeof(StaticConstructorOnStartupAttribute))))
    RuntimeHelpers.RunClassConstructor(type.TypeHandle);

var world = new World();
WorldDrawLayerBase[] layers = { new WorldDrawLayer(), new GlobalDrawLayer_Stars(), new GlobalDrawLayer_Sun() };
Camera mainCamera = new GameObject("Main").AddComponent<Camera>();
Mod window = null;
for (; at < args.Length; at++)
{
    switch (args[at])
    {
        case "settings":
            // The chosen mod is remembered in window so later "click" steps redraw the same
            // settings.
            DrawWindow(window = mods[args[++at]]);
            break;
        case "click":
            // The first draw sees the click, because RadioButton returns true for this label, and
            // lets the mod act on it; the second draw shows the resulting marks.
            Listing_Standard.Clicked = args[++at];
            DrawWindow(window);
            Listing_Standard.Clicked = null;
            DrawWindow(window);
            break;
        case "skybox":
            WorldCameraManager.WorldSkyboxCamera = new GameObject("WorldSkybox").AddComponent<Camera>();
            break;
        case "map":
            string map = args[++at];
            // "none" clears the map, "space" gives a SpaceMapParent, and any other word gives a
            // plain MapParent.
            Find.CurrentMap = map == "none" ? null : new Map { Parent = map == "space" ? new SpaceMapParent() : new MapParent() };
            break;
        case "background":
            WorldRendererUtility.WorldBackgroundNow = args[++at] == "on";
            break;
        case "frame":
            // Frame order: world update, then each visible layer, then the skybox camera if one
            // exists, then the main camera.
            world.WorldUpdate();
            foreach (WorldDrawLayerBase layer in layers.Where(l => l.Visible))
                layer.Render();
            WorldCameraManager.WorldSkyboxCamera?.Render();
            mainCamera.Render();
            break;
        default:
            Console.WriteLine($"Unknown step: {args[at]}");
            // Exit code 1 makes the test harness fail the run.
            return 1;
    }
}
return 0;

static void DrawWindow(Mod mod)
{
    Console.WriteLine($"== {mod.SettingsCategory()}");
    mod.DoSettingsWindowContents(new Rect());
}
