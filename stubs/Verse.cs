/*
 * Stand-in for the game's Verse namespace, not the game itself: only the members the two mods
 * call, plus what the example program needs to play the game's part. Settings are kept in one XML
 * file per mod in ConfigFolder; textures are the image files in the loaded mods' Textures/.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using RimWorld.Planet;
using UnityEngine;

namespace Verse
{
    [AttributeUsage(AttributeTargets.Class)]
    public class StaticConstructorOnStartupAttribute : Attribute
    {
    }

    public static class Log
    {
        public static void Message(string text) => Console.WriteLine(text);

        public static void Warning(string text) => Console.WriteLine("Warning: " + text);
    }

    public class ModContentPack
    {
        /// <summary>Every mod the host has loaded, in load order.</summary>
        public static readonly List<ModContentPack> Loaded = new List<ModContentPack>();
        public readonly string RootDir;

        public ModContentPack(string rootDir)
        {
            RootDir = rootDir;
            Loaded.Add(this);
        }
    }

    public abstract class Mod
    {
        /// <summary>The folder of the settings files; the host may point it elsewhere.</summary>
        public static string ConfigFolder = "Config";
        private ModSettings settings;

        public Mod(ModContentPack content)
        {
        }

        public T GetSettings<T>() where T : ModSettings, new()
        {
            if (settings == null)
            {
                settings = new T { FilePath = Path.Combine(ConfigFolder, $"Mod_{GetType().Name}_{typeof(T).Name}.xml") };
                settings.Scribe(false);
            }
            return (T)settings;
        }

        public virtual string SettingsCategory() => "";

        public virtual void DoSettingsWindowContents(Rect inRect)
        {
        }
    }

    public abstract class ModSettings
    {
        internal string FilePath;

        public virtual void ExposeData()
        {
        }

        public void Write() => Scribe(true);

        /// <summary>Runs ExposeData to save the values into the file, or to load them from it.</summary>
        internal void Scribe(bool saving)
        {
            Scribe_Values.Saving = saving;
            Scribe_Values.Node = !saving && File.Exists(FilePath) ? XElement.Load(FilePath) : new XElement("SettingsBlock");
            ExposeData();
            if (saving)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
                Scribe_Values.Node.Save(FilePath);
            }
        }
    }

    public static class Scribe_Values
    {
        internal static XElement Node;
        internal static bool Saving;

        public static void Look<T>(ref T value, string label, T defaultValue = default)
        {
            if (Saving)
            {
                Node.Add(new XElement(label, value));
                return;
            }
            XElement saved = Node.Element(label);
            value = saved == null ? defaultValue : (T)Convert.ChangeType(saved.Value, typeof(T));
        }
    }

    /// <summary>Prints its rows; a radio button reports a click only for the label the host clicks.</summary>
    public class Listing_Standard
    {
        public static string Clicked;

        public void Begin(Rect rect)
        {
        }

        public void Label(string label) => Console.WriteLine(label);

        public void Gap(float height = 12f)
        {
        }

        public bool RadioButton(string label, bool active)
        {
            Console.WriteLine($"{(active ? "(*)" : "( )")} {label}");
            return label == Clicked;
        }

        public void End()
        {
        }
    }

    public static class ContentFinder<T> where T : Texture2D, new()
    {
        static readonly string[] ImageExtensions = { ".png", ".jpg", ".jpeg" };

        public static IEnumerable<T> GetAllInFolder(string folder) =>
            ModContentPack.Loaded.Select(mod => Path.Combine(mod.RootDir, "Textures", folder)).Where(Directory.Exists)
                .SelectMany(dir => Directory.GetFiles(dir).OrderBy(file => file, StringComparer.Ordinal))
                .Where(file => ImageExtensions.Contains(Path.GetExtension(file).ToLowerInvariant()))
                .Select(file => new T { name = Path.GetFileNameWithoutExtension(file) });

        public static T Get(string itemPath, bool reportFailure = true)
        {
            T found = GetAllInFolder(Path.GetDirectoryName(itemPath)).FirstOrDefault(tex => tex.name == Path.GetFileName(itemPath));
            if (found == null && reportFailure)
                Log.Warning($"Could not load {typeof(T).Name} at {itemPath}");
            return found;
        }
    }

    public static class Find
    {
        public static Map CurrentMap { get; set; }
    }

    public class Map
    {
        public MapParent Parent { get; set; }
    }
}
