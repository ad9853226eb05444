using UnityEngine;

namespace PixelCrushers.DialogueSystem
{
    /// <summary>
    /// A guard. He stands until a path is handed to him, then walks to its points in turn and stops
    /// at the last one.
    /// </summary>
    public class Straznik : MonoBehaviour
    {
        public GameObject path;
        public float predkosc = 2f;
        private int punkt = 0;

        void Update()
        {
            if (path == null || punkt >= path.transform.childCount)
                return;
            Vector3 cel = path.transform.GetChild(punkt).position;
            transform.position = Vector3.MoveTowards(transform.position, cel, predkosc * Time.deltaTime);
            if (transform.position.Equals(cel))
                punkt++;
        }
    }
}
