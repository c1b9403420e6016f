/*
 * Base for UI panels. A subclass sets its resource path with ABpath in its constructor. Create
 * then builds the panel object through UIManager and runs the _OnInit, _OnShow and _AddEvent hooks
 * in that order. DestroyMyself runs _OnDestroy before destroying the object, and RemoveAtAll only
 * forwards to the _RemoveAtAll hook.
 */
using UnityEngine;

namespace proEscapeMasters
{

    public class BasePanel : IBasePanel
    {
        public GameObject m_myGo;
        public Transform m_myTran;
        protected MainMono Com;
        protected string m_path;
        protected panelLevel m_level;
        public void ABpath(string str)
        {
            m_path = str;
        }
        public void SetLevel(panelLevel _level)
        {
            m_level = _level;
        }
        public void Create(panelLevel _level)
        {
            __CreateMyself(m_path, _level);
        }

        public void RemoveAtAll()
        {
            _RemoveAtAll();
        }
        public void DestroyMyself()
        {
            _DestroyMyself();
        }
        public void SetCom(MainMono com)
        {
            Com = com;
        }
        public void OnShow()
        {
            _OnShow();
        }
        protected virtual void __CreateMyself(string str, panelLevel level)
        {
            // The object is built only when none exists, so a second Create reuses the object but
            // still reruns all three hooks.
            if (m_myGo == null)
            {
                m_myGo = UIManager.Instance.CreatePanel(str, level);
                m_myTran = m_myGo.transform;
                m_myGo.transform.localPosition = Vector3.zero;
            }
            _OnInit();
            _OnShow();
            _AddEvent();
        }

        protected virtual void _OnInit() { }
        protected virtual void _OnShow() { }

        protected virtual void _RemoveAtAll() { }
        protected virtual void _AddEvent() { }
        protected virtual void _OnDestroy() { }
        protected virtual void _DestroyMyself()
        {
            // Nulling m_myGo after Destroy lets a later Create build a fresh object instead of
            // reusing the destroyed one.
            _OnDestroy();
            Object.Destroy(m_myGo);
            m_myGo = null;
        }
    }
}
