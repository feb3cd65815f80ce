using Garmerel.Native.Crossplatform;
using UnityEngine;

/// <summary>
/// Opens the support page of the game server (static address from the canvas), telling it who
/// asks: unique id, player id, version and platform.
/// </summary>
public static class PFSupportHelper
{
	public static void OpenSupportWebView()
	{
		string url = Main.staticUrl.TrimEnd('/') + "/support"
		             + "?uid=" + Escape(SharedPrefs.UniqueId)
		             + "&id=" + Main.Instance.player.id
		             + "&version=" + Escape(DeviceInfo.BundleVersion)
		             + "&platform=" + DeviceInfo.Platform;
		Application.OpenURL(url);
	}

	private static string Escape(string value)
	{
		return System.Uri.EscapeDataString(value ?? string.Empty);
	}
}
