/*
 * Drives swinging laser beams: one handler per child of a container, each reading its angle limits
 * and speed from a SaveLaser component and registering a per-frame update with the main manager.
 * Each update first rotates the beam's StartPos pivot by the speed, bouncing between the limits,
 * then casts a 2D ray along the beam to size it and to damage a player it touches. RemoveAtAll
 * destroys each laser object, unregisters its update and nulls the list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace proEscapeMasters
{
    //旋转激光
    public class LaserHandle
    {
        private MainMono Com;
        private List<SingleLaserHandle> m_listLaser;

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

        private void __Init(Transform trans)
        {
            if (trans)
            {
                m_listLaser = new List<SingleLaserHandle>();
                foreach (Transform t in trans)
                {
                    var handle = new SingleLaserHandle();
                    handle.Init(t);
                    m_listLaser.Add(handle);
                }
            }
        }

        private void __RemoveAtAll()
        {
            if (m_listLaser != null && m_listLaser.Count > 0)
            {
                for (int i = 0; i < m_listLaser.Count; i++)
                {
                    m_listLaser[i].RemoveAtAll();
                }
            }
            m_listLaser = null;
        }
    }

    /// <summary>
    /// Per-laser settings placed on the laser object: swing limits in degrees around z, and the
    /// step added to the angle on each update.
    /// </summary>
    public class SaveLaser : MonoBehaviour
    {
        public float minAngle;
        public float maxAngle;
        public float speed;
    }

    public class SingleLaserHandle
    {
        private SaveLaser m_data;
        private Transform m_tran;
        private Transform m_tranStartPos;
        private Transform m_tranEndPos;
        private float MoveAngle;
        private float AngleOffset;
        /// <summary>
        /// Result of the last raycast, kept between updates.
        /// </summary>
        RaycastHit2D hit;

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
            m_tranStartPos = trans.Find("StartPos");
            // EndPos sits under StartPos, so it turns with the pivot and the line from StartPos to
            // EndPos always points along the beam.
            m_tranEndPos = trans.Find("StartPos/Line/EndPos");
            // Every laser object needs a SaveLaser component, because its fields are read right
            // away.
            m_data = trans.gameObject.GetComponent<SaveLaser>();
            // The swing starts at minAngle and first moves in the direction given by the sign of
            // speed.
            AngleOffset = m_data.speed;
            __SetAngle(m_data.minAngle);
            MainManager.Instance.GroundBrush(__GetPos(), false);
            MainManager.Instance.RegisterUpdate(__Update);
        }

        private void __Update()
        {
            __MoveAngle();
            __CountHit();
        }

        private void __MoveAngle()
        {
            // eulerAngles.z is normalised to 0..360, so it is read back within 180 degrees of the
            // middle of the swing; limits such as a negative minAngle then compare correctly.
            Vector3 _angle = m_tranStartPos.rotation.eulerAngles;
            // With limits -45 and 45 the middle is 0, so a reading of 350 is above 180 and becomes
            // -10 before the step is added.
            if (_angle.z > (m_data.minAngle + m_data.maxAngle) / 2f + 180f)
            {
                _angle.z -= 360f;
            }
            _angle.z += AngleOffset;
            m_tranStartPos.rotation = Quaternion.Euler(_angle);
            // The stepped angle is applied first; when it passes a limit it is clamped back to
            // that limit and the step's sign flips. With limits 0 and 90 and step 4, 88 becomes
            // 92, is set to 90, and the next update moves to 86.
            if (_angle.z < m_data.minAngle)
            {
                __SetAngle(m_data.minAngle);
                AngleOffset *= -1f;
            }
            else if (_angle.z > m_data.maxAngle)
            {
                __SetAngle(m_data.maxAngle);
                AngleOffset *= -1f;
            }
        }

        private void __SetAngle(float angle)
        {
            Vector3 _angle = new Vector3(0f, 0f, angle);
            m_tranStartPos.rotation = Quaternion.Euler(_angle);
        }

        private void __CountHit()
        {
            Vector3 _vector3 = Vector3.Normalize(m_tranEndPos.position - m_tranStartPos.position);
            // The ray reaches at most 10 units from the pivot.
            hit = Physics2D.Raycast(m_tranStartPos.position, _vector3,10);
            Debug.DrawRay(m_tranStartPos.position, _vector3, Color.red);
            if (hit.collider != null)
            {
                // On a hit the end marker moves to the hit point and the pivot's x scale becomes
                // the hit distance, stretching the beam to the obstacle.
                m_tranEndPos.position = hit.point;
                float dis = Vector2.Distance(m_tranEndPos.position, m_tranStartPos.position);
                m_tranStartPos.transform.localScale = new Vector3(dis, 1, 1);
                if (hit.collider.gameObject.tag == "Player")
                {
                    // A collider tagged Player is hit for 100 on every update in which the beam
                    // touches it.
                    MainManager.Instance.AttackPlayer(hit.collider.transform,100);
                }
            }
            else {
                // With nothing within range, the beam is drawn 0.5 units long in its current
                // direction.
                m_tranEndPos.position = m_tranStartPos.position + _vector3 * 0.5f;
                float dis = Vector2.Distance(m_tranEndPos.position, m_tranStartPos.position);
                m_tranStartPos.transform.localScale = new Vector3(dis, 1, 1);
            }
        }

        private void __RemoveAtAll()
        {
            MainManager.Instance.DestroyObj(m_tran.gameObject);
            // The update must be unregistered, otherwise __Update keeps running on a destroyed
            // transform.
            MainManager.Instance.UnregisterUpdate(__Update);
        }

    }
}
