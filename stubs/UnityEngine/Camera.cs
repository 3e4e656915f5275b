// Part of the stand-in of the Unity engine: Camera. The stand-in camera maps screen point (x, y)
// to world (x, y): a screen ray starts at (x, y) and looks along +z.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        [SerializeField] private bool m_Orthographic;

        public bool orthographic
        {
            get { return m_Orthographic; }
            set { m_Orthographic = value; }
        }

        // The first enabled camera on an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Scene.AllInHierarchyOrder())
                {
                    if (!go.activeInHierarchy || !go.CompareTag("MainCamera"))
                        continue;
                    foreach (Camera camera in go.GetComponents<Camera>())
                        if (camera.enabled)
                            return camera;
                }
                return null;
            }
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return new Ray(new Vector3(position.x, position.y, transform.position.z));
        }
    }
}
