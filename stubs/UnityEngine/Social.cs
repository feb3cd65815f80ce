// Stand-in for UnityEngine.Social and UnityEngine.SocialPlatforms (Unity engine): the active social
// platform (settable, as in Unity). The default one has no signed-in user: Authenticate and
// ReportProgress answer false.
using System;

namespace UnityEngine.SocialPlatforms
{
	/// <summary>
	/// Social.Active makes a platform on first use whose local user never signs in: Authenticate
	/// and ReportProgress answer false through their callbacks, and the setter can replace it.
	/// </summary>
	public interface ILocalUser
	{
		void Authenticate(Action<bool> callback);
		bool authenticated { get; }
		string userName { get; }
		string id { get; }
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
	}

	internal sealed class SignedOutPlatform : ISocialPlatform, ILocalUser
	{
		public ILocalUser localUser => this;
		public void ReportProgress(string achievementID, double progress, Action<bool> callback) => callback?.Invoke(false);
		public void Authenticate(Action<bool> callback) => callback?.Invoke(false);
		public bool authenticated => false;
		public string userName => string.Empty;
		public string id => "0";
	}
}

namespace UnityEngine
{
	using UnityEngine.SocialPlatforms;

	public static class Social
	{
		private static ISocialPlatform s_Active;

		public static ISocialPlatform Active
		{
			get { return s_Active ?? (s_Active = new SignedOutPlatform()); }
			set { s_Active = value; }
		}

		public static ILocalUser localUser => Active.localUser;

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) =>
			Active.ReportProgress(achievementID, progress, callback);
	}
}
