/*
 * Gives floating flappers buoyancy. FlapperHandle builds one SingleFlapperHandle per child and
 * registers its __Update with MainManager; each call runs every flapper's buoyancy step.
 * WaterPosCheck reports go to all flappers. Each flapper copies the Gravity of the SaveFlapper on
 * its "WaterPoint" child into its Rigidbody2D gravity scale. A flapper switches swimming on or off
 * when a report names that WaterPoint. While swimming, each update adds upward velocity and clamps
 * the vertical speed. RemoveAtAll destroys the flapper objects, drops the list and unregisters the
 * update.
 */
using UnityEngine;
using System.Collections.Generic;

namespace proEscapeMasters
{
    public class FlapperHandle 
    {
        private MainMono Com;
        private List<SingleFlapperHandle> m_listFlapper;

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

        public void WaterPosCheck(Transform tran,bool bo)
        {
            __WaterPosCheck(tran,bo);
        }


        private void __Init(Transform trans)
        {
            if (trans)
            {
                m_listFlapper = new List<SingleFlapperHandle>();
                foreach (Transform flapper in trans)
                {
                    SingleFlapperHandle newFlapper = new SingleFlapperHandle();
                    newFlapper.Init(flapper);
                    m_listFlapper.Add(newFlapper);
                }

                // Registered only when trans is non-null. __RemoveAtAll unregisters the same
                // method group whether or not it was registered.
                MainManager.Instance.RegisterUpdate(__Update);
            }
        }

        private void __Update()
        {
            if (m_listFlapper != null && m_listFlapper.Count > 0)
            {
                for (int i = 0; i < m_listFlapper.Count; i++)
                {
                    m_listFlapper[i].Update();
                }
            }
        }

        private void __RemoveAtAll()
        {
            if (m_listFlapper != null)
            {
                if (m_listFlapper.Count > 0)
                {
                    for (int i = 0; i < m_listFlapper.Count; i++)
                    {
                        m_listFlapper[i].RemoveAtAll();
                    }
                }
            }
            m_listFlapper = null;

            MainManager.Instance.UnregisterUpdate(__Update);
        }

        /// <summary>
        /// Every flapper receives the report and filters by its own WaterPoint, so a given
        /// transform changes only the flapper that owns it.
        /// </summary>
        private void __WaterPosCheck(Transform tran,bool bo)
        {
            if (m_listFlapper != null && m_listFlapper.Count > 0)
            {
                for (int i = 0; i < m_listFlapper.Count; i++)
                {
                    m_listFlapper[i].WaterPosCheck(tran,bo);
                }
            }
        }
    }

    public class SaveFlapper:MonoBehaviour
    {
        /// <summary>
        /// Copied into Rigidbody2D.gravityScale once during Init, so later edits do not affect a
        /// flapper that is already set up.
        /// </summary>
        public float Gravity=1f;
    }

    public class SingleFlapperHandle
    {
        private Transform tran;
        private Transform m_tranWaterPos;
        private SaveFlapper m_flapper;
        /// <summary>
        /// False by default, and only __WaterPosCheck changes it, so a flapper that is never
        /// reported stays under plain gravity.
        /// </summary>
        private bool IsSwimming;
        private Vector2 m_v2FlapperSpeed;
        private Rigidbody2D m_riFlapper;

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

        public void WaterPosCheck(Transform tran,bool bo)
        {
            __WaterPosCheck(tran,bo);
        }

        public void Update()
        {
            __Update();
        }

        private void __RemoveAtAll()
        {
            // Unlike the door and fan handlers, tran is used here without a check, so Init must
            // have run first.
            MainManager.Instance.DestroyObj(tran.gameObject);
            tran = null;
            m_tranWaterPos = null;
            m_flapper = null;
            m_riFlapper = null;
        }

        private Vector3 __GetPos()
        {
            if (tran != null)
            {
                return tran.position;
            }
            return Vector3.zero;
        }

        private void __Init(Transform trans)
        {
            tran = trans;
            // Each flapper needs a "WaterPoint" child that carries SaveFlapper and a Rigidbody2D
            // on its root. The WaterPoint transform is what __WaterPosCheck compares against.
            m_tranWaterPos = trans.Find("WaterPoint").transform;
            m_flapper = m_tranWaterPos.GetComponent<SaveFlapper>();
            m_riFlapper=trans.GetComponent<Rigidbody2D>();
            m_riFlapper.gravityScale = m_flapper.Gravity;
        }

        private void __WaterPosCheck(Transform tran,bool bo)
        {
            // This is a reference comparison, so reports about any other transform are ignored.
            if (tran == m_tranWaterPos)
            {
                IsSwimming = bo;
            }
        }

        private void __Update()
        {
            __Buoyancy();
        }

        private void __Buoyancy()
        {
            if (IsSwimming)
            {
                // Adds 12 units/s² of upward change scaled by frame time, then clamps y to [-1.5,
                // 1.5] and keeps x. For example, velocity (2, -3) with deltaTime 0.02 becomes (2,
                // -2.76), which clamps to (2, -1.5). It runs from the registered update, so the
                // change depends on frame time.
                m_v2FlapperSpeed = m_riFlapper.velocity + (new Vector2(0.0f, 12.0f) * Time.deltaTime);
                m_v2FlapperSpeed = new Vector2(m_v2FlapperSpeed.x, Mathf.Clamp(m_v2FlapperSpeed.y, -1.5f, 1.5f));
                m_riFlapper.velocity = m_v2FlapperSpeed;
            }
        }
    }
}
