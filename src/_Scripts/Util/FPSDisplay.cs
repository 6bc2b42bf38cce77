/*
 * Draws a frame-rate readout in the top-left corner, coloured by speed, and keeps it across scene
 * loads.
 */
using UnityEngine;

namespace Assets._Scripts.Util
{
    public class FPSDisplay : MonoBehaviour
    {
        float _deltaTime = 0.0f;

        private Color _textColor;

        private void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }

        void Update()
        {
            // Moving average: each frame closes 10% of the gap, so 0.02 s followed by a 0.03 s
            // frame gives 0.021 s.
            _deltaTime += (Time.deltaTime - _deltaTime) * 0.1f;
        }

        void OnGUI()
        {
            int w = Screen.width, h = Screen.height;

            GUIStyle style = new GUIStyle();

            float msec = _deltaTime * 1000.0f;
            float fps = 1.0f / _deltaTime;
            Rect rect = new Rect(0, 0, w, h * 2f / 100);
            style.alignment = TextAnchor.UpperLeft;
            style.fontSize = h * 3 / 100;

            _textColor = Color.green;

            // Green at 50 fps and above, yellow from 30 to below 50, red below 30.
            if (fps < 50){
                _textColor = Color.yellow;
            }

            if (fps < 30)
            {
                _textColor = Color.red;
            }

            style.normal.textColor = _textColor;

            string text = string.Format("{1:0.} fps ({0:0.0} ms)", msec, fps);
            GUI.Label(rect, text, style);
        }
    }
}
