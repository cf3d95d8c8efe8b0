/*
 * Keeps the name of the chosen backdrop in mod settings and resolves it to a texture held in a
 * static field. Any radio-button change in the settings window reloads that texture. Two Harmony
 * patches are applied at startup. The first skips the world draw layers while the world background
 * is showing. The second, on the first world update where the world skybox camera exists, makes
 * that camera clear to black and attaches a renderer that draws the current texture full-screen
 * after the camera renders. With "None", or a name that cannot be found, the texture stays null
 * and only the black clear shows.
 */
using System.Collections.Generic;
using HarmonyLib;
using RimWorld;
using RimWorld.Planet;
using UnityEngine;
using Verse;

namespace CalsaRa
{
    // =========================================================================
    // SETTINGS
    // =========================================================================
    public class NoPlanetBGSettings : ModSettings
    {
        // "None" = zwart, anders = naam van de background texture
        public string selectedBackground = "None";

        public override void ExposeData()
        {
            // Saves and loads under the key "selectedBackground". When the key is absent, the
            // value becomes "None", so black is the default.
            Scribe_Values.Look(ref selectedBackground, "selectedBackground", "None");
            base.ExposeData();
        }
    }

    // =========================================================================
    // MOD CLASS
    // =========================================================================
    public class NoPlanetBGMod : Mod
    {
        /// <summary>
        /// Static so BackgroundManager can read the selection without a mod instance. It is
        /// assigned once, in the constructor.
        /// </summary>
        public static NoPlanetBGSettings Settings;

        public NoPlanetBGMod(ModContentPack content) : base(content)
        {
            Settings = GetSettings<NoPlanetBGSettings>();
        }

        public override string SettingsCategory() => "Lanrirel's No Planet Background";

        /// <summary>
        /// A radio button returns true when clicked. Each click stores the name and reloads the
        /// texture at once, so the backdrop changes without a restart.
        /// </summary>
        public override void DoSettingsWindowContents(Rect inRect)
        {
            var list = new Listing_Standard();
            list.Begin(inRect);

            list.Label("Map background:");
            list.Gap(6f);

            // Optie 1: zwart
            if (list.RadioButton("None (black background)", Settings.selectedBackground == "None"))
            {
                Settings.selectedBackground = "None";
                BackgroundManager.ReloadBackground();
            }

            list.Gap(4f);

            // Optie 2+ : custom textures
            foreach (string bgName in BackgroundManager.AvailableBackgrounds)
            {
                // Texture names serve as both labels and stored values. If a saved name no longer
                // exists, no button is marked and ReloadBackground logs a warning and leaves the
                // texture null.
                if (list.RadioButton(bgName, Settings.selectedBackground == bgName))
                {
                    Settings.selectedBackground = bgName;
                    BackgroundManager.ReloadBackground();
                }
                list.Gap(4f);
            }

            list.End();
            Settings.Write();
        }
    }

    // =========================================================================
    // BACKGROUND MANAGER
    // Laadt alle beschikbare backgrounds uit de Backgrounds map
    // =========================================================================
    [StaticConstructorOnStartup]
    public static class BackgroundManager
    {
        /// <summary>
        /// Filled once by the static constructor, in the order ContentFinder returns the textures.
        /// </summary>
        public static List<string> AvailableBackgrounds = new List<string>();
        public static Texture2D CurrentTexture = null;

        static BackgroundManager()
        {
            // Alle textures in de Backgrounds map vinden
            foreach (Texture2D tex in ContentFinder<Texture2D>.GetAllInFolder("Backgrounds"))
            {
                AvailableBackgrounds.Add(tex.name);
                Log.Message($"[NoPlanetBG] Background found: {tex.name}");
            }
            ReloadBackground();
        }

        public static void ReloadBackground()
        {
            // The null-conditional falls back to "None" if Settings has not been assigned yet.
            string selected = NoPlanetBGMod.Settings?.selectedBackground ?? "None";
            if (selected == "None")
            {
                CurrentTexture = null;
                return;
            }
            // The false argument turns off ContentFinder's own failure report, so the warning
            // below is the only message.
            CurrentTexture = ContentFinder<Texture2D>.Get($"Backgrounds/{selected}", false);
            if (CurrentTexture == null)
                Log.Warning($"[NoPlanetBG] Background texture not found: {selected}");
        }
    }

