// Stand-in for Unity's scene components (Canvas, CanvasGroup, Camera, AudioSource, ParticleSystem, Animation, renderers, colliders): plain holders.
namespace UnityEngine
{
	public class Canvas : Behaviour
	{
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha = 1;
		public bool interactable = true;
		public bool blocksRaycasts = true;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public bool loop;
		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		public void Clear() { }
	}

	public enum PlayMode { StopSameLayer, StopAll }

	// There are no clips here: a Play lasts one clip length of virtual (scaled) time.
	public class Animation : Behaviour
	{
		const float ClipLength = 1f;
		float endTime = float.NegativeInfinity;

		public bool isPlaying => Time.time < endTime;

		public bool Play(PlayMode mode) { endTime = Time.time + ClipLength; return true; }
	}

	public class Renderer : Component
	{
		[SerializeField] Material sharedMaterial;
		[System.NonSerialized] Material instance;

		// As in Unity, this renderer's own copy of its material, made on first use (a blank one if it has none).
		public Material material {
			get {
				if (instance == null) instance = sharedMaterial != null ? new Material(sharedMaterial) : new Material((Shader)null);
				return instance;
			}
			set { sharedMaterial = value; instance = value; }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class BoxCollider : Collider
	{
	}
}
