// A stand-in for Unity's cameras, renderers, materials, textures and layers. Nothing is drawn:
// cameras project for real (1280x720), renderers and materials keep their values.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		public bool orthographic;
		public float orthographicSize = 5, fieldOfView = 60, nearClipPlane = 0.3f, farClipPlane = 1000;
		internal Shader m_ReplacementShader;
		internal string m_ReplacementTag;

		// The first active, enabled camera whose object is tagged MainCamera.
		public static Camera main
		{
			get
			{
				foreach (GameObject go in Host.AllObjects)
				{
					if (go.tag != "MainCamera" || !go.activeInHierarchy) continue;
					Camera c = go.GetComponent<Camera>();
					if (c != null && c.enabled) return c;
				}
				return null;
			}
		}
		public bool isOrthoGraphic { get { return orthographic; } set { orthographic = value; } }
		public void SetReplacementShader(Shader shader, string replacementTag) { m_ReplacementShader = shader; m_ReplacementTag = replacementTag; }

		// Camera space: x right, y up, z along the camera's forward; screen y runs up from the bottom.
		static float Aspect { get { return (float)Screen.width / Screen.height; } }
		float HalfHeight(float depth) { return orthographic ? orthographicSize : depth * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 c = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float h = HalfHeight(c.z);
			return new Vector3((c.x / (h * Aspect) + 1) * 0.5f * Screen.width, (c.y / h + 1) * 0.5f * Screen.height, c.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float h = HalfHeight(position.z);
			var c = new Vector3((position.x / Screen.width * 2 - 1) * h * Aspect, (position.y / Screen.height * 2 - 1) * h, position.z);
			return transform.position + transform.rotation * c;
		}
		// From the near plane: along forward when orthographic, away from the eye when perspective.
		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 near = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			return new Ray(near, orthographic ? transform.forward : near - transform.position);
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		// The shader of this renderer's material as a prefab gives it.
		public string shader = "Diffuse";
		Material m_Material;
		bool m_Instanced;

		public Material sharedMaterial
		{
			get
			{
				if (m_Material == null && shader != null) m_Material = new Material(Shader.Find(shader));
				return m_Material;
			}
		}
		// The first access gives this renderer its own copy of the shared material, as Unity does.
		public Material material
		{
			get
			{
				if (!m_Instanced && sharedMaterial != null) { m_Material = new Material(m_Material); m_Material.name += " (Instance)"; m_Instanced = true; }
				return m_Material;
			}
		}
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }

	public class Material : Object
	{
		public Shader shader;
		readonly Dictionary<string, object> m_Values;

		public Material(Shader shader) { this.shader = shader; m_Values = new Dictionary<string, object> { { "_Color", Color.white } }; }
		public Material(Material source) { name = source.name; shader = source.shader; m_Values = new Dictionary<string, object>(source.m_Values); }

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return Get<Texture>("_MainTex"); } set { m_Values["_MainTex"] = value; } }
		public void SetColor(string propertyName, Color color) { m_Values[propertyName] = color; }
		public Color GetColor(string propertyName) { return Get<Color>(propertyName); }
		public void SetFloat(string propertyName, float value) { m_Values[propertyName] = value; }
		public void SetVector(string propertyName, Vector4 vector) { m_Values[propertyName] = vector; }
		public Vector4 GetVector(string propertyName) { return Get<Vector4>(propertyName); }
		T Get<T>(string propertyName) { object v; return m_Values.TryGetValue(propertyName, out v) && v is T ? (T)v : default(T); }
	}

	public class Shader : Object
	{
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Texture2D : Texture
	{
		Color[] m_Pixels;

		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }

		Color[] Pixels { get { return m_Pixels ?? (m_Pixels = new Color[width * height]); } }
		public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) Pixels[y * width + x] = color; }
		// Uploads the pixels to the GPU in Unity; here they are already where they are read.
		public void Apply() { }
		// Nothing is drawn, so the screen that is read is black.
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
		{
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++) SetPixel(destX + x, destY + y, Color.black);
		}

		// Width and height from the PNG's IHDR chunk (big-endian, at bytes 16 and 20).
		internal static Texture2D FromPngFile(string file)
		{
			byte[] b = new byte[24];
			using (FileStream f = File.OpenRead(file)) f.Read(b, 0, 24);
			return new Texture2D(BigEndian(b, 16), BigEndian(b, 20));
		}
		static int BigEndian(byte[] b, int i) { return b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3]; }
	}

	public class RenderTexture : Texture { }

	public static class Graphics
	{
		// Nothing is drawn in the stand-in, so there are no pixels to copy through the material.
		public static void Blit(Texture source, RenderTexture dest, Material mat) { }
	}

	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		internal static Sprite FromTexture(Texture2D texture) { return new Sprite { texture = texture }; }
	}

	public struct LayerMask
	{
		// Unity's built-in layers, then the project's own from 8 up.
		static readonly string[] s_Names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
			"Chip", "Unit", "Range", "TheWorld" };

		public static int NameToLayer(string layerName) { return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(s_Names, layerName); }
	}
}
