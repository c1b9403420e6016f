/*
 * Manages collectible items: one handler per child of a container, checked against player
 * positions each time CheckPickUp is called. An item within 1 unit of a checked position plays an
 * effect and a sound, is destroyed, adds a crown or key to the UI counters when its SavePickObj
 * says so, and leaves an empty slot in the list. Items marked with the gravity state get a 2D
 * rigidbody and circle collider at setup so they fall under physics.
 */
using System.Collections.Generic;
using UnityEngine;

namespace proEscapeMasters
{
    public class PickupObjectHandle
    {
        private MainMono Com;
        private List<SinglePickupHandle> m_listPick;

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

        public void CheckPickUp(List<SinglePlayerHandle> list)
        {
            __CheckPickUp(list);
        }

        public void CheckPickUp(Vector3 play)
        {
            __CheckPickUp(play);
        }

        private void __CheckPickUp(List<SinglePlayerHandle> list)
        {
            // Each player's position goes through the single-position check in list order, so when
            // two players are in reach the first one in the list takes the item.
            if (list != null && m_listPick != null && m_listPick.Count > 0 && list.Count>0)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    __CheckPickUp(list[i].GetPlayerPos());
                }
            }
        }
        private void __CheckPickUp(Vector3 play)
        {
            if (m_listPick != null && m_listPick.Count > 0)
            {
                for (int i = 0; i < m_listPick.Count; i++)
                {

                    // Items closer than 1 unit are taken; null slots belong to items already
                    // taken.
                    if (m_listPick[i] != null && Vector3.Distance(play, m_listPick[i].GetPos()) < 1f)
                    {
                        m_listPick[i].PickUp();
                        m_listPick[i].RemoveAtAll();
                        // The slot is set to null instead of removed, so the loop's indices stay
                        // valid and the taken item is skipped by later checks and by RemoveAtAll.
                        m_listPick[i] = null;
                    }
                }
            }
        }

        private void __Init(Transform trans)
        {
            if (trans)
            {
                m_listPick = new List<SinglePickupHandle>();
                foreach (Transform t in trans)
                {
                    var handle = new SinglePickupHandle();
                    handle.Init(t);
                    m_listPick.Add(handle);
                }
            }
        }

        private void __RemoveAtAll()
        {
            if (m_listPick != null && m_listPick.Count > 0)
            {
                for (int i = 0; i < m_listPick.Count; i++)
                {
                    if (m_listPick[i] != null)
                    {
                        m_listPick[i].RemoveAtAll();
                    }
                }
            }
            m_listPick = null;
        }
    }

    /// <summary>
    /// Per-item settings placed on the item object: whether it falls under physics and which
    /// counter it adds to.
    /// </summary>
    public class SavePickObj : MonoBehaviour
    {
        public PickUpGravityState GravityState;
        public PickUpState State;
    }

    public class SinglePickupHandle
    {
        private Transform m_tran;
        private SavePickObj m_data;
        /// <summary>
        /// Copied from SavePickObj at setup; without that component it keeps the enum's default
        /// value.
        /// </summary>
        private PickUpGravityState m_state;

        public void Init(Transform tran)
        {
            __Init(tran);
        }

        public void RemoveAtAll()
        {
            __RemoveAtAll();
        }

        public Vector3 GetPos()
        {
            return __GetPos();
        }

        public void PickUp()
        {
            __PickUp();
        }

        private void __Init(Transform tran)
        {
            m_tran = tran;
            m_data = m_tran.GetComponent<SavePickObj>();
            if (m_data != null)
            {
                m_state = m_data.GravityState;
            }

            StateInit();
        }

        private void StateInit()
        {
            // Only gravity items get physics components and brush the ground at their starting
            // spot.
            if (m_state == PickUpGravityState.Gravity && m_tran != null)
            {
                m_tran.gameObject.AddComponent<Rigidbody2D>();
                m_tran.gameObject.AddComponent<CircleCollider2D>();
                MainManager.Instance.GroundBrush(__GetPos(), false);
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

        private void __PickUp()
        {
            // Effect and sound are played for the item; its position is read here, before
            // DestroyObj is called.
            MainManager.Instance.ShowEffect("PickUp", m_tran.transform.position, Vector3.zero, 2f, null);
            MainManager.Instance.DestroyObj(m_tran.gameObject);
            MainManager.Instance.PlayAudio((int)AudioType.ToolOne);

            if (m_data != null)
            {
                // Only Crown and Key items change a UI counter, each by one; other states give
                // only the effect and sound.
                if(m_data.State == PickUpState.Crown)
                {
                    UIManager.Instance.IncomeExpensesCrown(1);
                }
                else if (m_data.State == PickUpState.Key)
                {
                    UIManager.Instance.IncomeExpensesKey(1);
                }
            }
        }

        private void __RemoveAtAll()
        {
            // References are cleared so the handler no longer points at the destroyed object.
            m_data = null;
            if (m_tran != null)
            {
                MainManager.Instance.DestroyObj(m_tran.gameObject);
            }
            m_tran = null;
        }
    }
}
