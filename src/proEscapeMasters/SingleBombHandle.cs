/*
 * Wraps one bomb object. Init caches its model material and 2D physics parts and brushes the
 * ground at its spot. Take deactivates the bomb, turns it red with warning sounds and destroys it
 * 1.2 seconds later. After destruction its position reads as the origin and the transform setters
 * do nothing.
 */
using UnityEngine;
using DG.Tweening;
namespace proEscapeMasters
{
    public class SingleBombHandle
    {
        private Transform m_tran;

        private Transform m_tranModel;

        private bool m_activity;

        private Collider2D m_collider;

        private Rigidbody2D m_rigid;
        
        private Material m_matBomb;

        public void Init(Transform tran)
        {
            __Init(tran);
        }

        public void RemoveAtAll()
        {
            __RemoveAtAll();
        }

        public void Take()
        {
            __Take();
        }
        public Vector3 GetPos()
        {
            // The 0.5 upward offset is part of the pickup distance that BombHandle measures; once
            // the object is gone this returns (0, 0.5, 0).
            return __GetPos()+ new Vector3(0, 0.5f, 0);
        }

        public Transform GetBomb()
        {
            return m_tran;
        }

        public void SetLocalPos(Vector3 pos)
        {
            if(m_tran)
            {
                m_tran.localPosition = pos;
            }
        }

        public void SetLocalRota(Vector3 rota)
        {
            if (m_tran)
            {
                m_tran.localRotation = Quaternion.Euler(rota);
            }
        }

        public void SetActivity(bool bo)
        {
            m_activity = bo;
        }

        public bool GetActivity()
        {
            return m_activity;
        }

        private void __Take()
        {
            SetActivity(false);
            
            // Turning off the collider and physics simulation right away keeps the bomb from
            // colliding or falling during its 1.2-second fuse.
            m_collider.enabled = false;
            m_rigid.simulated = false;
            __SetToRed();


            MainManager.Instance.DelayCall(1.2f, () => 
            {
                MainManager.Instance.PlayAudio(0,false);
                MainManager.Instance.StopAudio(25);

                __RemoveAtAll();
            });
        }

        private void __SetToRed()
        {
            MainManager.Instance.PlayAudio(26,false);
            MainManager.Instance.DelayCall(0.3f, () => 
            {
                MainManager.Instance.PlayAudio(25,false);
            });

            // The renderer's material instance belongs to this bomb alone, so the two-second fade
            // to red tints no other bomb.
            m_matBomb.DOColor(Color.red, "_Color", 2);
        }
        private void __RemoveAtAll()
        {
            if (m_tran)
            {
                MainManager.Instance.DestroyObj(m_tran.gameObject);
            }
            m_tran = null;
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
            // Init expects a child named bomb that carries a MeshRenderer; without it, the
            // material lookup below throws.
            m_tranModel = trans.Find("bomb");
            m_collider = trans.GetComponent<CircleCollider2D>();
            m_rigid = trans.GetComponent<Rigidbody2D>();
            m_matBomb = m_tranModel.GetComponent<MeshRenderer>().material;
            
            m_activity = true;
            
            MainManager.Instance.GroundBrush(__GetPos(), false);
        }


        private void __CreateSand(Vector3 pos)
        {
        }
    }
}
