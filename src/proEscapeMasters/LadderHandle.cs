/*
 * Builds one ladder handler per child of a level's ladder container, tints each ladder's model
 * pieces from a color table, and moves a player onto a ladder when the player stands near its
 * base. Init must come first: it fills the list that TakeLadder, the color pass and RemoveAtAll
 * walk, and each of those does nothing while the list is null or empty. RemoveAtAll destroys every
 * ladder object and nulls the list, so the handler needs a new Init before it acts again.
 */
using System.Collections.Generic;
using UnityEngine;

namespace proEscapeMasters
{
    //梯子
    public class LadderHandle
    {
        private MainMono Com;
        /// <summary>
        /// Stays null until Init gets a non-null container, and is set back to null by RemoveAtAll.
        /// </summary>
        private List<SingleLadderHandle> m_listLadder;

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

        public void TakeLadder(SinglePlayerHandle play)
        {
            __TakeLadder(play);
        }
        
        private void __Init(Transform trans,SelectColorGroup col)
        {
            if (trans)
            {
                m_listLadder = new List<SingleLadderHandle>();
                foreach (Transform t in trans)
                {
                    var handle = new SingleLadderHandle();
                    handle.Init(t);
                    m_listLadder.Add(handle);
                }
                // Colors are applied only after all ladders exist, because the color pass walks
                // the whole list.
                __SetColor(col);
            }
        }

        private void __SetColor(SelectColorGroup col)
        {
            if (m_listLadder != null && m_listLadder.Count > 0)
            {
                for (int i = 0; i < m_listLadder.Count; i++)
                {
                    m_listLadder[i].SetColor(col);
                }
            }
        }

        private void __TakeLadder(SinglePlayerHandle play)
        {
            if (m_listLadder!=null&&m_listLadder.Count>0)
            {
                for (int i = 0; i < m_listLadder.Count; i++)
                {
                    
                    // A ladder fires only when its base is under 0.5 units from the player and the
                    // player is in the normal state; every ladder that passes in one call is
                    // triggered.
                    if(m_listLadder[i] != null && Vector3.Distance(m_listLadder[i].GetPos(), play.GetPlayerPos()) < 0.5f && play.GetStatic() == PlayerStatic.normal)
                    {
                        m_listLadder[i].TakeLadder(play);
                    }
                }
            }
        }

        private void __RemoveAtAll()
        {
            if (m_listLadder != null && m_listLadder.Count > 0)
            {
                for (int i = 0; i < m_listLadder.Count; i++)
                {
                    m_listLadder[i].RemoveAtAll();
                }
            }
            m_listLadder = null;
        }
    }

    public class SingleLadderHandle
    {
        private Transform m_tran;
        private Transform m_tranEndPos;
        private Color[] m_colsGround;
        private Color m_colCurGround;
        private ColorGroup CurSelectColor;

        public void Init(Transform tran)
        {
            __Init(tran);
        }

        public void RemoveAtAll()
        {
            __RemoveAtAll();
        }

        public void TakeLadder(SinglePlayerHandle play)
        {
            __LadderTake(play);
        }

        public Vector3 GetPos()
        {
            return __GetPos();
        }

        public void SetColor(SelectColorGroup col)
        {
            __SetColor(col);
        }

        private void __LadderTake(SinglePlayerHandle play)
        {
            if (play.GetStatic() == PlayerStatic.normal)
            {
                // Climb time is the base-to-end distance divided by 3, a fixed speed of 3 units
                // per second: a ladder 6 units tall takes 2 seconds.
                float _time = Vector3.Distance(m_tran.position, m_tranEndPos.position) / 3f;
                // The player is snapped onto the ladder's base before the climb toward the end
                // point begins.
                play.SetPos(m_tran.position);
                play.LadderState(m_tranEndPos.position, _time);
            }
        }

        private void __RemoveAtAll()
        {
            MainManager.Instance.DestroyObj(m_tran.gameObject);
        }

        private Vector3 __GetPos()
        {
            if (m_tran != null)
            {
                return m_tran.position;
            }
            return Vector3.zero;
        }

        private void __SetColor(SelectColorGroup col)
        {
            var model = m_tran.Find("Model");
            CurSelectColor = col.Color;
            m_colsGround = CommonHandle.m_colsLadder;
            // The ColorGroup value is cast to an index into the shared ladder color table, so the
            // table needs an entry for every value used.
            m_colCurGround = m_colsGround[(int)CurSelectColor];
            foreach (Transform t in model)
            {
                // Every direct child of the Model node gets the color on its own material
                // instance, which Unity creates on first access through the material property.
                t.GetComponent<MeshRenderer>().material.SetColor("_Color", m_colCurGround);
            }
        }

        private void __Init(Transform trans)
        {
            m_tran = trans;
            // The End child marks where the climb stops; it is looked up here and then hidden, so
            // it serves only as a position.
            m_tranEndPos = trans.Find("End");
            // Brushes the ground at the ladder's base, without animation, when the ladder is set
            // up.
            MainManager.Instance.GroundBrush(__GetPos(), false);
            m_tranEndPos.gameObject.SetActive(false);
        }

        private void __CreateSand(Vector3 pos)
        {

        }

    }
}
