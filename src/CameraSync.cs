/*
 * Makes the camera follow the digger and can put it back at the position it had on Start.
 */
using UnityEngine;
namespace Digger
{
    public class CameraSync : MonoBehaviour
    {
        [SerializeField] Camera _camera;
        [SerializeField] Digger _digger;

        private float _targetFOV;

        static Vector2 _fovRange = new Vector2(7.5f, 9.5f);
        static float _sizeThreashold = 3;
        static float _maxSize = 4;

        Vector3 _defaultPosition = Vector3.zero;

        static float _fovTransitionSpeed = 0.2f;

        [SerializeField]
        private float _smoothDumpTime = 0.2f;
        
        void Start()
        {
            MonoSingleton<Game>.Instance.CameraSync = this;
            // Captured once, and Reset restores exactly this position.
            _defaultPosition = _camera.transform.position;
        }

        public void Reset()
        {
            _camera.transform.position = _defaultPosition;
        }

        /// <summary>
        /// The digger's x is copied on every call, but y is lowered only when the digger is below
        /// the camera, so the camera follows downward and never rises again until Reset.
        /// </summary>
        public void Sync()
        {
            Vector3 position = _camera.transform.position;
            position.x = _digger.transform.position.x;
            if (position.y > _digger.transform.position.y)
            {
                position.y = _digger.transform.position.y;
            }
            _camera.transform.position = position;
        }

        public Camera GetCamera()
        {
            return _camera;
        }

    }
}
