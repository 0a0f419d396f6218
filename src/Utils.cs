/*
 * Helpers for asset bundles. One reads an embedded resource into bytes and loads a bundle from
 * those bytes; an extension loads a named asset and flags it to survive unused-asset cleanup.
 */
using System.Reflection;
using System;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using UnityEngine;
using Unity;
using Unity.Netcode;
using Object = UnityEngine.Object;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Audio;
using GameNetcodeStuff;
using System.Reflection.Emit;


namespace Additional.Utils
{
    public class BundleUtilities
    {
        public static byte[] GetResourceBytes(string filename, Assembly assembly)
        {
            string[] Names = assembly.GetManifestResourceNames();
            for (int i = 0; i < Names.Length; i++)
            {
                // Names are matched by substring, and the first resource name that contains
                // filename wins.
                if (Names[i].Contains(filename))
                {
                    using Stream resource = assembly.GetManifestResourceStream(Names[i]);
                    {
                        if (resource == null)
                        {
                            return null;
                        }
                        var ba = new byte[resource.Length];
                        resource.Read(ba, 0, ba.Length);
                        return ba;
                    }
                }
            }
            return null;
        }
        public static AssetBundle LoadBundleFromInternalAssembly(string filename, Assembly assembly)
        {
            // Passes on whatever GetResourceBytes returns, including null when no resource
            // matches.
            return AssetBundle.LoadFromMemory(GetResourceBytes(filename, assembly));
        }
    }
    public static class AssetBundleExtension
    {
        public static T LoadPersistentAsset<T>(this AssetBundle bundle, string name) where T : Object
        {
            var asset = bundle.LoadAsset(name);
            if (asset != null)
            {
                // DontUnloadUnusedAsset keeps the asset through Resources.UnloadUnusedAssets; the
                // cast throws if the asset is not a T.
                asset.hideFlags = HideFlags.DontUnloadUnusedAsset;
                return (T)asset;
            }
            return null;
        }
    }
}
