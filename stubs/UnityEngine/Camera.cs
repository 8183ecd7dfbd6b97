// Stand-in for part of Unity's UnityEngine (not the real engine; written from the game's calls):
// Camera - real perspective projection from the camera's transform (screen origin bottom-left).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        private static Camera cachedMain;
        private float? _aspect;

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public Color backgroundColor { get; set; } = new Color(0.192f, 0.302f, 0.475f, 0f);
        public RenderTexture targetTexture { get; set; }

        // The first enabled camera on an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                if (cachedMain != null && cachedMain.enabled && cachedMain.gameObject.activeInHierarchy && cachedMain.gameObject.tag == "MainCamera")
                    return cachedMain;
                cachedMain = EngineLoop.AllComponents().OfType<Camera>()
                    .FirstOrDefault(c => !c.destroyed && c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera");
                return cachedMain;
            }
        }

        internal static void ResetMain()
        {
            cachedMain = null;
        }

        private int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        private int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;

        public float aspect
        {
            get { return _aspect ?? (pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f); }
            set { _aspect = value; }
        }

        /// <summary>
        /// Empty in this stub, so nothing is drawn; Unity renders the camera's view into its target
        /// texture or the screen.
        /// </summary>
        public void Render()
        {
        }

        // Half the view's width and height at the given distance.
        private Vector2 HalfExtents(float distance)
        {
            float h = (float)System.Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * distance;
            return new Vector2(h * aspect, h);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var t = transform;
            var local = Quaternion.Inverse(t.rotation) * (position - t.position);
            float z = local.z;
            var half = HalfExtents(Mathf.Abs(z) < 1e-6f ? 1e-6f : z);
            float nx = local.x / half.x, ny = local.y / half.y;
            return new Vector3((nx + 1f) * 0.5f * pixelWidth, (ny + 1f) * 0.5f * pixelHeight, z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float nx = position.x / pixelWidth * 2f - 1f;
            float ny = position.y / pixelHeight * 2f - 1f;
            var half = HalfExtents(position.z);
            var local = new Vector3(nx * half.x, ny * half.y, position.z);
            return transform.position + transform.rotation * local;
        }

        // The ray starts on the near plane, as Unity's does.
        public Ray ScreenPointToRay(Vector3 position)
        {
            float nx = position.x / pixelWidth * 2f - 1f;
            float ny = position.y / pixelHeight * 2f - 1f;
            var rot = transform.rotation;
            var h = HalfExtents(1f);
            var dirLocal = new Vector3(nx * h.x, ny * h.y, 1f);
            var start = transform.position + rot * (dirLocal * nearClipPlane);
            return new Ray(start, rot * dirLocal);
        }

        internal override void CopyBuiltinState(Component src, Dictionary<Object, Object> map)
        {
            var c = (Camera)src;
            fieldOfView = c.fieldOfView;
            nearClipPlane = c.nearClipPlane;
            farClipPlane = c.farClipPlane;
            backgroundColor = c.backgroundColor;
            targetTexture = c.targetTexture;
            _aspect = c._aspect;
        }
    }
}
