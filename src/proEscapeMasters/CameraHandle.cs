using UnityEngine;
using DG.Tweening;

namespace proEscapeMasters
{
    /// <summary>
    /// Main camera control: placement, timed moves, a smooth follow of a target, field of view and
    /// background colour. It works on Camera.main, taken in SetCom.
    /// </summary>
    public class CameraHandle
    {
        private MainMono Com;
        private Camera m_camera;
        private Vector3 m_v3Target;
        private bool m_isFollow;

        public void SetCom(MainMono com)
        {
            Com = com;
            m_camera = Camera.main;
        }

        public void SetCameraPos(Vector3 pos)
        {
            __SetPos(pos);
        }

        /// <summary>
        /// Snaps the camera there, z included; the follow target is kept.
        /// </summary>
        public void SetMandatoryCamera(Vector3 pos)
        {
            __SetPos(pos);
        }

        public void SetMandatoryCameraRota(Vector3 rota)
        {
            m_camera.transform.rotation = Quaternion.Euler(rota);
        }

        public void AnimSetToPos(Vector3 pos, float time, System.Action callback)
        {
            m_camera.transform.DOMove(pos, time).OnComplete(() =>
            {
                if (callback != null)
                {
                    callback();
                }
            });
        }

        /// <summary>
        /// Only stores the follow target; FixedUpdate moves toward it.
        /// </summary>
        public void AnimSetToPos2(Vector3 pos)
        {
            m_v3Target = pos;
            m_isFollow = true;
        }

        public void FixedUpdate()
        {
            __Follow();
        }

        public void SetFieldOfView(float view, float time)
        {
            m_camera.DOFieldOfView(view, time);
        }

        public void SetCameraBgColor(Color cor)
        {
            m_camera.backgroundColor = cor;
        }

        public void RemoveAtAll()
        {
            m_isFollow = false;
        }

        private void __SetPos(Vector3 pos)
        {
            m_camera.transform.position = pos;
        }

        /// <summary>
        /// Each step covers 5 x deltaTime of the remaining distance, so the camera eases in behind
        /// the target.
        /// </summary>
        private void __Follow()
        {
            if (m_isFollow)
            {
                __SetPos(Vector3.Lerp(m_camera.transform.position, m_v3Target, 5f * Time.deltaTime));
            }
        }
    }
}
