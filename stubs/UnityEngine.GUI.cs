// Stand-in for the Unity engine (UnityEngine): legacy GUI (GUIText, GUITexture, GUILayer hit tests, GUILayout), UnityEngine.UI, UnityEngine.Events, UnityEngine.SceneManagement, UnityEngine.Assertions.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
	public class GUIElement : Behaviour
	{
		// Stand-in: the element's box in screen pixels (see GUITexture and GUIText).
		public virtual Rect GetScreenRect() => new Rect(Anchor.x, Anchor.y, 0, 0);
		internal Vector2 Anchor => new Vector2(transform.position.x * Screen.width, transform.position.y * Screen.height);
		public bool HitTest(Vector3 screenPosition) => GetScreenRect().Contains(screenPosition);
	}

	public class GUITexture : GUIElement
	{
		[SerializeField] Color m_Color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		[SerializeField] Rect m_PixelInset;
		public Color color { get => m_Color; set => m_Color = value; }
		public Rect pixelInset { get => m_PixelInset; set => m_PixelInset = value; }
		// The viewport position in pixels plus the pixel inset.
		public override Rect GetScreenRect() => new Rect(Anchor.x + m_PixelInset.x, Anchor.y + m_PixelInset.y, m_PixelInset.width, m_PixelInset.height);
	}

	public class GUIText : GUIElement
	{
		[SerializeField] string m_Text = "";
		[SerializeField] int m_FontSize;
		[SerializeField] Vector2 m_PixelOffset;
		public string text { get => m_Text; set => m_Text = value ?? ""; }
		public int fontSize { get => m_FontSize; set => m_FontSize = value; }
		public Vector2 pixelOffset { get => m_PixelOffset; set => m_PixelOffset = value; }
		// Anchored upper left at the viewport position plus the pixel offset: text.Length * fontSize * 0.6 wide, fontSize high.
		public override Rect GetScreenRect()
		{
			float size = m_FontSize > 0 ? m_FontSize : 16;
			Vector2 p = Anchor + m_PixelOffset;
			return new Rect(p.x, p.y - size, m_Text.Length * size * 0.6f, size);
		}
	}

	public class GUILayer : Behaviour
	{
		// The topmost (highest z, then last created) enabled element on a live active object containing the point.
		public GUIElement HitTest(Vector3 screenPosition)
		{
			GUIElement best = null;
			foreach (GUIElement e in FindObjectsOfType<GUIElement>())
				if (e.enabled && e.HitTest(screenPosition) && (best == null || e.transform.position.z >= best.transform.position.z))
					best = e;
			return best;
		}
	}

	public sealed class GUILayoutOption { }
	public static class GUILayout
	{
		// Stand-in: the labels of this frame's OnGUI.
		public static readonly List<string> Labels = new List<string>();
		public static void Label(string text, params GUILayoutOption[] options) => Labels.Add(text);
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	[Serializable]
	public class UnityEvent
	{
		[NonSerialized] readonly List<UnityAction> m_Listeners = new List<UnityAction>();
		public void AddListener(UnityAction call) => m_Listeners.Add(call);
		public void RemoveListener(UnityAction call) => m_Listeners.Remove(call);
		public void Invoke() { foreach (UnityAction a in m_Listeners.ToArray()) a(); }
	}
}

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		[SerializeField] Color m_Color = Color.white;
		public Color color { get => m_Color; set => m_Color = value; }
	}

	public class Image : Graphic
	{
		[SerializeField] Sprite m_Sprite;
		public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
	}

	public class Text : Graphic
	{
		[SerializeField] string m_Text = "";
		public string text { get => m_Text; set => m_Text = value ?? ""; }
	}

	public class Selectable : Behaviour { }

	public class Button : Selectable
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		[SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
		public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single }

	public struct Scene
	{
		public string name { get; internal set; }
	}

	public static class SceneManager
	{
		static readonly List<(string name, Action build)> s_Scenes = new List<(string, Action)>();
		static Scene s_Active = new Scene { name = "" };
		static int s_Pending = -1;
		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

		// Host: the scene's builder makes its objects (as the scene file would); the index is the build index.
		public static void RegisterScene(string name, Action build)
		{
			int i = s_Scenes.FindIndex(s => s.name == name);
			if (i >= 0) s_Scenes[i] = (name, build); else s_Scenes.Add((name, build));
		}
		public static Scene GetActiveScene() => s_Active;
		public static void LoadScene(string name) => LoadScene(s_Scenes.FindIndex(s => s.name == name), name);
		static void LoadScene(int index, string what)
		{
			if (index < 0 || index >= s_Scenes.Count)
			{
				Debug.LogError("Scene '" + what + "' couldn't be loaded because it has not been added to the build settings");
				return;
			}
			s_Pending = index;
			if (!Engine.InFrame) DoPendingLoad();
		}
		// At the end of the frame: every root not kept by DontDestroyOnLoad is destroyed, then the builder runs.
		internal static void DoPendingLoad()
		{
			if (s_Pending < 0) return;
			int index = s_Pending;
			s_Pending = -1;
			foreach (GameObject go in Engine.AllObjects())
				if (!go.m_Destroyed && !go.m_IsAsset && !go.m_DontDestroyOnLoad && go.transform.parent == null) Object.DestroyImmediate(go);
			Time.LevelLoaded();
			s_Active = new Scene { name = s_Scenes[index].name };
			s_Scenes[index].build?.Invoke();
			sceneLoaded?.Invoke(s_Active, LoadSceneMode.Single);
		}
		internal static void Reset()
		{
			s_Pending = -1;
			s_Active = new Scene { name = "" };
		}
	}
}

namespace UnityEngine.Assertions
{
	// Named by the game's usings only.
	public static class Assert
	{
	}
}
