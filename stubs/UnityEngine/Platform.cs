// Stand-in for Unity's engine: platform services that do nothing here (AndroidJavaClass/AndroidJavaObject, Social/Game Center, immediate-mode GUI with no screen).
using System;

namespace UnityEngine
{
	public class AndroidJavaException : Exception
	{
		public AndroidJavaException(string message) : base(message) { }
	}

	/// <summary>No Java VM: calls do nothing and answer defaults.</summary>
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) { }
		public void CallStatic(string methodName, params object[] args) { }
		public T CallStatic<T>(string methodName, params object[] args) => default(T);
		public T GetStatic<T>(string fieldName) => default(T);
		public void Dispose() { }
	}
	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}

	/// <summary>Social (Game Center / Google Play games): nobody is signed in; authentication fails.</summary>
	public static class Social
	{
		static readonly SocialPlatforms.LocalUser s_user = new SocialPlatforms.LocalUser();
		public static SocialPlatforms.ILocalUser localUser => s_user;
		public static void ShowAchievementsUI() { }
		public static void ShowLeaderboardUI() { }
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) => callback?.Invoke(false);
		public static void ReportScore(long score, string board, Action<bool> callback) => callback?.Invoke(false);
	}

	public enum EventType { MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8, Ignore = 11, Used = 12 }
	/// <summary>The immediate-mode GUI event: no input arrives, so the current event is always Layout.</summary>
	public sealed class Event
	{
		/// <summary>
		/// Unity gives null outside OnGUI; in this stub there is a single event, never null, whose
		/// type stays Layout unless a caller sets it.
		/// </summary>
		public static Event current { get; } = new Event();
		public EventType type { get; set; } = EventType.Layout;
		public int clickCount { get; set; }
	}

	/// <summary>Immediate-mode GUI with no screen: controls draw nothing and are never clicked.</summary>
	public static class GUI
	{
		public static Color color { get; set; } = Color.white;
		public static void Label(Rect position, string text) { }
		public static bool Button(Rect position, string text) => false;
	}
	public static class GUILayout
	{
		public static bool Button(string text, params object[] options) => false;
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
		string userName { get; }
		string id { get; }
	}
	public interface ILocalUser : IUserProfile
	{
		void Authenticate(Action<bool> callback);
		bool authenticated { get; }
	}
	/// <summary>The local player of a platform that isn't there: authentication answers false.</summary>
	public sealed class LocalUser : ILocalUser
	{
		public void Authenticate(Action<bool> callback) => callback?.Invoke(false);
		public bool authenticated => false;
		public string userName => "";
		public string id => "";
	}
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
	public class GameCenterPlatform
	{
		public static void ResetAllAchievements(Action<bool> callback) => callback?.Invoke(false);
	}
}

namespace UnityEngine.UI
{
	/// <summary>Unity's uGUI: src/ only names the namespace (it lays out with NGUI).</summary>
	public static class LayoutUtility { }
}
