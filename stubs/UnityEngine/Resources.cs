// Stand-in for Unity's engine: Resources (text assets from the Resources folder that ships with the game; placeholders for prefabs and art that don't ship), TextAsset, AssetBundle.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] m_bytes;
		public TextAsset() : this("") { }
		public TextAsset(string text) { m_bytes = Encoding.UTF8.GetBytes(text ?? ""); }
		internal TextAsset(byte[] bytes) { m_bytes = bytes ?? new byte[0]; }
		public string text
		{
			get
			{
				var b = m_bytes;
				if (b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF) return Encoding.UTF8.GetString(b, 3, b.Length - 3);
				return Encoding.UTF8.GetString(b);
			}
		}
		public byte[] bytes => m_bytes;
		public override string ToString() => text;
	}

	/// <summary>
	/// Loads from the folders in <see cref="Roots"/>: a file "path", "path.txt", "path.bytes" or "path.json" is a TextAsset;
	/// a file "path.wav" is an AudioClip (untyped or AudioClip loads).
	/// With no file: a GameObject (or untyped) load gives a placeholder GameObject named after the last part of the path
	/// (a "Name_uiwindow" one carries the NameCtl and NameView scripts); a Texture/Sprite/Material/... load gives a blank one
	/// of that type; a TextAsset load gives null. A folder that ships empty (only a dot file such as .gitkeep) says that none
	/// of its assets ship: loads from it give null, as Unity's do for a missing asset (callers that probe a numbered series
	/// stop there). Loaded assets are cached by path and type until UnloadAsset.
	/// </summary>
	public static class Resources
	{
		static List<string> s_roots;
		/// <summary>The Resources folders searched in order. Default: "Resources" beside the executing program, then
		/// "Resources" beside the first folder holding Game.csproj found walking up from AppContext.BaseDirectory.</summary>
		public static List<string> Roots
		{
			get
			{
				if (s_roots == null)
				{
					s_roots = new List<string> { Path.Combine(AppContext.BaseDirectory, "Resources") };
					for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
						if (File.Exists(Path.Combine(d.FullName, "Game.csproj"))) { s_roots.Add(Path.Combine(d.FullName, "Resources")); break; }
				}
				return s_roots;
			}
			set => s_roots = value;
		}

		static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();
		internal static void ClearCache() { lock (s_cache) s_cache.Clear(); }
		static readonly string[] s_text_ext = { "", ".txt", ".bytes", ".json", ".xml", ".csv" };

		/// <summary>The file behind a path, or null.</summary>
		internal static string FindFile(string path)
		{
			if (string.IsNullOrEmpty(path)) return null;
			foreach (var root in Roots)
				foreach (var ext in s_text_ext)
				{
					string f = Path.Combine(root, path + ext);
					if (File.Exists(f)) return f;
				}
			return null;
		}

		public static Object Load(string path) => Load(path, typeof(Object));
		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (path == null) return null;
			Type type = systemTypeInstance ?? typeof(Object);
			string key = path + "|" + type.FullName;
			lock (s_cache) if (s_cache.TryGetValue(key, out var cached) && cached) return cached;
			Object result = LoadNew(path, type);
			if (result != null) lock (s_cache) s_cache[key] = result;
			return result;
		}

		static Object LoadNew(string path, Type type)
		{
			string name = path.Substring(path.LastIndexOf('/') + 1);
			string file = FindFile(path);
			if (file != null && (type == typeof(Object) || type.IsAssignableFrom(typeof(TextAsset))))
				return new TextAsset(File.ReadAllBytes(file)) { name = name };
			if (type == typeof(Object) || type == typeof(AudioClip))
			{
				string wav = FindAudio(path);
				if (wav != null) return LoadWav(wav, name);
			}
			if (type == typeof(TextAsset) || IsEmptyFolder(path)) return null;
			// Unity answers null for a path with no asset; this stub makes a placeholder
			// GameObject, shaped by a ".prefab" layout when one ships beside the path.
			if (type == typeof(Object) || type == typeof(GameObject)) return WithLayout(MakePlaceholder(name), path);
			if (typeof(Component).IsAssignableFrom(type))
			{
				return MakePlaceholder(name).GetComponent(type);
			}
			if (!type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
			{
				var o = (Object)Activator.CreateInstance(type);
				o.name = name;
				return o;
			}
			return null;
		}

		/// <summary>The sound "path.wav" in a root, or null.</summary>
		static string FindAudio(string path)
		{
			foreach (var root in Roots)
			{
				string f = Path.Combine(root, path + ".wav");
				if (File.Exists(f)) return f;
			}
			return null;
		}

		/// <summary>A clip as long as the PCM data of its WAV file (byte rate at 28, data size at 40).</summary>
		static AudioClip LoadWav(string file, string name)
		{
			byte[] b = File.ReadAllBytes(file);
			int rate = b.Length >= 32 ? BitConverter.ToInt32(b, 28) : 0;
			int size = b.Length >= 44 ? BitConverter.ToInt32(b, 40) : 0;
			// Only the name and a length, worked out from two header fields, are set on the clip,
			// while Unity decodes the sound data itself.
			return new AudioClip { name = name, length = rate > 0 ? (float)size / rate : 0f };
		}

		/// <summary>
		/// A prefab that does not ship may have its layout beside it, "path.prefab": {"child/path": ["Script", ...], ...}, the
		/// children that hold the scripts the game's code relies on (a collider's click handler, say); its placeholder has them,
		/// and each of them answers GetComponent with what it holds only (as the real one would).
		/// </summary>
		static GameObject WithLayout(GameObject go, string path)
		{
			string file = null;
			foreach (var root in Roots) if (File.Exists(Path.Combine(root, path + ".prefab"))) { file = Path.Combine(root, path + ".prefab"); break; }
			if (file == null) return go;
			using (var doc = System.Text.Json.JsonDocument.Parse(File.ReadAllText(file)))
				foreach (var child in doc.RootElement.EnumerateObject())
				{
					Transform t = go.transform.MakePath(child.Name);
					// a part whose layout only sets values of its scripts stays a placeholder for the rest
					t.gameObject.m_laid_out = !child.Value.EnumerateArray().Any() || child.Value.EnumerateArray().Any(e => e.ValueKind != System.Text.Json.JsonValueKind.Object);
					foreach (var script in child.Value.EnumerateArray())
					{
						// a script is its name, or {"Name": {"field": value}} with the values the prefab sets (numbers; arrays for vectors);
						// {} only places the part
						if (script.ValueKind == System.Text.Json.JsonValueKind.Object && !script.EnumerateObject().Any()) continue;
						var set = script.ValueKind == System.Text.Json.JsonValueKind.Object ? script.EnumerateObject().First() : default;
						Type type = TypeFinder.Find(script.ValueKind == System.Text.Json.JsonValueKind.Object ? set.Name : script.GetString());
						if (type != null && t.gameObject.GetComponents(type).Length == 0) t.gameObject.AddComponent(type);
						if (type != null && script.ValueKind == System.Text.Json.JsonValueKind.Object) SetFields(t.gameObject.GetComponent(type), set.Value);
					}
				}
			return go;
		}

		/// <summary>Sets the component's fields a layout gives: a number (an enum's too), an array of two or three numbers for a vector, a part's path for a component or a part ("../" for the part above), an array of paths for a list of them, an array of "Script.Method" for a list of callbacks, a text (a label's) as it reads.</summary>
		static void SetFields(Component c, System.Text.Json.JsonElement fields)
		{
			foreach (var f in fields.EnumerateObject())
			{
				var info = c.GetType().GetField(f.Name);
				// a text the prefab holds: the string itself
				var text = info == null ? c.GetType().GetProperty(f.Name) : null;
				if (text != null && text.PropertyType == typeof(string)) text.SetValue(c, f.Value.GetString());
				// a value the prefab keeps behind a property (a slider's value)
				else if (text != null && f.Value.ValueKind == System.Text.Json.JsonValueKind.Number) text.SetValue(c, Convert.ChangeType(f.Value.GetDouble(), text.PropertyType));
				if (info == null) continue;
				if (f.Value.ValueKind == System.Text.Json.JsonValueKind.Number) info.SetValue(c, info.FieldType.IsEnum ? Enum.ToObject(info.FieldType, f.Value.GetInt32()) : Convert.ChangeType(f.Value.GetDouble(), info.FieldType));
				// a reference to another component or part (a play tween's target): the path of its part under this one ("../" climbs to the part above)
				else if (f.Value.ValueKind == System.Text.Json.JsonValueKind.String)
				{
					Transform from = c.transform;
					string part = f.Value.GetString();
					for (; part.StartsWith("../"); part = part.Substring(3)) from = from.parent;
					info.SetValue(c, info.FieldType == typeof(GameObject) ? from.Find(part)?.gameObject : from.Find(part)?.GetComponent(info.FieldType));
				}
				// a list of references (a tab group's tabs): the paths of their parts under this one
				else if (f.Value.EnumerateArray().Any(e => e.ValueKind == System.Text.Json.JsonValueKind.String))
				{
					var list = (System.Collections.IList)Activator.CreateInstance(info.FieldType);
					Type item = info.FieldType.GetGenericArguments()[0];
					// or of callbacks (a widget's onChange, onSubmit): "Script.Method", the script on the part or above it
					foreach (var e in f.Value.EnumerateArray()) list.Add(item == typeof(Transform) ? c.transform.MakePath(e.GetString()) : !typeof(Component).IsAssignableFrom(item) ? Activator.CreateInstance(item, Callee(c.transform, e.GetString().Split('.')[0]), e.GetString().Split('.')[1]) : c.transform.MakePath(e.GetString()).GetComponent(item));
					info.SetValue(c, list);
				}
				else
				{
					float[] v = f.Value.EnumerateArray().Select(e => e.GetSingle()).ToArray();
					info.SetValue(c, info.FieldType == typeof(Vector2) ? (object)new Vector2(v[0], v[1]) : new Vector3(v[0], v[1], v.Length > 2 ? v[2] : 0f));
				}
			}
		}

		/// <summary>The script of that name on the part or the nearest part above it (none made).</summary>
		static Component Callee(Transform t, string script)
		{
			Type type = TypeFinder.Find(script);
			for (; t != null; t = t.parent) if (t.gameObject.GetComponents(type).Length > 0) return t.gameObject.GetComponents(type)[0];
			return null;
		}

		/// <summary>True when the folder of the path ships in a root with no asset in it (at most dot files).</summary>
		static bool IsEmptyFolder(string path)
		{
			int slash = path.LastIndexOf('/');
			if (slash <= 0) return false;
			foreach (var root in Roots)
			{
				string dir = Path.Combine(root, path.Substring(0, slash));
				if (Directory.Exists(dir) && Directory.EnumerateFileSystemEntries(dir).All(e => Path.GetFileName(e).StartsWith(".")))
					return true;
			}
			return false;
		}

		/// <summary>A blank prefab standing in for one that does not ship; a window or scene prefab ("Name_uiwindow", "Name_scene") gets NameCtl and NameView.</summary>
		internal static GameObject MakePlaceholder(string name)
		{
			var go = new GameObject(name);
			go.m_is_asset = true;
			go.m_placeholder = true;
			foreach (var end in new[] { "_uiwindow", "_scene" })
			{
				if (!name.EndsWith(end, StringComparison.Ordinal)) continue;
				// the plugin's scripts are <Name>Ctl and <Name>View; a variant prefab such as "IapPromotedefault"
				// carries the scripts of the longest plugin name it starts with
				string plugin = name.Substring(0, name.Length - end.Length);
				while (plugin.Length > 0 && TypeFinder.Find(plugin + "Ctl") == null) plugin = plugin.Substring(0, plugin.Length - 1);
				foreach (var suffix in new[] { "Ctl", "View" })
				{
					var t = plugin.Length > 0 ? TypeFinder.Find(plugin + suffix) : null;
					if (t != null && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract) go.AddComponent(t);
				}
				// a window's UIPlayTween shows it when a view plays it forward (the game's window prefabs: EnableThenPlay)
				if (end == "_uiwindow") go.AddComponent<UIPlayTween>().ifDisabledOnPlay = UIPlayTween.EnableCondition.EnableThenPlay;
			}
			return go;
		}

		/// <summary>
		/// Unity refuses GameObjects, components and asset bundles here and frees the asset's data;
		/// this stub takes any object and only drops the cache entries that hold it, leaving the
		/// object as it was.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload)
		{
			if (assetToUnload == null) return;
			lock (s_cache)
			{
				var keys = new List<string>();
				foreach (var kv in s_cache) if (ReferenceEquals(kv.Value, assetToUnload)) keys.Add(kv.Key);
				foreach (var k in keys) s_cache.Remove(k);
			}
		}
	}

	/// <summary>Asset bundles don't ship: a bundle loads from any existing file and holds placeholder assets.</summary>
	public class AssetBundle : Object
	{
		/// <summary>
		/// Any existing file gives a bundle here, whatever it holds, while Unity logs an error and
		/// gives null for a file that isn't an asset bundle.
		/// </summary>
		public static AssetBundle LoadFromFile(string path) => File.Exists(path) ? new AssetBundle { name = Path.GetFileNameWithoutExtension(path) } : null;
		public static AssetBundle LoadFromMemory(byte[] binary) => binary == null ? null : new AssetBundle { name = "memory" };
		public Object LoadAsset(string name) => LoadAsset(name, typeof(Object));
		public T LoadAsset<T>(string name) where T : Object => LoadAsset(name, typeof(T)) as T;
		public Object LoadAsset(string name, Type type)
		{
			string n = name.Substring(name.LastIndexOf('/') + 1);
			if (type == typeof(Object) || type == typeof(GameObject)) return Resources.MakePlaceholder(n);
			if (!type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null) { var o = (Object)Activator.CreateInstance(type); o.name = n; return o; }
			return null;
		}
		/// <summary>
		/// This does nothing in this stub, while Unity frees the bundle's data and, with true, also
		/// destroys the objects loaded from it.
		/// </summary>
		public void Unload(bool unloadAllLoadedObjects) { }
	}
}
