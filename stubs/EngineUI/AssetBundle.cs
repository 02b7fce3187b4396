// Stand-in for the Unity engine's AssetBundle (not the real engine): a zip of named entries (see README):
// plain entries load as TextAssets, "<name>.prefab" entries as prefab templates.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        readonly Dictionary<string, byte[]> entries;
        readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        readonly Dictionary<(Type, string), Object> assets = new Dictionary<(Type, string), Object>();

        AssetBundle(Dictionary<string, byte[]> entries)
        {
            this.entries = entries;
            name = "Memory";
        }

        // The bundle in these bytes, or null (with an error) when they are not one.
        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            var entries = new Dictionary<string, byte[]>();
            try
            {
                using (var zip = new ZipArchive(new MemoryStream(binary ?? new byte[0]), ZipArchiveMode.Read))
                {
                    foreach (ZipArchiveEntry e in zip.Entries)
                    {
                        if (e.FullName.EndsWith("/")) continue;
                        using (Stream s = e.Open())
                        {
                            var ms = new MemoryStream();
                            s.CopyTo(ms);
                            entries[e.FullName] = ms.ToArray();
                        }
                    }
                }
            }
            catch (Exception)
            {
                entries.Clear();
            }
            if (entries.Count == 0)
            {
                Debug.LogError("Failed to read data for the AssetBundle 'Memory'.");
                return null;
            }
            return new AssetBundle(entries);
        }

        public bool Contains(string name) => !destroyed && (entries.ContainsKey(name) || entries.ContainsKey(name + ".prefab"));

        // A GameObject template for "<name>.prefab" (kept under an inactive holder), a TextAsset for a plain
        // entry, null otherwise. The same object is returned each time.
        public Object LoadAsset(string name)
        {
            if (destroyed)
            {
                Debug.LogError("The AssetBundle has been unloaded.");
                return null;
            }
            string key = entries.ContainsKey(name + ".prefab") ? name + ".prefab" : entries.ContainsKey(name) ? name : null;
            if (key == null) return null;
            if (loaded.TryGetValue(key, out Object done) && done != null) return done;
            Object o;
            if (key.EndsWith(".prefab"))
            {
                o = PrefabLoader.Load(Encoding.UTF8.GetString(entries[key]), key, Asset);
                if (o == null) return null;
            }
            else
            {
                o = new TextAsset(Path.GetFileNameWithoutExtension(key), entries[key]);
            }
            loaded[key] = o;
            return o;
        }

        // A blank asset of that type named by the prefab data; one per type and name in a bundle.
        Object Asset(Type type, string assetName)
        {
            if (!assets.TryGetValue((type, assetName), out Object a) || a == null)
            {
                a = (Object)Activator.CreateInstance(type, true);
                a.name = assetName;
                assets[(type, assetName)] = a;
            }
            return a;
        }

        // Unload(true) also destroys the objects loaded from the bundle (templates and assets).
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
            {
                foreach (Object o in loaded.Values) LifeCycle.DestroyNow(o);
                foreach (Object o in assets.Values) LifeCycle.DestroyNow(o);
            }
            loaded.Clear();
            assets.Clear();
            destroyed = true;
        }
    }
}
