/*
 * Builds one door handler per child of the given transform and numbers the doors from 1 in child
 * order. Each CheckDoor call measures the player's distance to every door and enters each door
 * closer than 1.5 units. Entering a door sends the door position and id to MainManager, then sends
 * the door position, the position of its "TargetPoint" child and the id to the player. RemoveAtAll
 * hands each door's objects to MainManager.DestroyObj and drops the list. Init must run before
 * CheckDoor can find any door.
 */
using UnityEngine;
using System.Collections.Generic;

namespace proEscapeMasters
{
    public class DoorHandle
    {
        private MainMono Com;
        /// <summary>
        /// Null until Init receives a non-null transform, and null again after RemoveAtAll; each
        /// method checks for this before using it.
        /// </summary>
        private List<SingleDoorHandle> m_listDoor;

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

        public void CheckDoor(SinglePlayerHandle play)
        {
            __CheckDoor(play);
        }

        private void __CheckDoor(SinglePlayerHandle play)
        {
            if (m_listDoor != null && m_listDoor.Count > 0)
            {
                for (int i = 0; i < m_listDoor.Count; i++)
                {
                    if (m_listDoor[i] != null)
                    {
                        // The radius is a fixed 1.5 with strict less-than, so a player exactly 1.5
                        // away does not enter. Every door in range is entered in list order during
                        // the same call. For example, a player at (0,0,0) and a door at (1,1,0)
                        // are about 1.41 apart, so that door is entered.
                        if (Vector3.Distance(play.GetPlayerPos(), m_listDoor[i].GetPos()) < 1.5f)
                        {
                            m_listDoor[i].EnterDoor(play);
                        }
                    }
                }
            }
        }

        private void __Init(Transform trans)
        {
            if (trans)
            {
                // Incremented before it is assigned, so the first child gets id 1 and the second
                // gets id 2. Numbering starts again at 1 on each Init.
                int doorID = 0;
                m_listDoor = new List<SingleDoorHandle>();
                foreach (Transform door in trans)
                {
                    doorID++;
                    SingleDoorHandle newDoor = new SingleDoorHandle();
                    newDoor.Init(door);
                    newDoor.__SetDoorId(doorID);
                    m_listDoor.Add(newDoor);
                }
            }
        }

        private void __RemoveAtAll()
        {
            if (m_listDoor != null)
            {
                if (m_listDoor.Count > 0)
                {
                    for (int i = 0; i < m_listDoor.Count; i++)
                    {
                        m_listDoor[i].RemoveAtAll();
                    }
                }
            }
            // Cleared even when the list was never built, so CheckDoor does nothing until Init
            // runs again.
            m_listDoor = null;

        }
    }

    public class SingleDoorHandle
    {
        private Transform tran;
        private Transform m_tranTarget;
        /// <summary>
        /// Stays 0 until __SetDoorId is called; DoorHandle assigns ids starting at 1 right after
        /// Init.
        /// </summary>
        private int m_doorId;

        public void Init(Transform tran)
        {
            __Init(tran);
        }

        public void RemoveAtAll()
        {
            __RemoveAtAll();
        }

        public void EnterDoor(SinglePlayerHandle play)
        {
            __EnterDoor(play);
        }

        public Vector3 GetPos()
        {
            return __GetPos();
        }

        public void __SetDoorId(int id)
        {
            m_doorId = id;
        }

        private void __RemoveAtAll()
        {
            // Unity's implicit bool check skips a transform that was never set or whose object is
            // already destroyed; the same check guards the target point.
            if (tran)
            {
                MainManager.Instance.DestroyObj(tran.gameObject);
            }
            if (m_tranTarget)
            {
                MainManager.Instance.DestroyObj(m_tranTarget.gameObject);
            }
            
        }

        private void __Init(Transform trans)
        {
            tran = trans;
            // Each door needs a direct child named "TargetPoint". Find returns null when there is
            // none, and reading .transform from that null throws.
            m_tranTarget = trans.Find("TargetPoint").transform;
        }

        private void __EnterDoor(SinglePlayerHandle play)
        {
            // MainManager is told first and the player second; both calls use the same world
            // position and id, and only the player also gets the target point's position.
            if (play != null)
            {
                MainManager.Instance.EnterDoor(tran.position, m_doorId);
                play.EnterDoor(tran.position, m_tranTarget.position,m_doorId);
            }
        }

        private Vector3 __GetPos()
        {
            if (tran != null)
            {
                return tran.position;
            }
            return Vector3.zero;
        }
        
    }
}
