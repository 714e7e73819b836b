// Stand-in for UnityEngine.Camera and UnityEngine.Screen (Unity engine): orthographic math on a fixed-size landscape screen.
using System;

namespace UnityEngine
{
    // The screen has a fixed size. The game is laid out for landscape (DataCenter scales the board
    // for aspects 4:3 to 16:9), so the screen is 1280 x 720 (16:9).
    public static class Screen
    {
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
    }

    // An orthographic camera looking along its transform's forward (+z when unrotated).
    // Screen (0,0) is the bottom-left corner, (Screen.width, Screen.height) the top-right;
    // a screen point's z is its distance in front of the camera.
    public class Camera : Behaviour
    {
        public Camera() { orthographicSize = 5f; }

        // Half the height of the view in world units.
        public float orthographicSize { get; set; }

        public float aspect { get { return (float)Screen.width / Screen.height; } }

        // The enabled camera on the active GameObject tagged "MainCamera", else null.
        public static Camera main
        {
            get
            {
                GameObject go = GameObject.FindGameObjectWithTag("MainCamera");
                if (go == null) return null;
                Camera cam = go.GetComponent<Camera>();
                if (cam == null || !cam.enabled) return null;
                return cam;
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float h = orthographicSize * 2f;
            float w = h * aspect;
            Vector3 local = new Vector3(
                (position.x / Screen.width - 0.5f) * w,
                (position.y / Screen.height - 0.5f) * h,
                position.z);
            return transform.rotation * local + transform.position;
        }

        // Used by the console player to find where an object is on screen.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            float h = orthographicSize * 2f;
            float w = h * aspect;
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3(
                (local.x / w + 0.5f) * Screen.width,
                (local.y / h + 0.5f) * Screen.height,
                local.z);
        }
    }
}
