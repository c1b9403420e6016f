/*
 * Applies the level's colour theme to a map. SetMap finds "Ground", "Flapper" and "Fixed" under
 * the map. Only when Ground and Fixed both exist does it read SelectColorGroup.Color, use it as an
 * index into CommonHandle's path and colour arrays, and rebuild the backdrop. The backdrop step
 * loads textures named by the colour path plus a suffix and assigns them to the house, wall and
 * box materials. It also tints ground-like blocks, puts a loaded SkyBox under Top/Sky, sets the
 * camera background, builds the side wall sprite and sets the ambient light colours.
 */
using System.Collections.Generic;
using UnityEngine;

namespace proEscapeMasters
{
    public class SelectColorHandle
    {
        private MainMono Com;
        private SelectColorGroup SelectColor;
        private Transform m_tranFixed;
        private Transform m_tranGround;
        private ColorGroup CurSelectColor;
        private string m_StrColorPath;
        private string[] m_strsPath;
        private Color[] m_colsGround;
        private Color[] m_colsCameraBg;
        private Color[] m_colsAmbientSky;
        private Color[] m_colsAmbientEquator;
        private Color[] m_colsAmbientGround;

        //头顶+底色
        private Transform m_tranBackGroup;
        private Material m_matHouse;
        private Transform m_tranWall1;
        private Transform m_tranWall2;
        private List<Material> m_matsWall1;
        private List<Material> m_matsWall2;
        private Transform m_tranBox;
        private List<Material> m_matsBox;
        private Transform m_tranGroundBox;
        private List<Material> m_matsGroundBox;
        private Color m_colCurGround;
        private Transform m_tranFixedGround;
        private List<Material> m_matsFixedGround;
        private Transform m_tranFlapper;
        private List<Material> m_matsFlapper;
        private Color m_colCurCamera;
        private Color m_colCurAmbientSky;
        private Color m_colCurAmbientEquator;
        private Color m_colCurAmbientGround;
        private SpriteRenderer m_spr;
        private Transform m_tranSky;


        public void SetCom(MainMono com)
        {
            Com = com;
        }

        public void SetMap(Transform tran,SelectColorGroup col)
        {
            __SetMap(tran,col);
        }

        private void __SetMap(Transform tran,SelectColorGroup col)
        {
            if(tran!=null)
            {
                m_tranGround = tran.Find("Ground");
                m_tranFlapper = tran.Find("Flapper");
                if(m_tranGround!=null)
                {
                    // SelectColor is stored only when Ground exists, and __ColorCount reads it, so
                    // the next check also requires Ground.
                    SelectColor = col;
                }

                m_tranFixed = tran.Find("Fixed");
                if(m_tranGround!=null&&m_tranFixed!=null)
                {
                    __ColorCount();
                }
            }
        }

        private void __ColorCount()
        {
            CurSelectColor = SelectColor.Color;

            //颜色判定
            m_strsPath = CommonHandle.m_strsPath;
            m_colsGround = CommonHandle.m_colsGround;
            m_colsCameraBg = CommonHandle.m_colsCameraBg;
            m_colsAmbientSky = CommonHandle.m_colsAmbientSky;
            m_colsAmbientEquator = CommonHandle.m_colsAmbientEquator;
            m_colsAmbientGround = CommonHandle.m_colsAmbientGround;

            // The enum's integer value indexes all six arrays. For example, a value of 2 takes
            // element 2 of each array, so every array needs an entry for each value in use.
            m_StrColorPath = m_strsPath[(int)CurSelectColor];
            m_colCurGround = m_colsGround[(int)CurSelectColor];
            m_colCurCamera = m_colsCameraBg[(int)CurSelectColor];
            m_colCurAmbientSky = m_colsAmbientSky[(int)CurSelectColor];
            m_colCurAmbientEquator = m_colsAmbientEquator[(int)CurSelectColor];
            m_colCurAmbientGround = m_colsAmbientGround[(int)CurSelectColor];

            __BackGroundHandle();
        }

