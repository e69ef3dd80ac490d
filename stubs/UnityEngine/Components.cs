// Stand-in for Unity's built-in components and assets that the game uses: Camera, Canvas, audio,
// meshes, renderers and particle systems. Nothing is drawn or heard: a sound or a particle system only
// plays for its length, advanced by the frame loop.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public enum CameraClearFlags { Depth = 3 }
	public enum RenderMode { ScreenSpaceCamera = 1 }
	public enum AudioRolloffMode { Linear = 1 }

	public class Camera : Behaviour
	{
		public int cullingMask = -1;
		public CameraClearFlags clearFlags;
		public float nearClipPlane = 0.3f;

		// the first live camera tagged "MainCamera"
		public static Camera main { get { return FindObjectsOfType(typeof(Camera)).Cast<Camera>().FirstOrDefault(c => c.gameObject.tag == "MainCamera"); } }
	}

	[RequireComponent(typeof(RectTransform))]
	public class Canvas : Behaviour
	{
		public RenderMode renderMode;
		public Camera worldCamera;
	}

	public class AudioListener : Behaviour { }
	public class Animation : Behaviour { }
	public class Collider : Component { }
	public class Sprite : Object { }
	public class Material : Object { }

	public class Mesh : Object
	{
		public Vector3[] vertices;
		public Vector2[] uv;
		public int[] triangles;

		/// <summary>
		/// Both do nothing here; Unity marks the mesh for frequent updates and recomputes its
		/// bounds from the vertices.
		/// </summary>
		public void MarkDynamic() { }
		public void RecalculateBounds() { }

		/// <summary>
		/// keepVertexLayout is ignored here.
		/// </summary>
		public void Clear(bool keepVertexLayout = true)
		{
			vertices = null;
			uv = null;
			triangles = null;
		}
	}

	public class MeshFilter : Component
	{
		public Mesh mesh;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material;
	}

	public class MeshRenderer : Renderer { }

	// its length is read from the WAV file's header
	public class AudioClip : Object
	{
		public float length { get; private set; }

		internal AudioClip(string file)
		{
			byte[] b = File.ReadAllBytes(file);
			length = (b.Length - 44) / (float)BitConverter.ToInt32(b, 28);
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		/// <summary>
		/// Stored but never acted on here; Unity starts the clip when the source awakes.
		/// </summary>
		public bool playOnAwake = true;
		public float volume = 1;
		public float spatialBlend;
		public AudioRolloffMode rolloffMode;
		public bool isPlaying { get; private set; }
		float time;

		public void Play()
		{
			time = 0;
			isPlaying = clip;
		}

		public void Stop() { isPlaying = false; }

		internal override void EngineUpdate(float deltaTime)
		{
			if (!isPlaying || (time += deltaTime) < clip.length)
				return;
			if (loop && clip.length > 0)
				time %= clip.length;
			else
				isPlaying = false;
		}
	}

	// plays for its duration, then its last particles live out their lifetime, at its simulation speed
	public class ParticleSystem : Component
	{
		float duration = 1, startLifetime = 1, startSpeed = 5, startSize = 1, gravityModifier, simulationSpeed = 1, velocityY;
		float time;
		bool playing, paused;
		/// <summary>
		/// Both are kept but read by nothing here; in Unity they switch off emission and cap the
		/// particle count.
		/// </summary>
		public bool enableEmission = true;
		public int maxParticles = 1000;

		public bool isPlaying { get { return playing && !paused; } }
		public bool isStopped { get { return !playing; } }
		public MainModule main { get { return new MainModule(this); } }
		public VelocityOverLifetimeModule velocityOverLifetime { get { return new VelocityOverLifetimeModule(this); } }

		public void Play()
		{
			if (!playing)
				time = 0;
			playing = true;
			paused = false;
		}

		public void Pause() { paused = playing; }
		public void Clear(bool withChildren = true) { }

		internal override void EngineUpdate(float deltaTime)
		{
			// There is no looping here: the system always stops after duration plus startLifetime,
			// in simulated time, where a looping Unity system plays on.
			if (isPlaying && (time += deltaTime * simulationSpeed) >= duration + startLifetime)
				playing = false;
		}

		public struct MainModule
		{
			readonly ParticleSystem ps;
			internal MainModule(ParticleSystem ps) { this.ps = ps; }
			public float startSpeedMultiplier { get { return ps.startSpeed; } set { ps.startSpeed = value; } }
			public float startSizeMultiplier { get { return ps.startSize; } set { ps.startSize = value; } }
			public float gravityModifierMultiplier { get { return ps.gravityModifier; } set { ps.gravityModifier = value; } }
			public float startLifetimeMultiplier { get { return ps.startLifetime; } set { ps.startLifetime = value; } }
			public float simulationSpeed { get { return ps.simulationSpeed; } set { ps.simulationSpeed = value; } }
		}

		public struct VelocityOverLifetimeModule
		{
			readonly ParticleSystem ps;
			internal VelocityOverLifetimeModule(ParticleSystem ps) { this.ps = ps; }
			public float yMultiplier { get { return ps.velocityY; } set { ps.velocityY = value; } }
		}
	}
}
