/*
 * Handles static spike traps: one handler per child of a container, each brushing the ground at
 * its spot on setup. CheckNail compares a player's position with every nail and, for each one
 * close enough, calls its Puncture and hits the player for 100. Nails stay in the list after a
 * hit, so a player who stays in range is hit again on each later check; RemoveAtAll destroys them
 * all and nulls the list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace proEscapeMasters
{
    public class NailHandle
    {
        private MainMono Com;
        private List<SingleNailHandle> m_listNail;

        public void SetCom(MainMono com)
        {
            Com = com;
        }

        public void Init(Transform tran)
        {
            __Init(tran);
        }

        public void RemoveAtAll()
        {
            __RemoveAtAll();
        }

        public void CheckNail(SinglePlayerHandle play)
        {
            __CheckNail(play);
        }

        private void __Init(Transform trans)
        {
            if (trans)
            {
                m_listNail = new List<SingleNailHandle>();
                foreach (Transform t in trans)
                {
                    var handle = new SingleNailHandle();
                    handle.Init(t);
                    m_listNail.Add(handle);
                }
            }
        }

        private void __CheckNail(SinglePlayerHandle play)
        {
            if (m_listNail != null && m_listNail.Count > 0)
            {
                for (int i = 0; i < m_listNail.Count; i++)
                {
                   
                    // The player's position is raised by 0.1 on y before the 0.7 radius test; a
                    // player 0.6 directly above a nail gives a distance of 0.7 and is not hit.
                    if(m_listNail[i] != null && Vector3.Distance(m_listNail[i].GetPos(), play.GetPlayerPos()+new Vector3(0,0.1f,0)) < 0.7f){
                        m_listNail[i].Puncture();
                        // Each nail in range adds its own 100 damage, so two nails near the player
                        // hit twice in one call.
                        play.AttackPlayer(100);
                    }
                }
            }
        }

        private void __RemoveAtAll()
        {
            if (m_listNail != null && m_listNail.Count > 0)
            {
                for (int i = 0; i < m_listNail.Count; i++)
                {
                    m_listNail[i].RemoveAtAll();
                }
            }
           m_listNail = null;
        }
    }


    public class SingleNailHandle
    {
        private Transform m_tran;

        public void Init(Transform tran)
        {
            __Init(tran);
        }

        public void RemoveAtAll()
        {
            __RemoveAtAll();
        }
       
        public void Puncture()
        {
            __Puncture();
        }
        public Vector3 GetPos()
        {
            return __GetPos();
        }

        private void __Puncture()
        {
            
        }

        private void __RemoveAtAll()
        {
            // Guarded so a nail whose transform is already gone is skipped.
            if (m_tran)
            {
                MainManager.Instance.DestroyObj(m_tran.gameObject);
            }
        }

        private Vector3 __GetPos()
        {
            if (m_tran != null)
            {
                return m_tran.position;
            }
            return Vector3.zero;
        }

        private void __Init(Transform trans)
        {
            m_tran = trans;
            MainManager.Instance.GroundBrush(__GetPos(), false);
        }
    }

}
