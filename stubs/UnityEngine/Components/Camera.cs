// Stand-in for Unity's camera, scene ray casts and render settings (UnityEngine.Camera, Ray, RaycastHit, Physics, RenderSettings): no rendering, no colliders to hit.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60;

		// The first enabled camera on an active object (Unity: the one tagged MainCamera).
		public static Camera main {
			get {
				foreach (Camera c in FindObjectsOfType<Camera>()) if (c.isActiveAndEnabled) return c;
				return null;
			}
		}

		float Aspect => Screen.height > 0 ? (float)Screen.width / Screen.height : 1;

		// Perspective projection: (0,0) bottom left and (1,1) top right of the view, z the distance along the view.
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 v = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			if (v.z == 0) return new Vector3(0.5f, 0.5f, 0);
			float t = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector3(0.5f + v.x / (v.z * t * Aspect) * 0.5f, 0.5f + v.y / (v.z * t) * 0.5f, v.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 v = WorldToViewportPoint(p);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}

		public Ray ScreenPointToRay(Vector3 s)
		{
			float t = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			float vx = Screen.width > 0 ? s.x / Screen.width * 2 - 1 : 0, vy = Screen.height > 0 ? s.y / Screen.height * 2 - 1 : 0;
			Vector3 dir = transform.rotation * new Vector3(vx * t * Aspect, vy * t, 1);
			return new Ray(transform.position, dir);
		}

		public Ray ViewportPointToRay(Vector3 v) => ScreenPointToRay(new Vector3(v.x * Screen.width, v.y * Screen.height, v.z));
	}

	public struct Ray
	{
		public Vector3 origin;
		public Vector3 direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
		public Vector3 GetPoint(float distance) => origin + direction * distance;
	}

	public struct RaycastHit
	{
		public Collider collider;
		public Transform transform => collider != null ? collider.transform : null;
	}

	// No physics here: a ray hits only the object a touch is on (EngineHost.Touch), while its collider is enabled.
	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hit)
		{
			GameObject g = Input.touched;
			Collider c = g != null && g.activeInHierarchy && (Input.GetMouseButton(0) || Input.GetMouseButtonUp(0)) ? g.GetComponent<Collider>() : null;
			hit = new RaycastHit { collider = c != null && c.enabled ? c : null };
			return hit.collider != null;
		}
		public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance) => new RaycastHit[0];
	}

	public static class RenderSettings
	{
		public static Color fogColor = Color.gray;
	}
}
