// Stand-in for the game engine's asset and media components (not the engine itself): meshes,
// materials, textures, text, sound and animation hold their data; nothing is drawn or played.
using System;

namespace UnityEngine
{
	public class Mesh : Object
	{
		int[][] submeshes = { new int[0] };

		/// <summary>
		/// Reading vertices, uv or normals gives the mesh's own array here, so changing one element
		/// changes the mesh, where Unity hands out copies.
		/// </summary>
		public Vector3[] vertices = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public Vector3[] normals = new Vector3[0];

		public Bounds bounds { get { return Bounds.FromPoints(vertices); } }

		public int subMeshCount
		{
			get { return submeshes.Length; }
			set { Array.Resize(ref submeshes, value); for (var i = 0; i < value; i++) submeshes[i] = submeshes[i] ?? new int[0]; }
		}

		public void SetTriangles(int[] triangles, int submesh) { submeshes[submesh] = triangles; }
		public int[] GetTriangles(int submesh) { return submeshes[submesh]; }

		public void Clear()
		{
			vertices = new Vector3[0];
			uv = new Vector2[0];
			normals = new Vector3[0];
			submeshes = new[] { new int[0] };
		}

		/// <summary>
		/// Does nothing here, where Unity reorders the mesh data.
		/// </summary>
		public void Optimize() { }

		/// <summary>
		/// Each vertex takes the normal of the last triangle that uses it, where Unity averages the
		/// faces that share the vertex.
		/// </summary>
		public void RecalculateNormals()
		{
			normals = new Vector3[vertices.Length];
			foreach (var triangles in submeshes)
				for (var i = 0; i + 2 < triangles.Length; i += 3)
				{
					var n = Vector3.Cross(vertices[triangles[i + 1]] - vertices[triangles[i]], vertices[triangles[i + 2]] - vertices[triangles[i]]);
					for (var k = 0; k < 3; k++) normals[triangles[i + k]] = n.normalized;
				}
		}
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;

		public Mesh mesh
		{
			// Hands out the shared mesh itself, where Unity gives the filter a copy of its own the
			// first time this is read.
			get { return sharedMesh ?? (sharedMesh = new Mesh()); }
			set { sharedMesh = value; }
		}
	}

	public class Renderer : Component
	{
		Material[] shared = new Material[0];
		bool instanced;
		public bool enabled = true;

		internal override void OnCloned() { instanced = false; }

		public Material[] sharedMaterials { get { return shared; } set { shared = value; instanced = false; } }
		public Material sharedMaterial { get { return shared.Length > 0 ? shared[0] : null; } set { sharedMaterials = new[] { value }; } }

		/// <summary>The first time it is asked for, the renderer takes a copy of its own, as the engine does.</summary>
		public Material material
		{
			get { return materials[0]; }
			set { shared = new[] { value }; instanced = true; }
		}

		public Material[] materials
		{
			get
			{
				if (shared.Length == 0) shared = new[] { new Material() };
				if (!instanced)
				{
					shared = Array.ConvertAll(shared, m => m == null ? null : new Material(m));
					instanced = true;
				}
				return shared;
			}
			set { shared = value; instanced = true; }
		}

		public Bounds bounds
		{
			get
			{
				var filter = GetComponent<MeshFilter>();
				if (filter == null || filter.sharedMesh == null || filter.sharedMesh.vertices.Length == 0) return new Bounds(transform.position, Vector3.zero);
				var m = transform.localToWorldMatrix;
				return Bounds.FromPoints(Array.ConvertAll(filter.sharedMesh.vertices, v => m.MultiplyPoint(v)));
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class Material : Object
	{
		public Texture mainTexture;
		public Color color = Color.white;
		public System.Collections.Generic.Dictionary<int, Texture> textures = new System.Collections.Generic.Dictionary<int, Texture>();

		public Material() { }

		public Material(Material source)
		{
			name = source.name;
			mainTexture = source.mainTexture;
			color = source.color;
			textures = new System.Collections.Generic.Dictionary<int, Texture>(source.textures);
		}

		public void SetTexture(int nameID, Texture texture) { textures[nameID] = texture; }
	}

	public class Texture : Object
	{
		public int width, height;
		public int anisoLevel = 1;
	}

	public class Texture2D : Texture
	{
		public byte[] bytes;

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		/// <summary>Takes the size from a JPEG or PNG header and keeps the bytes; false for anything else.</summary>
		public bool LoadImage(byte[] data)
		{
			if (data.Length > 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
				return Keep(data, BigEndian(data, 16) << 16 | BigEndian(data, 18), BigEndian(data, 20) << 16 | BigEndian(data, 22));
			if (data.Length < 4 || data[0] != 0xFF || data[1] != 0xD8) return false;
			for (var i = 2; i + 9 < data.Length;)
			{
				if (data[i] != 0xFF) return false;
				var marker = data[i + 1];
				if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
					return Keep(data, BigEndian(data, i + 7), BigEndian(data, i + 5));
				i += 2 + BigEndian(data, i + 2);
			}
			return false;
		}

		bool Keep(byte[] data, int width, int height)
		{
			bytes = data;
			this.width = width;
			this.height = height;
			return true;
		}

		static int BigEndian(byte[] data, int at) { return data[at] << 8 | data[at + 1]; }
	}

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
		}
	}

	public class TextMesh : Component
	{
		public string text = "";
	}

	public class AudioClip : Object { }

	public enum AudioType { MPEG, OGGVORBIS, WAV }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool mute;
		public bool isPlaying;

		public void Play() { isPlaying = clip != null; }
		/// <summary>
		/// The delay is ignored and play starts at once, and isPlaying is never cleared, where
		/// Unity waits for the delay and clears the flag when the clip ends.
		/// </summary>
		public void PlayDelayed(float delay) { Play(); }
	}

	public class AnimationClip : Object { }

	public class Animation : Behaviour
	{
		public AnimationClip clip;
		public bool isPlaying;
	}

	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float mass = 1;

		public void AddForce(Vector2 force) { velocity += force * (Time.deltaTime / mass); }
	}

	public class ContextMenu : Attribute
	{
		public ContextMenu(string itemName) { }
	}

	public class HideInInspector : Attribute { }
}
