/*
 * Makes the camera orthographic with orthographicSize set to half its pixel height, so one world
 * unit spans one screen pixel; a view 1080 pixels tall gets size 540. With autoSetUniform set, it
 * repeats this after every frame, in the editor too.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent (typeof (Camera))]

internal class Ortho2dCamera : MonoBehaviour{
        [SerializeField] 
        private bool autoSetUniform;
        [SerializeField] private bool uniform = true;

        void Awake() {
            GetComponent<Camera>().orthographic = true;
            if(uniform) {
                SetUniform();
            }
        }

        void LateUpdate() {
            if(autoSetUniform && uniform) {
                SetUniform();
            }
        }

        private void SetUniform() {
            float height = GetComponent<Camera>().pixelHeight / 2f;
            if(height != GetComponent<Camera>().orthographicSize) {
                GetComponent<Camera>().orthographicSize = height;
            }
        }
}