    // =========================================================================
    // CAMERA COMPONENT
    // Rendert de custom background via Unity's GL
    // =========================================================================
    public class BackgroundRenderer : MonoBehaviour
    {
        Material _mat;
        Camera _myCam;

        void Start()
        {
            // Created in Start, so frames rendered before Start runs are skipped by the null check
            // on _mat.
            _mat = new Material(Shader.Find("UI/Default"));
            _myCam = GetComponent<Camera>();
        }

        /// <summary>
        /// Runs for every camera that renders while this object is active. Comparing against the
        /// camera this component sits on limits drawing to the world skybox camera.
        /// </summary>
        void OnRenderObject()
        {
            // Alleen bij de camera die wij beheren
            if (Camera.current != _myCam) return;
            if (!WorldRendererUtility.WorldBackgroundNow) return;
            if (BackgroundManager.CurrentTexture == null) return;
            if (_mat == null) return;

            _mat.mainTexture = BackgroundManager.CurrentTexture;
            _mat.SetPass(0);

            GL.PushMatrix();
            // The orthographic projection maps 0..1 to the whole viewport. The quad from (0,0) to
            // (1,1) with texture coordinates 0..1 therefore stretches the entire image over the
            // screen, whatever its aspect ratio.
            GL.LoadOrtho();
            GL.Begin(GL.QUADS);
            GL.TexCoord2(0, 0); GL.Vertex3(0, 0, 0.1f);
            GL.TexCoord2(1, 0); GL.Vertex3(1, 0, 0.1f);
            GL.TexCoord2(1, 1); GL.Vertex3(1, 1, 0.1f);
            GL.TexCoord2(0, 1); GL.Vertex3(0, 1, 0.1f);
            GL.End();
            GL.PopMatrix();
        }
    }

    // =========================================================================
    // STATIC CONSTRUCTOR: harmony setup
    // =========================================================================
    [StaticConstructorOnStartup]
    public static class NoPlanetBGHarmony
    {
        static NoPlanetBGHarmony()
        {
            // Applies every HarmonyPatch class in this assembly, which here are the two patch
            // classes below.
            var harmony = new Harmony("lanrirel.noplanetbackground");
            harmony.PatchAll();
            Log.Message("[NoPlanetBG] Patches applied successfully.");
        }
    }

    // =========================================================================
    // PATCH 1: WorldDrawLayerBase.Render
    // De globe niet tekenen als de wereld achtergrond actief is
    // =========================================================================
    [HarmonyPatch(typeof(WorldDrawLayerBase), nameof(WorldDrawLayerBase.Render))]
    public static class Patch_WorldLayers_Render
    {
        /// <summary>
        /// Returning false skips the original Render of each world layer for as long as
        /// WorldBackgroundNow is true.
        /// </summary>
        public static bool Prefix()
        {
            if (WorldRendererUtility.WorldBackgroundNow)
                return false; // Sla globe layers over
            return true;
        }
    }

    // =========================================================================
    // PATCH 2: World.WorldUpdate  
    // De BackgroundRenderer toevoegen aan de wereld camera GameObject
    // =========================================================================
    [HarmonyPatch(typeof(World), nameof(World.WorldUpdate))]
    public static class Patch_SetupBackground
    {
        /// <summary>
        /// Stays false while the camera is null, so setup is retried on the next world update. Once
        /// set, the component is never added again.
        /// </summary>
        private static bool _initialized = false;

        public static void Prefix()
        {
            if (_initialized) return;

            var camera = WorldCameraManager.WorldSkyboxCamera;
            if (camera == null) return;

            // A solid black clear is what remains visible when CurrentTexture is null.
            camera.clearFlags = CameraClearFlags.SolidColor;
            camera.backgroundColor = Color.black;
            camera.gameObject.AddComponent<BackgroundRenderer>();

            _initialized = true;
            Log.Message("[NoPlanetBG] BackgroundRenderer initialized.");
        }
    }
}
