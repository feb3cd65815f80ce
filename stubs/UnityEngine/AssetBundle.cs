// Stand-in for UnityEngine.AssetBundle and AssetBundleRequest (Unity engine). The stand-in cannot read
// Unity bundle contents: a bundle exists when its bytes (or file) do, and holds no loadable assets, so
// LoadAsset/LoadAssetAsync give null.
using System;
using System.IO;

namespace UnityEngine
{
	public sealed class AssetBundle : Object
	{
		private AssetBundle() { }

		public static AssetBundle LoadFromMemory(byte[] binary) =>
			binary != null && binary.Length > 0 ? new AssetBundle() : null;

		public static AssetBundle LoadFromFile(string path) =>
			File.Exists(path) ? new AssetBundle { name = Path.GetFileName(path) } : null;

		public Object LoadAsset(string name, Type type) => null;

		public AssetBundleRequest LoadAssetAsync(string name, Type type) => new AssetBundleRequest(LoadAsset(name, type));

		public void Unload(bool unloadAllLoadedObjects) => EngineLoop.DestroyNow(this);
	}

	public sealed class AssetBundleRequest : AsyncOperation
	{
		internal AssetBundleRequest(Object asset) : base(op => true) { this.asset = asset; }

		public Object asset { get; }
	}
}
