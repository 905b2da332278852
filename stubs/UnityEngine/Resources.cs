// Stands in for Unity's Resources folder and TextAsset: reads src/Resources, with prefabs in the plain prefab text format.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public byte[] bytes { get; internal set; }
		public string text { get { using (StreamReader r = new StreamReader(new MemoryStream(bytes), Encoding.UTF8, true)) return r.ReadToEnd(); } }
	}

	public static class Resources
	{
		internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
		static readonly string[] extensions = { ".prefab", ".json", ".txt", ".bytes" };

		public static Object Load(string path)
		{
			Object asset;
			if (cache.TryGetValue(path, out asset) && asset)
				return asset;
			string file = extensions.Select(e => Path.Combine(EngineHost.resourcesPath ?? ".", path + e)).FirstOrDefault(File.Exists);
			if (file == null)
				return null;
			asset = file.EndsWith(".prefab") ? Prefab.Parse(File.ReadAllLines(file), file) : new TextAsset { bytes = File.ReadAllBytes(file) };
			if (asset != null && !(asset is GameObject))
				asset.name = Path.GetFileName(path);
			return cache[path] = asset;
		}

		/// <summary>
		/// The asset is loaded synchronously before this returns, and the request only reports done
		/// from the next frame, unlike Unity, which loads in the background.
		/// </summary>
		public static ResourceRequest LoadAsync(string path) { return new ResourceRequest(Load(path)); }
		/// <summary>
		/// Frees nothing in this stub and returns an operation that is already done, unlike Unity,
		/// which unloads assets no longer referenced.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(0); }

		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			IEnumerable<GameObject> trees = Engine.all.Where(g => !g.destroyed).Concat(cache.Values.OfType<GameObject>().SelectMany(g => g.Tree(true)));
			return trees.SelectMany(g => new Object[] { g }.Concat(g.components)).Concat(cache.Values.Where(a => !(a is GameObject)))
				.Where(o => o && type.IsInstanceOfType(o)).Distinct().ToArray();
		}
	}

	static class Prefab
	{
		static Dictionary<string, Type> types = new Dictionary<string, Type>();

		internal static GameObject Parse(string[] lines, string file)
		{
			GameObject root = null;
			List<GameObject> stack = new List<GameObject>();
			List<Action> assignments = new List<Action>();
			for (int n = 0; n < lines.Length; n++)
			{
				string line = lines[n].TrimEnd();
				string body = line.TrimStart();
				if (body.Length == 0 || body.StartsWith("#"))
					continue;
				string where = file + ":" + (n + 1);
				int depth = Math.Min((line.Length - body.Length) / 2, stack.Count);
				int pos = 0;
				GameObject go = new GameObject(Unquote(Token(body, ref pos, false)), false);
				if (depth == 0 && root != null)
				{
					Debug.LogError(where + ": a prefab has one root");
					continue;
				}
				if (depth == 0)
					root = go;
				else
					go.transform.SetParent(stack[depth - 1].transform, false);
				stack.RemoveRange(depth, stack.Count - depth);
				stack.Add(go);
				for (string token; (token = Token(body, ref pos, true)) != null;)
				{
					if (token == "!off")
					{
						go.SetActive(false);
						continue;
					}
					if (token.StartsWith("layer=") || token.StartsWith("tag="))
					{
						string value = token.Substring(token.IndexOf('=') + 1);
						int layer;
						if (token[0] == 't')
							go.tag = value;
						else
							go.layer = int.TryParse(value, out layer) ? layer : LayerMask.NameToLayer(value);
						continue;
					}
					int open = token.IndexOf('(');
					string typeName = open < 0 ? token : token.Substring(0, open);
					Type type = FindType(typeName);
					if (type == null)
					{
						Debug.LogError(where + ": no component type " + typeName);
						continue;
					}
					Component c = Engine.CreateComponent(go, type);
					if (open >= 0)
						foreach (string arg in Split(token.Substring(open + 1, token.Length - open - 2), ','))
						{
							int eq = arg.IndexOf('=');
							string member = arg.Substring(0, Math.Max(eq, 0)).Trim(), value = arg.Substring(eq + 1);
							assignments.Add(() => Assign(c, member, value, root, where));
						}
				}
			}
			foreach (Action assign in assignments)
				assign();
			return root;
		}

		// One token: a name (maybe "quoted") or a component with its (arguments); null at the end of the line.
		static string Token(string s, ref int pos, bool component)
		{
			while (pos < s.Length && s[pos] == ' ')
				pos++;
			if (pos >= s.Length)
				return null;
			int start = pos, depth = 0;
			bool quoted = false;
			for (; pos < s.Length && (quoted || depth > 0 || s[pos] != ' '); pos++)
			{
				if (s[pos] == '\\' && quoted)
					pos++;
				else if (s[pos] == '"')
					quoted = !quoted;
				else if (!quoted && component && s[pos] == '(')
					depth++;
				else if (!quoted && component && s[pos] == ')')
					depth--;
			}
			return s.Substring(start, Math.Min(pos, s.Length) - start);
		}

		static List<string> Split(string s, char separator)
		{
			List<string> parts = new List<string>();
			bool quoted = false;
			int start = 0;
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] == '\\' && quoted)
					i++;
				else if (s[i] == '"')
					quoted = !quoted;
				else if (s[i] == separator && !quoted)
				{
					parts.Add(s.Substring(start, i - start));
					start = i + 1;
				}
			}
			parts.Add(s.Substring(start));
			return parts.Where(p => p.Trim().Length > 0).ToList();
		}

		static string Unquote(string s)
		{
			s = s.Trim();
			if (s.Length < 2 || s[0] != '"' || s[s.Length - 1] != '"')
				return s;
			StringBuilder b = new StringBuilder();
			for (int i = 1; i < s.Length - 1; i++)
				b.Append(s[i] == '\\' && i + 1 < s.Length - 1 ? (s[++i] == 'n' ? '\n' : s[i]) : s[i]);
			return b.ToString();
		}

		static Type FindType(string name)
		{
			Type type;
			if (types.TryGetValue(name, out type))
				return type;
			Assembly entry = Assembly.GetEntryAssembly();
			if (entry != null)
				foreach (AssemblyName reference in entry.GetReferencedAssemblies())
					try { Assembly.Load(reference); } catch (Exception) { }
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] all;
				try { all = a.GetTypes(); }
				catch (ReflectionTypeLoadException e) { all = e.Types.Where(t => t != null).ToArray(); }
				foreach (Type t in all.Where(t => typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters))
				{
					types.TryAdd(t.Name, t);
					types.TryAdd(t.FullName, t);
				}
			}
			return types.TryGetValue(name, out type) ? type : null;
		}

		static void Assign(Component c, string member, string value, GameObject root, string where)
		{
			const BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			for (Type t = c.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(member, flags);
				PropertyInfo p = t.GetProperty(member, flags);
				try
				{
					if (f != null && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)))
					{
						f.SetValue(c, Parse(f.FieldType, value, root, where));
						return;
					}
					if (p != null && p.GetSetMethod(true) != null)
					{
						p.SetValue(c, Parse(p.PropertyType, value, root, where));
						return;
					}
				}
				catch (Exception e)
				{
					Debug.LogError(where + ": " + member + "=" + value + ": " + (e.InnerException ?? e).Message);
					return;
				}
			}
			Debug.LogError(where + ": " + c.GetType().Name + " has no field " + member);
		}

		static object Parse(Type type, string value, GameObject root, string where)
		{
			value = value.Trim();
			if (type == typeof(string))
				return Unquote(value);
			if (typeof(Object).IsAssignableFrom(type))
			{
				if (value.Length == 0 || value == "null")
					return null;
				string path = Unquote(value);
				string[] parts = path.Split(new[] { '/' }, 2);
				Transform found = root.transform.Find(path) ?? (parts[0] != root.name ? null : parts.Length == 1 ? root.transform : root.transform.Find(parts[1]));
				Object target = found == null ? null : type == typeof(GameObject) ? found.gameObject : (Object)found.GetComponent(type);
				if (target == null)
					Debug.LogError(where + ": no " + type.Name + " at " + path);
				return target;
			}
			if (type.IsArray || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type e = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
				List<string> items = Split(value, ';');
				IList list = type.IsArray ? Array.CreateInstance(e, items.Count) : (IList)Activator.CreateInstance(type);
				for (int i = 0; i < items.Count; i++)
					if (type.IsArray)
						list[i] = Parse(e, items[i], root, where);
					else
						list.Add(Parse(e, items[i], root, where));
				return list;
			}
			if (type.IsEnum)
				return Enum.Parse(type, value, true);
			float[] n = type.IsValueType && !type.IsPrimitive ? value.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(x => float.Parse(x, CultureInfo.InvariantCulture)).ToArray() : null;
			if (type == typeof(Vector2))
				return new Vector2(n[0], n[1]);
			if (type == typeof(Vector3))
				return new Vector3(n[0], n[1], n.Length > 2 ? n[2] : 0f);
			if (type == typeof(Color))
				return new Color(n[0], n[1], n[2], n.Length > 3 ? n[3] : 1f);
			if (type == typeof(Quaternion))
				return n.Length == 4 ? new Quaternion(n[0], n[1], n[2], n[3]) : Quaternion.Euler(n[0], n[1], n[2]);
			return Convert.ChangeType(Unquote(value), type, CultureInfo.InvariantCulture);
		}
	}
}
