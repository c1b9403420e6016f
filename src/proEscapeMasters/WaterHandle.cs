/*
 * Turns each child of the level's water root into a pair of trigger listeners, one on the water
 * object and one on its waterUp child. When a collider enters or leaves either one, SaveWater
 * reports its transform to MainManager. It uses WaterPosCheck for the body and WaterPosCheckUp for
 * the upper part. WaterHandle keeps the list of waters and destroys their objects on RemoveAtAll.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
namespace proEscapeMasters
{
    public class SaveWater : MonoBehaviour
    {
        public bool UpSide;
        /// <summary>
        /// Unity calls these only when this collider or the other is a trigger; the flag set in
        /// Init picks which MainManager check runs.
        /// </summary>
        void OnTriggerEnter(Collider other)
        {
            if (!UpSide)
                MainManager.Instance.WaterPosCheck(other.transform, true);
            else
                MainManager.Instance.WaterPosCheckUp(other.transform, true);
        }
        void OnTriggerExit(Collider other)
        {
            if (!UpSide)
                MainManager.Instance.WaterPosCheck(other.transform, false);
            else
                MainManager.Instance.WaterPosCheckUp(other.transform, false);
        }
    }
    public class SingleWaterHandle
    {
        private Transform tran;
        private Transform tranUp;
        private SaveWater m_saveWater;
        private SaveWater m_saveWaterUp;
        private bool m_IsUpSide;
        public void Init(Transform tran)
        {
            __Init(tran);
        }
        public void RemoveAtAll()
        {
            __RemoveAtAll();
        }
        public void UpSide(bool bo)
        {
            __UpSide(bo);
        }
        private void __Init(Transform trans)
        {
            tran = trans;
            // Each water object needs a waterUp child; without it tranUp is null and the
            // AddComponent below throws.
            tranUp = tran.Find("waterUp");
            m_saveWater = tran.gameObject.AddComponent<SaveWater>();
            m_saveWaterUp = tranUp.gameObject.AddComponent<SaveWater>();
            m_saveWater.UpSide = false;
            m_saveWaterUp.UpSide = true;
        }
        private void __UpSide(bool bo)
        {
            m_IsUpSide = bo;
        }
        private void __RemoveAtAll()
        {
            // Destroying the water object also removes its waterUp child and both added SaveWater
            // components.
            MainManager.Instance.DestroyObj(tran.gameObject);
        }
    }
    public class WaterHandle
    {
        private MainMono Com;
        private List<SingleWaterHandle> m_listWater;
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
                m_listWater = new List<SingleWaterHandle>();
                foreach (Transform tran in trans)
                {
                    SingleWaterHandle single = new SingleWaterHandle();
                    single.Init(tran);
                    m_listWater.Add(single);
                }
            }
        }
        private void __RemoveAtAll()
        {
            if (m_listWater != null && m_listWater.Count > 0)
            {
                for (int i = 0; i < m_listWater.Count; i++)
                {
                    m_listWater[i].RemoveAtAll();
                }
            }
            m_listWater = null;
        }
    }
}
