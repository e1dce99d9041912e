// Engine stand-in: the immediate-mode GUI, text and gizmo types as data holders. Nothing is drawn:
// an OnGUI pass runs each frame after LateUpdate, the texts it draws are listed in GUI.shown, a
// button answers true (a toggle flips) in the pass after the host presses it by its text (GUI.Press), and a
// vertical slider follows the held left mouse button.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft = 0, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum TextAlignment { Left = 0, Center = 1, Right = 2 }
	public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }

	public class GUIStyle
	{
		public Font font { get; set; }
		public int fontSize { get; set; }
		public FontStyle fontStyle { get; set; }
		public TextAnchor alignment { get; set; }
		public bool wordWrap { get; set; }
		public GUIStyle() { }
		public GUIStyle(GUIStyle _other) { font = _other.font; fontSize = _other.fontSize; fontStyle = _other.fontStyle; alignment = _other.alignment; wordWrap = _other.wordWrap; }
	}

	public class GUISkin : Object
	{
		public GUIStyle label { get; set; } = new GUIStyle();
		public GUIStyle button { get; set; } = new GUIStyle();
		public GUIStyle textArea { get; set; } = new GUIStyle();
		public GUIStyle box { get; set; } = new GUIStyle();
	}


	public class GUILayoutOption { }

	public static class GUI
	{
		public static Color color { get; set; } = Color.white;
		public static Color backgroundColor { get; set; } = Color.white;
		public static GUISkin skin { get; set; } = new GUISkin();
		public static int depth { get; set; }
		public static bool enabled { get; set; } = true;
		/// <summary>Not an engine API: the texts drawn by the last OnGUI pass.</summary>
		public static readonly List<string> shown = new List<string>();
		internal static string pressed;
		/// <summary>Not an engine API: the host presses the button with this text for the next OnGUI pass.</summary>
		public static void Press(string _buttonText) { pressed = _buttonText; }
		internal static void BeginPass() { shown.Clear(); }
		internal static bool Draw(string _text) { shown.Add(_text); return _text == pressed; }

		public static bool Button(Rect _position, string _text) { return Draw(_text); }
		public static void Label(Rect _position, string _text) { Draw(_text); }
		public static string TextArea(Rect _position, string _text) { Draw(_text); return _text; }
		public static string TextArea(Rect _position, string _text, GUIStyle _style) { Draw(_text); return _text; }
		/// <summary>The value at the height of the held mouse while it is over the slider (GUI space: y down from the top).</summary>
		public static float VerticalSlider(Rect _position, float _value, float _top, float _bottom)
		{
			Vector3 m = Input.mousePosition;
			float y = Screen.height - m.y;
			if (!Input.GetMouseButton(0) || m.x < _position.x || m.x > _position.x + _position.width || y < _position.y || y > _position.y + _position.height) return _value;
			return Mathf.Lerp(_top, _bottom, (y - _position.y) / _position.height);
		}
		public static Vector2 BeginScrollView(Rect _position, Vector2 _scroll, Rect _view) { return _scroll; }
		public static void EndScrollView() { }
	}

	public static class GUILayout
	{
		public static void BeginHorizontal(params GUILayoutOption[] _options) { }
		public static void EndHorizontal() { }
		public static void Space(float _pixels) { }
		public static bool Button(string _text, params GUILayoutOption[] _options) { return GUI.Draw(_text); }
		public static void Label(string _text, params GUILayoutOption[] _options) { GUI.Draw(_text); }
		public static void Label(Texture _image, params GUILayoutOption[] _options) { }
		public static bool Toggle(bool _value, string _text, params GUILayoutOption[] _options) { return GUI.Draw(_text) ? !_value : _value; }
		public static GUILayoutOption Width(float _width) { return new GUILayoutOption(); }
		public static GUILayoutOption Height(float _height) { return new GUILayoutOption(); }
	}

	public class GUIText : Behaviour
	{
		public string text { get; set; } = "";
		public Material material { get; set; } = new Material();
		public Color color { get; set; } = Color.white;
		public Font font { get; set; }
		public int fontSize { get; set; }
		public TextAnchor anchor { get; set; }
		public TextAlignment alignment { get; set; }
	}
	public class GUITexture : Behaviour
	{
		public Color color { get; set; } = Color.white;
		public Texture texture { get; set; }
	}

	public class TextMesh : Component
	{
		public string text { get; set; } = "";
		public Color color { get; set; } = Color.white;
		public Font font { get; set; }
		public int fontSize { get; set; }
		public float characterSize { get; set; } = 1f;
		public float lineSpacing { get; set; } = 1f;
		public TextAnchor anchor { get; set; }
		public TextAlignment alignment { get; set; }
	}

	public static class Gizmos
	{
		public static Color color { get; set; }
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
		public static void DrawCube(Vector3 _center, Vector3 _size) { }
		public static void DrawWireCube(Vector3 _center, Vector3 _size) { }
		public static void DrawSphere(Vector3 _center, float _radius) { }
		public static void DrawLine(Vector3 _from, Vector3 _to) { }
	}
}
