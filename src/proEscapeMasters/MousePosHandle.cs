/*
 * Drives painting from the left mouse button once Init has registered the per-frame update with
 * MainManager. While DrawSwitch has drawing on, each frame the button is held casts a ray from the
 * main camera through the cursor. The hit point goes to the ground brush and the break check. A
 * press also sets every player to normal and starts audio 6, and releasing the button stops audio
 * 6 whether or not drawing is on.
 */
using UnityEngine;
using UnityEngine.EventSystems;
namespace proEscapeMasters
{
    /// <summary>
    /// Note mouse move;
    /// </summary>
    public class MousePosHandle
    {
        private MainMono Com;
        private Vector2 m_v2Scene;
        private bool m_isDraw;
        /// <summary>
        /// init;
        /// </summary>
        public void Init()
        {
            __Init();
        }
        public  void SetCom(MainMono com)
        {
            __SetCom(com);
        }
        public void RemoveAtAll()
        {
            __RemoveAtAll();
        }
        public void DrawSwitch(bool bo)
        {
            m_isDraw = bo;
        }
        public void __Init()
        {
            MainManager.Instance.RegisterUpdate(__Update);
            // The screen size is read once here, so it does not follow later resolution changes.
            m_v2Scene = new Vector2(UnityEngine.Screen.width,Screen.height);
        }
        public void __SetCom(MainMono com)
        {
            Com = com;
        }
        private void __Update()
        {
            if (Input.GetMouseButton(0))
            {
                __HitBrushGround();
            }
            if (Input.GetMouseButtonDown(0))
            {
               __ActivityPlay();
                if (m_isDraw)
                {
                    MainManager.Instance.PlayAudio(6, false);
                }
            }
            if (Input.GetMouseButtonUp(0))
            {
                MainManager.Instance.StopAudio(6);
            }
        }
        private void __ActivityPlay()
        {
            if (!m_isDraw)
            {
                return;
            }
            MainManager.Instance.SetAllPlayerState(PlayerStatic.normal);
        }
        private void __HitBrushGround()
        {
            if (!m_isDraw)
            {
                return;
            }
            RaycastHit _hit;
            // A ray that hits no collider does nothing for that frame.
            if (Physics.Raycast(Camera.main.ScreenPointToRay(UnityEngine.Input.mousePosition),out _hit))
            {
                MainManager.Instance.GroundBrush(_hit.point,true);
                MainManager.Instance.BreakCheck(_hit.point, true);
            }
        }
        private void __RemoveAtAll()
        {

        }
    }
}
