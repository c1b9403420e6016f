/*
 * Builds one SingleBombHandle per direct child of a bomb container, tests a player against each on
 * demand and gives the player any bomb in reach, then destroys them all at level end. Until Init
 * builds the list, and after RemoveAtAll clears it, CheckBomb does nothing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace proEscapeMasters
{
    public class BombHandle
    {
        private MainMono Com;

        private List<SingleBombHandle> m_listBomb;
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


        public void CheckBomb(SinglePlayerHandle play)
        {
            __CheckBomb(play);
        }

        private void __Init(Transform trans)
        {
            if (trans)
            {
                m_listBomb = new List<SingleBombHandle>();
                foreach(Transform item in trans)
                {
                    SingleBombHandle SBH = new SingleBombHandle();
                    SBH.Init(item);
                    m_listBomb.Add(SBH);
                }             
            }
        }
        private void __CheckBomb(SinglePlayerHandle play)
        {
            if (m_listBomb != null && m_listBomb.Count > 0)
            {
                for (int i = 0; i < m_listBomb.Count; i++)
                {
                    // The bomb is lifted 0.5 inside GetPos and the player 0.25 here, so with both
                    // at (0,0,0) they measure 0.25 apart, inside the 0.9 radius. Taken bombs are
                    // inactive and players outside the normal state are skipped, so each bomb is
                    // handed over once.
                    if (m_listBomb[i] != null && Vector3.Distance(m_listBomb[i].GetPos(), play.GetPlayerPos() + new Vector3(0, 0.25f, 0)) < 0.9f && m_listBomb[i].GetActivity() && play.GetStatic() == PlayerStatic.normal)
                    {
                        m_listBomb[i].Take();
                        play.GetBomb(m_listBomb[i]);
                    }
                }
            }
        }

        private void __RemoveAtAll()
        {
            if(m_listBomb != null && m_listBomb.Count > 0)
            {
                for ( int i = 0; i < m_listBomb.Count; i++)
                {
                    m_listBomb[i].RemoveAtAll();
                }
            }
            m_listBomb = null;
        }
    }
}
