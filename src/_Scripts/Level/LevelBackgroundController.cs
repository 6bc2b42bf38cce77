/*
 * Scrolls five background layers to the left, each at its own fraction of one base speed, so
 * nearer and farther layers drift at different rates. SetSpeed must run before MoveBackgrounds,
 * which is meant to be called once per frame; Restart snaps every layer back to the origin.
 */
using UnityEngine;

namespace Assets._Scripts.Level {
    public class LevelBackgroundController : MonoBehaviour {

        [SerializeField] private GameObject _bg0;
        [SerializeField] private GameObject _bg1;
        [SerializeField] private GameObject _bg2;
        [SerializeField] private GameObject _bg3;
        [SerializeField] private GameObject _bg4;

        private float _speedBg0;
        private float _speedBg1;
        private float _speedBg2;
        private float _speedBg3;
        private float _speedBg4;

        /// <summary>
        /// The speed is split across the layers by fixed divisors. For example, speed 8 gives layer
        /// 0 eight units per second, layer 1 one unit, layer 2 about 0.62, layer 3 about 0.38 and
        /// layer 4 about 0.24.
        /// </summary>
        public void SetSpeed(int speed) {
            _speedBg0 = speed;
            _speedBg1 = speed / 8f;
            _speedBg2 = speed / 13f;
            _speedBg3 = speed / 21f;
            _speedBg4 = speed / 34f;
        }

        /// <summary>
        /// Each step is scaled by Time.deltaTime, so the distance covered per second does not
        /// depend on the frame rate.
        /// </summary>
        public void MoveBackgrounds() {
            MoveBg0();
            MoveBg1();
            MoveBg2();
            MoveBg3();
            MoveBg4();
        }

        private void MoveBg0() {
            _bg0.transform.position += Vector3.left * _speedBg0 * Time.deltaTime;
        }

        private void MoveBg1() {
            _bg1.transform.position += Vector3.left * _speedBg1 * Time.deltaTime;
        }

        private void MoveBg2() {
            _bg2.transform.position += Vector3.left * _speedBg2 * Time.deltaTime;
        }

        private void MoveBg3() {
            _bg3.transform.position += Vector3.left * _speedBg3 * Time.deltaTime;
        }

        private void MoveBg4() {
            _bg4.transform.position += Vector3.left * _speedBg4 * Time.deltaTime;
        }

        /// <summary>
        /// x and y go back to zero, but each layer keeps its own z so the layers stay in the same
        /// front-to-back order.
        /// </summary>
        public void Restart() {
            _bg0.transform.position = new Vector3(0, 0, _bg0.transform.position.z);
            _bg1.transform.position = new Vector3(0, 0, _bg1.transform.position.z);
            _bg2.transform.position = new Vector3(0, 0, _bg2.transform.position.z);
            _bg3.transform.position = new Vector3(0, 0, _bg3.transform.position.z);
            _bg4.transform.position = new Vector3(0, 0, _bg4.transform.position.z);
        }
    }
}
