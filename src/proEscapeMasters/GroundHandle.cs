/*
 * Sets up the floor tiles and the sand brush for the level's colour theme. SelectColorGroup.Color,
 * cast to int, picks a texture path, a sand colour and a border colour from CommonHandle arrays.
 * Each child of the ground transform becomes a SingleFloorHandle that shares one ScaleData and
 * that path, and then gets the border colour. The registered update calls SeeAngle on every floor.
 * GroundBrush passes the position and flag to each floor's BrushGround and then spawns one tinted
 * Sand prefab near the position.
 */
using UnityEngine;
using System.Collections.Generic;

namespace proEscapeMasters
{
    public class GroundHandle
    {
        private List<SingleFloorHandle> m_list;
        private MainMono Com;
        private ScaleData m_scaleData;
        private Transform m_tranGroup;
        private Object SandObj;
        private SelectColorGroup SelectColor;
        private ColorGroup CurSelectColor;
        private string m_StrColorPath;
        private string[] m_strsPath;
        private Color[] m_colSand;
        private Color m_colCurSand;
        private Color[] m_colsThickness;
        private Color m_colCurThickness;

        public void SetCom(MainMono com)
        {
            Com = com;
        }

        public void GroundBrush(Vector3 pos, bool bo)
        {
            __GroundBrush(pos, bo);
        }

        public void Init(Transform ground, SelectColorGroup col)
        {
            __Init(ground, col);
        }

        public void RemoveAtAll()
        {
            __RemoveAtAll();
        }

        private void __Init(Transform ground, SelectColorGroup col)
        {
            m_tranGroup = ground;
            m_scaleData = new ScaleData();
            // These sizes reach each floor through Activate; this class does not read them itself.
            m_scaleData.CubeSize = 6f;
            m_scaleData.BrushSize = 3.3f;
            m_scaleData.Circle1Range1 = 0.15f;
            m_scaleData.Circle1Range2 = 0.165f;
            m_scaleData.ColliderSize = 0.012f;
            // Resources.Load returns null when nothing is found at "Ground/Sand", and __CreateSand
            // then spawns nothing.
            SandObj = Resources.Load("Ground/Sand");

            SelectColor = col;
            CurSelectColor = SelectColor.Color;
            m_strsPath = CommonHandle.m_strsPath;
            // The same integer index is used on three CommonHandle arrays, so each one needs an
            // entry for every ColorGroup value in use.
            m_StrColorPath = m_strsPath[(int)CurSelectColor];
            m_colSand = CommonHandle.m_colsSaBg;
            m_colCurSand = m_colSand[(int)CurSelectColor];
            m_colsThickness = CommonHandle.m_colsThickness;
            m_colCurThickness = m_colsThickness[(int)CurSelectColor];

            m_list = new List<SingleFloorHandle>();
            // The list already exists, so updates work even before the floors are found and
            // coloured in the next two calls.
            MainManager.Instance.RegisterUpdate(__Update);
            __FindGround();
            __SetThicknessColor();
        }

        /// <summary>
        /// 找到地板，分配地板数据
        /// </summary>
        private void __FindGround()
        {
            if (m_tranGroup != null)
            {
                foreach (Transform single in m_tranGroup)
                {
                    SingleFloorHandle newFloor = new SingleFloorHandle();
                    // SetCom must come before Init, because Com.m_texOffset is read here and
                    // Com.m_tranEffectGroup is read in __CreateSand.
                    newFloor.Activate(single, Com.m_texOffset, m_scaleData, m_StrColorPath);
                    m_list.Add(newFloor);
                }
            }
        }

        /// <summary>
        /// 箱子池池边框颜色
        /// </summary>
        private void __SetThicknessColor()
        {
            for (int i = 0; i < m_list.Count; i++)
            {
                m_list[i].SetThicknessColor(m_colCurThickness);
            }
        }

        private void __Update()
        {
            for (int i = 0; i < m_list.Count; i++)
            {
                m_list[i].SeeAngle();
            }
        }

        private void __GroundBrush(Vector3 pos, bool bo)
        {
            if (m_list != null && m_list.Count > 0)
            {
                for (int i = 0; i < m_list.Count; i++)
                {
                    m_list[i].BrushGround(pos, bo);
                }
            }

            // Sand spawns on every brush call, whatever bo is and whether or not any floor exists.
            __CreateSand(pos);
        }

        private void __CreateSand(Vector3 pos)
        {
            if (SandObj != null)
            {
                // Offsets x and y by up to 0.4 each and turns z randomly through 0 to 360 degrees.
                // For example, pos (1,2,0) lands within x 0.6 to 1.4 and y 1.6 to 2.4.
                Vector3 randPos = pos + new Vector3(UnityEngine.Random.Range(-0.4f, 0.4f), UnityEngine.Random.Range(-0.4f, 0.4f), 0);
                Vector3 rota = new Vector3(0, 0, UnityEngine.Random.Range(0f, 360f));
                GameObject sand = Object.Instantiate(SandObj, randPos, Quaternion.Euler(rota), Com.m_tranEffectGroup) as GameObject;
                // The prefab needs a "DJ_FANGKUAI" child with a MeshRenderer. Reading .material
                // gives each sand its own material copy, so the tint does not spread to other
                // sand.
                sand.transform.Find("DJ_FANGKUAI").GetComponent<MeshRenderer>().material.SetColor("_Color", m_colCurSand);
            }
        }

        private void __RemoveAtAll()
        {
            // m_list is used without a null check, so RemoveAtAll must follow Init.
            for (int i = 0; i < m_list.Count; i++)
            {
                m_list[i].RemoveAtAll();
            }
            m_list = null;
            MainManager.Instance.UnregisterUpdate(__Update);

            m_tranGroup = null;
            SandObj = null;
        }

    }

}
