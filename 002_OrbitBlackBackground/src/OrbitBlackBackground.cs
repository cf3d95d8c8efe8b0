/*
 * Forces the stars, sun and world draw-layer visibility getters to report false while the current
 * map's parent is a SpaceMapParent. A startup static constructor applies the patches, and each
 * postfix runs the same map check.
 */
using HarmonyLib;
using RimWorld.Planet;
using Verse;

namespace OrbitBlackBackground
{
    [StaticConstructorOnStartup]
    public static class OrbitBlackBackgroundMod
    {
        static OrbitBlackBackgroundMod()
        {
            var harmony = new Harmony("examplemodder.orbitblackbackground");
            // PatchAll finds the HarmonyPatch classes in this assembly, so without this call none
            // of the postfixes take effect.
            harmony.PatchAll();
            Log.Message("[OrbitBlackBackground] Loaded OK.");
        }

        public static bool IsCurrentMapSpace()
        {
            var map = Find.CurrentMap;
            // With no current map this returns false, so every layer keeps its original
            // visibility.
            return map != null && map.Parent is SpaceMapParent;
        }
    }

    [HarmonyPatch(
        typeof(GlobalDrawLayer_Stars),
        nameof(GlobalDrawLayer_Stars.Visible),
        MethodType.Getter
    )]
    public static class Patch_Stars_Visible
    {
        /// <summary>
        /// Runs after the original getter and only ever overwrites with false, so a layer already
        /// hidden stays hidden.
        /// </summary>
        public static void Postfix(ref bool __result)
        {
            if (OrbitBlackBackgroundMod.IsCurrentMapSpace())
            {
                __result = false;
            }
        }
    }

    [HarmonyPatch(
        typeof(GlobalDrawLayer_Sun),
        nameof(GlobalDrawLayer_Sun.Visible),
        MethodType.Getter
    )]
    public static class Patch_Sun_Visible
    {
        public static void Postfix(ref bool __result)
        {
            if (OrbitBlackBackgroundMod.IsCurrentMapSpace())
            {
                __result = false;
            }
        }
    }

    [HarmonyPatch(
        typeof(WorldDrawLayer),
        nameof(WorldDrawLayer.Visible),
        MethodType.Getter
    )]
    public static class Patch_PlanetLayers_Visible
    {
        public static void Postfix(ref bool __result)
        {
            // Same rule as the stars and sun patches.
            if (OrbitBlackBackgroundMod.IsCurrentMapSpace())
            {
                __result = false;
            }
        }
    }
}
