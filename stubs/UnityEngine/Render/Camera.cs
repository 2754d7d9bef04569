// Stand-in for Unity's Camera: keeps the camera's settings (no image is drawn) and maps world points to
// viewport points with the real maths of an orthographic camera placed by its transform.
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Color = 2,
        Depth = 3,
        Nothing = 4
    }

    public class Camera : Behaviour
    {
        [SerializeField] private bool ortografica = true;
        [SerializeField] private float tamOrtografico = 5f;
        [SerializeField] private CameraClearFlags limpieza = CameraClearFlags.Color;
        [SerializeField] private Rect rectangulo = Rect.MinMaxRect(0f, 0f, 1f, 1f);

        // The first enabled camera of an active object tagged "MainCamera"; without one, the first enabled camera.
        public static Camera main
        {
            get
            {
                var activas = Object.Vivos<Camera>().Where(c => c.enabled && c.gameObject.activeInHierarchy).ToList();
                return activas.FirstOrDefault(c => c.tag == "MainCamera") ?? activas.FirstOrDefault();
            }
        }

        public bool orthographic { get => ortografica; set => ortografica = value; }
        public float orthographicSize { get => tamOrtografico; set => tamOrtografico = value; }
        public CameraClearFlags clearFlags { get => limpieza; set => limpieza = value; }

        // Normalized part of the screen the camera draws into.
        public Rect rect { get => rectangulo; set => rectangulo = value; }

        // Width over height of the camera's part of the screen.
        public float aspect
        {
            get
            {
                return Screen.width * (rectangulo.xMax - rectangulo.xMin) / (Screen.height * (rectangulo.yMax - rectangulo.yMin));
            }
        }

        // x, y in 0..1 across the camera's view, z the distance in front of the camera.
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Quaternion inversa = transform.rotation;
            inversa.x = -inversa.x;
            inversa.y = -inversa.y;
            inversa.z = -inversa.z;
            Vector3 local = inversa * (position - transform.position);
            float alto = 2f * tamOrtografico;
            float ancho = alto * aspect;
            return new Vector3(local.x / ancho + 0.5f, local.y / alto + 0.5f, local.z);
        }
    }
}
