/*
 * Keeps one SingleBreakHandle per direct child of a container, each tinted with the given color
 * group, and breaks those near a point when BreakCheck is called. RemoveAtAll destroys them and
 * drops the list, after which checks do nothing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace proEscapeMasters
{
    public class BreakHandle
    {
        private MainMono Com;

        private List<SingleBreakHandle> m_listBreak;
        public void SetCom(MainMono com)
        {
            Com = com;
        }

        public void Init(Transform tran,SelectColorGroup col)
        {
            __Init(tran,col);
        }

        public void RemoveAtAll()
        {
            __RemoveAtAll();
        }


        public void BreakCheck(Vector3 pos,bool bo)
        {
            __BreakCheck(pos,bo);
        }

        private void __Init(Transform trans, SelectColorGroup col)
        {
            if (trans)
            {
                m_listBreak = new List<SingleBreakHandle>();
                foreach(Transform item in trans)
                {
                    SingleBreakHandle SBH = new SingleBreakHandle();
                    SBH.Init(item,col);
                    m_listBreak.Add(SBH);
                }             
            }
        }
        private void __BreakCheck(Vector3 pos, bool bo)
        {
            if (m_listBreak != null && m_listBreak.Count > 0)
            {
                for (int i = 0; i < m_listBreak.Count; i++)
                {
                    // A piece breaks when pos lies within its own range (3.0 if it has no
                    // SaveBreak) and its CanMouseBreak flag equals bo, so click and non-click
                    // callers each reach only their own pieces. A piece that has already broken
                    // ignores later calls.
                    if (m_listBreak[i] != null && Vector3.Distance(m_listBreak[i].GetPos(), pos) < m_listBreak[i].GetRange() && bo == m_listBreak[i].GetUseClick())
                    {
                        m_listBreak[i].Break(pos);

                    }
                }
            }
        }

        private void __RemoveAtAll()
        {
            if(m_listBreak != null && m_listBreak.Count > 0)
            {
                for ( int i = 0; i < m_listBreak.Count; i++)
                {
                    m_listBreak[i].RemoveAtAll();
                }
            }
            m_listBreak = null;
        }
    }
}
