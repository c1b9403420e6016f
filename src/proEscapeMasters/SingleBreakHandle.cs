/*
 * Drives one breakable group. Init gathers its direct child pieces, reads its SaveBreak settings
 * and paints each piece with the ground color for the chosen color group. Break runs once: it
 * gives every piece a Rigidbody2D shoved away from the hit point and registers a per-frame update
 * that shrinks the pieces. After just over a second that update stops, scatters 50 sand pieces in
 * the sand color and destroys the group.
 */
using System.Collections.Generic;
using UnityEngine;

namespace proEscapeMasters
{
    public class SingleBreakHandle
    {
        private SaveBreak data;
        private Transform tranGroup; 
        private List<Transform> list;
        private float time;
        private Object SandObj;
        private bool m_isBreak;


        private Color[] m_colsGround;
        private Color m_colCurGround;
        private ColorGroup CurSelectColor;

        private Color[] m_colSand;
        private Color m_colCurSand;

        public void Init(Transform tran, SelectColorGroup col)
        {
            __Init(tran, col);
        }

        public void RemoveAtAll()
        {
            __RemoveAtAll();
        }

        public void Break(Vector3 v3)
        {
            __Break(v3);
        }

        public Vector3 GetPos()
        {
                return __GetPos();
        }

        public float GetRange()
        {
                return __GetRange();
        }

        public bool GetUseClick()
        {
                return __GetUseClick();
        }

        private void __Break(Vector3 v3)
        {
            // m_isBreak starts true and is cleared after the first break, so later hits do
            // nothing.
            if (m_isBreak)
            {
                for (int i = 0; i < list.Count; i++)
                {

                    Rigidbody2D rig = list[i].gameObject.AddComponent<Rigidbody2D>();

                    // The direction is normalized in 3D and then loses its z when converted to
                    // Vector2; the force along it ranges from 100 to 300.
                    Vector2 dir = (rig.transform.position - v3).normalized;

                    rig.AddForce(dir * 100 * Random.Range(1.0f, 3.0f));

                }
                MainManager.Instance.RegisterUpdate(__ToBreak);
                m_isBreak = false;
            }
        }

        private void __ToBreak()
        {
            for (int i = 0; i < list.Count; i++)
            {
                // Scale shrinks 1% per update call while the timer counts seconds, so the final
                // size depends on frame rate: about 0.55 of the start after 60 frames, and about
                // 0.74 after 30.
                list[i].transform.localScale *= 0.99f;
            }
            time += Time.deltaTime;
            if (time > 1)
            {
                MainManager.Instance.UnregisterUpdate(__ToBreak);

                // The group position is read here, before __RemoveAtAll destroys the group.
                for (int j = 0; j < 50; j++)
                {
                    __CreateSand(tranGroup.position);
                }
                __RemoveAtAll();
            }

        }

        private void __RemoveAtAll()
        {
            if (tranGroup)
            {
                MainManager.Instance.DestroyObj(tranGroup.gameObject);
            }
            // Unregistering here as well stops the shrink loop when the group is torn down in the
            // middle of a break.
            MainManager.Instance.UnregisterUpdate(__ToBreak);
            tranGroup = null;
            data = null;
            tranGroup = null;
            list = null;
            SandObj = null;
        }

        private Vector3 __GetPos()
        {
            if (tranGroup != null)
            {
                return tranGroup.position;
            }
            return Vector3.zero;
        }




        private void __Init(Transform trans, SelectColorGroup col)
        {
            m_isBreak = true;
            
            tranGroup = trans;
            list = new List<Transform>();
            SandObj = Resources.Load("Ground/Sand");
            data = trans.GetComponent<SaveBreak>();
            foreach (Transform item in tranGroup)
            {
                list.Add(item);
            }          
            
            __ColorHandle(col);            
        }


        private void __ColorHandle(SelectColorGroup col)
        {
            CurSelectColor = col.Color;
            m_colsGround = CommonHandle.m_colsGround;
            // The ColorGroup value is used as an array index, so both CommonHandle tables need an
            // entry for each value.
            m_colCurGround = m_colsGround[(int)CurSelectColor];

            m_colSand = CommonHandle.m_colsSaBg;
            m_colCurSand = m_colSand[(int)CurSelectColor];


            for (int i = 0; i < list.Count; i++)
            {
                // Each piece's first child carries the renderer that receives the ground color.
                list[i].GetChild(0).GetComponent<MeshRenderer>().material.SetColor("_Color", m_colCurGround);
            }

        }


        private void __CreateSand (Vector3 pos)
        {
            // Example: a group at (10, 2, 0) spawns sand with x from 7 to 13 and y from 1.7 to
            // 2.3, with z unchanged.
            Vector3 v3 = pos + new Vector3(Random.Range(-3.0f, 3.0f), Random.Range(-0.3f, 0.3f), 0);

            var obj = Object.Instantiate(SandObj, v3, Quaternion.Euler(Vector3.zero)) as GameObject;
            obj.transform.Find("DJ_FANGKUAI").GetComponent<MeshRenderer>().material.SetColor("_Color", m_colCurSand);
        }

        private float  __GetRange()
        {

            if (data != null)
            {
                return data.m_Range;
            }

            // Without a SaveBreak, including after teardown, the range defaults to 3.0 and click
            // breaking is off.
            return 3.0f;
        }


        private bool __GetUseClick()
        {
            if (data != null)
            {
                return data.CanMouseBreak;
            }
            else
            {
                return false;
            }

            
        }


    }
}
