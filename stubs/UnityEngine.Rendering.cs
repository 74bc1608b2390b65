// Stand-in for the Unity engine (UnityEngine): audio, animator, renderers, meshes, materials, textures, sprites, cameras, particles; data only, no drawing nor sound.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		[SerializeField] float m_Length;
		public float length => m_Length;
		// Stand-in: a clip of that name and length in seconds.
		public static AudioClip Create(string name, float length) => new AudioClip { name = name, m_Length = length };
	}

	// Plays in game time: isPlaying from Play until the clip's length has passed (unless looping).
	public class AudioSource : Behaviour
	{
		[SerializeField] AudioClip m_Clip;
		[SerializeField] float m_Volume = 1;
		[SerializeField] bool m_Loop;
		[SerializeField] bool m_PlayOnAwake;
		bool m_Playing;
		float m_Start, m_Offset;

		public AudioClip clip { get => m_Clip; set => m_Clip = value; }
		public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
		public bool loop { get => m_Loop; set => m_Loop = value; }
		public bool playOnAwake { set => m_PlayOnAwake = value; }
		static float Now => Time.s_Time;
		float Length => m_Clip == null ? 0 : m_Clip.length;
		public bool isPlaying
		{
			get
			{
				if (!m_Playing) return false;
				if (!m_Loop && Now - m_Start >= Length) m_Playing = false;
				return m_Playing;
			}
		}
		public float time { set { m_Offset = value; if (m_Playing) m_Start = Now - value; } }
		public void Play() => PlayDelayed(0);
		public void PlayDelayed(float delay)
		{
			if (m_Clip == null || !isActiveAndEnabled) return;
			m_Playing = true;
			m_Start = Now + delay - m_Offset;
			m_Offset = 0;
		}
		public void Stop() { m_Playing = false; m_Offset = 0; }
		// A source set to play on awake starts each time its object becomes active.
		internal override void OnEngineEnable() { if (m_PlayOnAwake) Play(); }
		internal override void OnEngineDisable() => Stop();
	}

	// Parameters and host-given animation events; no state machine.
	public class Animator : Behaviour
	{
		readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
		readonly List<(string name, string method, float delay)> m_Events = new List<(string, string, float)>();
		public string LastPlayed { get; private set; }

		public void SetFloat(string name, float value) => m_Floats[name] = value;
		public void SetFloat(string name, float value, float dampTime, float deltaTime)
		{
			float cur = GetFloat(name);
			m_Floats[name] = dampTime <= 0 ? value : cur + (value - cur) * (1 - (float)Math.Exp(-deltaTime / dampTime));
		}
		public float GetFloat(string name) => m_Floats.TryGetValue(name, out float v) ? v : 0;
		public void SetBool(string name, bool value) => m_Bools[name] = value;
		public bool GetBool(string name) => m_Bools.TryGetValue(name, out bool v) && v;
		/// <summary>
		/// The trigger stays true for GetBool until it is set false. Unlike in Unity, no transition
		/// here consumes it.
		/// </summary>
		public void SetTrigger(string name) { m_Bools[name] = true; Fire(name); }
		/// <summary>
		/// The layer and normalizedTime are ignored: only the name is recorded and its events
		/// fired.
		/// </summary>
		public void Play(string stateName, int layer = -1, float normalizedTime = 0) => Fire(stateName);

		// Host: when that trigger is set or that state played, `method` is sent to this object `delay` s later.
		public void AddEvent(string triggerOrState, string method, float delay) => m_Events.Add((triggerOrState, method, delay));
		void Fire(string name)
		{
			if (!isActiveAndEnabled) return;
			LastPlayed = name;
			foreach (var e in m_Events)
				if (e.name == name)
				{
					string method = e.method;
					Engine.AddTimed(() => { if (this != null && isActiveAndEnabled) gameObject.SendMessage(method, SendMessageOptions.DontRequireReceiver); }, e.delay);
				}
		}
	}

	public class Renderer : Component
	{
		[SerializeField] bool m_Enabled = true;
		[SerializeField] Material m_SharedMaterial;
		[SerializeField] string m_SortingLayerName = "Default";
		[SerializeField] int m_SortingOrder;
		Material m_Instance;

		public bool enabled { get => m_Enabled; set => m_Enabled = value; }
		internal override bool IsEnabled => m_Enabled;
		public Material sharedMaterial { get => m_SharedMaterial; set => m_SharedMaterial = value; }
		// First access makes this renderer's own copy of the shared material.
		public Material material
		{
			get
			{
				if (m_SharedMaterial != null && m_SharedMaterial != m_Instance)
				{
					m_Instance = new Material(m_SharedMaterial) { name = m_SharedMaterial.name + " (Instance)" };
					m_SharedMaterial = m_Instance;
				}
				return m_SharedMaterial;
			}
		}
		public string sortingLayerName { get => m_SortingLayerName; set => m_SortingLayerName = value; }
		public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }
	}

	public class MeshRenderer : Renderer { }
	public class ParticleSystemRenderer : Renderer { }

	public class SpriteRenderer : Renderer
	{
		[SerializeField] Sprite m_Sprite;
		[SerializeField] Color m_Color = Color.white;
		public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
		public Color color { get => m_Color; set => m_Color = value; }
	}

	public class MeshFilter : Component
	{
		[SerializeField] Mesh m_SharedMesh;
		public Mesh sharedMesh { get => m_SharedMesh; set => m_SharedMesh = value; }
		// The shared mesh, or a new mesh when there is none.
		public Mesh mesh
		{
			get
			{
				// Edits through mesh change the shared mesh itself here. Unity instead first gives
				// this filter its own copy.
				if (m_SharedMesh == null) m_SharedMesh = new Mesh();
				return m_SharedMesh;
			}
			set => m_SharedMesh = value;
		}
	}

	public class Mesh : Object
	{
		[SerializeField] Vector3[] m_Vertices = new Vector3[0];
		[SerializeField] int[] m_Triangles = new int[0];
		[SerializeField] Vector2[] m_UV = new Vector2[0], m_UV2 = new Vector2[0];
		[SerializeField] Color[] m_Colors = new Color[0];

		public Vector3[] vertices { get => (Vector3[])m_Vertices.Clone(); set => m_Vertices = (Vector3[])value.Clone(); }
		/// <summary>
		/// Setting triangles leaves bounds unchanged here, unlike Unity, which recalculates them on
		/// assignment; call RecalculateBounds.
		/// </summary>
		public int[] triangles { get => (int[])m_Triangles.Clone(); set => m_Triangles = (int[])value.Clone(); }
		public Vector2[] uv { get => (Vector2[])m_UV.Clone(); set => m_UV = (Vector2[])value.Clone(); }
		public Vector2[] uv2 { get => (Vector2[])m_UV2.Clone(); set => m_UV2 = (Vector2[])value.Clone(); }
		public Color[] colors { get => (Color[])m_Colors.Clone(); set => m_Colors = (Color[])value.Clone(); }

		public Bounds bounds { get; private set; }

		public void Clear()
		{
			m_Vertices = new Vector3[0]; m_Triangles = new int[0]; m_UV = new Vector2[0]; m_UV2 = new Vector2[0];
			m_Colors = new Color[0]; bounds = default;
		}
		public void MarkDynamic() { }
		// The box around the vertices.
		public void RecalculateBounds()
		{
			if (m_Vertices.Length == 0) { bounds = default; return; }
			Vector3 min = m_Vertices[0], max = m_Vertices[0];
			foreach (Vector3 v in m_Vertices)
			{
				min = new Vector3(Mathf.Min(min.x, v.x), Mathf.Min(min.y, v.y), Mathf.Min(min.z, v.z));
				max = new Vector3(Mathf.Max(max.x, v.x), Mathf.Max(max.y, v.y), Mathf.Max(max.z, v.z));
			}
			bounds = new Bounds((min + max) * 0.5f, max - min);
		}
		// No lighting here, so normals are not kept.
		public void RecalculateNormals() { }
	}

	public class Material : Object
	{
		readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();

		public Material(Material source)
		{
			name = source.name;
			foreach (var kv in source.m_Floats) m_Floats[kv.Key] = kv.Value;
			foreach (var kv in source.m_Colors) m_Colors[kv.Key] = kv.Value;
		}
		// Stand-in: a material of that name and main colour.
		public Material(string name, Color color) { this.name = name; this.color = color; }
		internal override Object CloneAsset() => new Material(this);

		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public void SetFloat(string name, float value) => m_Floats[name] = value;
		public float GetFloat(string name) => m_Floats.TryGetValue(name, out float v) ? v : 0;
		public void SetColor(string name, Color value) => m_Colors[name] = value;
		public Color GetColor(string name) => m_Colors.TryGetValue(name, out Color c) ? c : (name == "_Color" ? Color.white : Color.clear);
	}

	public class Texture : Object
	{
		[SerializeField] internal int m_Height;
		public virtual int height { get => m_Height; set => m_Height = value; }
	}

	public class Texture2D : Texture
	{
		Texture2D() { }
		/// <summary>
		/// The width is ignored: only the height is kept.
		/// </summary>
		public Texture2D(int width, int height) { m_Height = height; }
	}

	public class Sprite : Object
	{
		[SerializeField] Texture2D m_Texture;
		[SerializeField] Rect m_Rect;
		[SerializeField] Vector2 m_Pivot; // normalized
		[SerializeField] float m_PixelsPerUnit = 100;

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100) =>
			new Sprite { m_Texture = texture, m_Rect = rect, m_Pivot = pivot, m_PixelsPerUnit = pixelsPerUnit, name = texture?.name ?? "" };
		public Texture2D texture => m_Texture;
		public Rect rect => m_Rect;
		// In the sprite's local units: the rect's size over pixels per unit, placed around the pivot.
		public Bounds bounds
		{
			get
			{
				var size = new Vector3(m_Rect.width / m_PixelsPerUnit, m_Rect.height / m_PixelsPerUnit, 0);
				return new Bounds(new Vector3((0.5f - m_Pivot.x) * size.x, (0.5f - m_Pivot.y) * size.y, 0), size);
			}
		}
	}

	public class Camera : Behaviour
	{
		[SerializeField] bool m_Orthographic = true;
		[SerializeField] float m_OrthographicSize = 5, m_Near = 0.3f;
		[SerializeField] Color m_BackgroundColor = new Color(0.19f, 0.3f, 0.47f, 0);

		// The first live active enabled camera tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (Camera c in FindObjectsOfType<Camera>()) if (c.enabled && c.CompareTag("MainCamera")) return c;
				return null;
			}
		}
		public bool orthographic { get => m_Orthographic; set => m_Orthographic = value; }
		public float orthographicSize { get => m_OrthographicSize; set => m_OrthographicSize = value; }
		public float nearClipPlane { get => m_Near; set => m_Near = value; }
		public Color backgroundColor { get => m_BackgroundColor; set => m_BackgroundColor = value; }
		public float aspect => Screen.height == 0 ? 1 : Screen.width / (float)Screen.height;
		public int pixelWidth => Screen.width;
		public int pixelHeight => Screen.height;

		// Orthographic projection: half the view is orthographicSize high.
		Vector2 HalfView => new Vector2(m_OrthographicSize * aspect, m_OrthographicSize);
		/// <summary>
		/// The projection is always orthographic here, even when orthographic is false. Unity uses
		/// a perspective projection in that case.
		/// </summary>
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector2 half = HalfView;
			var local = new Vector3((p.x / pixelWidth * 2 - 1) * half.x, (p.y / pixelHeight * 2 - 1) * half.y, p.z);
			return transform.position + transform.rotation * local;
		}
	}

	public class ParticleSystem : Component
	{
		[SerializeField] Color m_StartColor = Color.white;
		[SerializeField] uint m_RandomSeed;
		bool m_Playing;
		public Color startColor { get => m_StartColor; set => m_StartColor = value; }
		public uint randomSeed { get => m_RandomSeed; set => m_RandomSeed = value; }
		public bool isPlaying => m_Playing && gameObject.activeInHierarchy;
		public void Play() => m_Playing = true;
		public void Stop() => m_Playing = false;
	}
}
