/*
 * Manages fans in two parts. FanHandle builds one SingleFanHandle per child of the given
 * transform, and each of those looks up the SaveFan component on its "Range" child. SaveFan runs
 * as a component of its own and records every transform that enters its trigger. On entry, and
 * again each time more than 0.3 seconds have built up, it casts a 2D ray from the fan's parent
 * toward each recorded transform. It reports the transform, the first collider hit and m_flFouce
 * to MainManager.FanPosCheck with true. On exit it reports the transform with a null hit and
 * false. RemoveAtAll destroys each fan object through MainManager.
 */
using UnityEngine;
using System.Collections.Generic;

namespace proEscapeMasters
{
    public class FanHandle
    {
        private MainMono Com;
        /// <summary>
        /// Null until Init receives a non-null transform, and null again after RemoveAtAll.
        /// </summary>
        private List<SingleFanHandle> m_listFan;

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

        public void CheckFan(SinglePlayerHandle play)
        {
            __CheckFan(play);
        }

        private void __CheckFan(SinglePlayerHandle play)
        {
        }

        private void __Init(Transform trans)
        {
            if (trans)
            {
                m_listFan = new List<SingleFanHandle>();
                foreach (Transform fan in trans)
                {
                    SingleFanHandle newFan = new SingleFanHandle();
                    newFan.Init(fan);
                    m_listFan.Add(newFan);
                }
            }
        }

        private void __RemoveAtAll()
        {
            if (m_listFan != null)
            {
                if (m_listFan.Count > 0)
                {
                    for (int i = 0; i < m_listFan.Count; i++)
                    {
                        m_listFan[i].RemoveAtAll();
                    }
                }
            }
            m_listFan = null;

        }
    }

    public class SaveFan : MonoBehaviour
    {
        /// <summary>
        /// This class only passes the value on, unchanged, as the last argument of every
        /// FanPosCheck call.
        /// </summary>
        public float m_flFouce;
        /// <summary>
        /// Each entering transform is held at most once, because Add is guarded by Contains.
        /// </summary>
        private List<Transform> listEnter;
        float time = 0;
        RaycastHit2D hit;
        private Transform parent;
        private void Awake()
        {
            listEnter = new List<Transform>();
            // The rays start at this parent rather than at the trigger object. When SaveFan sits
            // on the "Range" child that SingleFanHandle looks up, the parent is the fan's root.
            parent = transform.parent;
        }

        private void Update()
        {
            time += Time.deltaTime;
            // Time builds up from deltaTime and is reset to 0 instead of reduced by 0.3, so the
            // leftover is dropped. Passes therefore come about every 0.3 s plus up to one frame.
            if (time > 0.3f)
            {
                time = 0;
                
                for (int i = 0; i < listEnter.Count; i++)
                {
                    Vector2 v2FanPos = (Vector2)parent.position;
                    Vector2 v2Dir = (Vector2)(listEnter[i].transform.position - parent.position);
                    // The ray has no distance limit and returns the first collider along the
                    // direction, which can be the entered object or something between it and the
                    // fan. On a miss, nothing is reported for that transform in this pass.
                    RaycastHit2D hit = Physics2D.Raycast(v2FanPos, v2Dir);
                    if (hit.collider != null)
                    {
                        // Visible only in the Scene view, and for a single frame.
                        Debug.DrawRay(v2FanPos, v2Dir, Color.red);
                        MainManager.Instance.FanPosCheck(listEnter[i].transform, hit.collider.transform, true, m_flFouce);
                    }
                }

            }
        }

        private void OnTriggerEnter(Collider other)
        {
            if (other != null)
            {
                if (!listEnter.Contains(other.transform))
                {
                    listEnter.Add(other.transform);
                }

                // Repeats the ray check on entry so the first report comes at once rather than
                // after the timer. The result is stored in the field hit, which is separate from
                // the local used in Update.
                hit = Physics2D.Raycast(parent.position, (other.transform.position - parent.position));
                if (hit.collider != null)
                {
                    MainManager.Instance.FanPosCheck(other.transform, hit.collider.transform, true, m_flFouce);
                }
                
            }
        }

        private void OnTriggerExit(Collider other)
        {
            if (listEnter.Contains(other.transform))
            {
                listEnter.Remove(other.transform);
            }
            // The false report is sent even when the transform was never in the list.
            MainManager.Instance.FanPosCheck(other.transform, null, false, m_flFouce);
        }
    }

    public class SingleFanHandle
    {
        private Transform tran;
        private SaveFan m_fanSave;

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

        private void __RemoveAtAll()
        {
            if (tran)
            {
                MainManager.Instance.DestroyObj(tran.gameObject);
            }
            if (m_fanSave)
            {
                // Only the reference is cleared. "Range" is a child of tran, so its SaveFan is
                // destroyed together with the destroyed object.
                m_fanSave = null;
            }

        }

        private void __Init(Transform trans)
        {
            tran = trans;
            // Each fan needs a "Range" child, or Find returns null and .gameObject throws. If
            // SaveFan is missing, m_fanSave is simply left null.
            m_fanSave = tran.Find("Range").gameObject.GetComponent<SaveFan>();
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
