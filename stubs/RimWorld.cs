/*
 * Stand-in for the game's RimWorld and RimWorld.Planet namespaces, not the game itself. The
 * members that the mods patch are declared on the type they name and are never inlined, so that
 * Harmony's patches take effect.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace RimWorld
{
    public static class WorldRendererUtility
    {
        public static bool WorldBackgroundNow { get; set; }
    }

    public static class WorldCameraManager
    {
        public static Camera WorldSkyboxCamera { get; set; }
    }
}

namespace RimWorld.Planet
{
    public class World
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void WorldUpdate()
        {
        }
    }

    public class MapParent
    {
    }

    public class SpaceMapParent : MapParent
    {
    }

    public abstract class WorldDrawLayerBase
    {
        public virtual bool Visible => true;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Render() => Console.WriteLine($"layer {GetType().Name} drawn");
    }

    public class WorldDrawLayer : WorldDrawLayerBase
    {
        public override bool Visible { [MethodImpl(MethodImplOptions.NoInlining)] get => true; }
    }

    public class GlobalDrawLayer_Stars : WorldDrawLayerBase
    {
        public override bool Visible { [MethodImpl(MethodImplOptions.NoInlining)] get => true; }
    }

    public class GlobalDrawLayer_Sun : WorldDrawLayerBase
    {
        public override bool Visible { [MethodImpl(MethodImplOptions.NoInlining)] get => true; }
    }
}