        private void __BackGroundHandle()
        {
            // The Find paths in this method are fixed. A missing child makes Find return null and
            // the next member access throws, so the map must contain all of them.
            m_tranBackGroup = m_tranFixed.Find("Top/BackGroup");

            //房子贴图处理
            m_matHouse = m_tranBackGroup.Find("House/House").GetComponent<MeshRenderer>().material;
            // Texture names are the colour path plus a fixed suffix ("House", "TopWall1",
            // "TopWall2", "Box", "Wall", "SkyBox"), so each colour's resource folder needs all of
            // these.
            Texture tHouse = MainManager.Instance.ResourcesLoadTexture(m_StrColorPath + "House");
            m_matHouse.SetTexture("_MainTex", tHouse);

            //墙壁贴图处理
            Texture texWall1 = MainManager.Instance.ResourcesLoadTexture(m_StrColorPath + "TopWall1");
            Texture texWall2 = MainManager.Instance.ResourcesLoadTexture(m_StrColorPath + "TopWall2");
            m_matsWall1 = new List<Material>();
            m_matsWall2 = new List<Material>();
            m_tranWall1 = m_tranBackGroup.Find("Wall1").transform;
            m_tranWall2 = m_tranBackGroup.Find("Wall2").transform;
            foreach (Transform item in m_tranWall1)
            {
                // .material gives each renderer its own material copy, so a texture set here
                // changes only that object; the copies are kept in lists.
                Material mat = item.GetComponent<MeshRenderer>().material;
                mat.SetTexture("_MainTex", texWall1);
                m_matsWall1.Add(mat);
            }
            foreach (Transform item in m_tranWall2)
            {
                Material mat = item.GetComponent<MeshRenderer>().material;
                mat.SetTexture("_MainTex", texWall2);
                m_matsWall2.Add(mat);
            }

            //箱子贴图处理
            m_matsBox = new List<Material>();
            Texture texBoxWall = MainManager.Instance.ResourcesLoadTexture(m_StrColorPath + "Box");
            m_tranBox = m_tranBackGroup.Find("Box").transform;
            foreach (Transform item in m_tranBox)
            {
                Material mat = item.GetComponent<MeshRenderer>().material;
                mat.SetTexture("_MainTex", texBoxWall);
                m_matsBox.Add(mat);
            }

            //墙壁上方转身地面处理
            m_matsGroundBox = new List<Material>();
            m_tranGroundBox = m_tranBackGroup.Find("GroundBox").transform;
            foreach (Transform item in m_tranGroundBox)
            {
                Material mat = item.GetComponent<MeshRenderer>().material;
                mat.SetColor("_Color", m_colCurGround);
                m_matsBox.Add(mat);
            }

            //固定箱底板处理
            m_matsFixedGround = new List<Material>();
            m_tranFixedGround = m_tranFixed.Find("FixedGroup");
            foreach (Transform item in m_tranFixedGround)
            {
                // Each FixedGroup child, and likewise each Flapper child below, needs a "Cube"
                // child with a MeshRenderer.
                Material mat = item.Find("Cube").GetComponent<MeshRenderer>().material;
                mat.SetColor("_Color", m_colCurGround);
                m_matsBox.Add(mat);
            }
            
            //顶部返回底板处理
            m_matsFlapper = new List<Material>();
            // m_tranFlapper comes from SetMap and is not null-checked here, so the map needs a
            // "Flapper" child.
            foreach (Transform item in m_tranFlapper)
            {
                Material mat = item.Find("Cube").GetComponent<MeshRenderer>().material;
                mat.SetColor("_Color", m_colCurGround);
                m_matsFlapper.Add(mat);
            }

            //顶部blend处理
            m_tranSky = m_tranFixed.Find("Top/Sky");
            // The loaded object is parented under Top/Sky and then reset to zero local position
            // and rotation and unit scale, so it sits exactly at that node whatever pose it was
            // loaded with.
            Transform tranPreSky = MainManager.Instance.ResourcesLoad(m_StrColorPath + "SkyBox").transform;
            tranPreSky.SetParent(m_tranSky);
            tranPreSky.localPosition=Vector3.zero;
            tranPreSky.localRotation=Quaternion.Euler(Vector3.zero);
            tranPreSky.localScale =Vector3.one;

            //CameraBg背景处理
            MainManager.Instance.SetCameraBgColor(m_colCurCamera);

            //左右墙壁处理
            m_spr = m_tranFixed.Find("GroundBakc/Tiled").GetComponent<SpriteRenderer>();
            // The as-cast yields null if the loaded texture is not a Texture2D. Sprite.Create
            // covers the whole texture with its pivot at the centre.
            Texture2D tex = MainManager.Instance.ResourcesLoadTexture(m_StrColorPath + "Wall") as Texture2D;
            Sprite sp = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            m_spr.sprite = sp;

            //全局反射处理
            RenderSettings.ambientSkyColor = m_colCurAmbientSky;
            RenderSettings.ambientEquatorColor = m_colCurAmbientEquator;
            RenderSettings.ambientGroundColor = m_colCurAmbientGround;
        }

        //获取当前关卡颜色
        public ColorGroup GetColorGroup()
        {
            return CurSelectColor;
        }
    }

}
