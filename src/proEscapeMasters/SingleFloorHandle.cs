/*
 * Turns one ground block into a diggable floor: a brush shader erases circles from two render
 * textures that mask the ground face and its thickness, while a grid of points tracks which parts
 * are solid and places small colliders along the edge of each dug hole. Activate must run first;
 * it reads the block's child renderers and scale settings, fills both textures from the thickness
 * texture, and builds the point grid and a ring of border colliders. BrushGround then kills points
 * inside the inner radius and adds colliders on waiting points in the ring beyond it. RemoveAtAll
 * releases the textures and destroys the colliders and the block.
 */
using DG.Tweening;
using System.Collections.Generic;
using System;
using UnityEngine;

namespace proEscapeMasters
{
    public class SingleFloorHandle
    {
        private Transform m_tranGround;                     //地面
        private Transform m_tranGroundT;                    //地面厚度 
        private Transform m_tranBrush;                      //画地
        private Texture m_texFace;                          //地面贴图
        private Texture m_texThickness;                     //地面厚度贴图 ScaleOffset  Texture2D
        private Material m_matGround;
        private Material m_matGroundT;
        private Material m_matBrush;
        private MeshRenderer m_meshGround;
        private MeshRenderer m_meshGroundT;
        private MeshRenderer m_meshBrush;
        private RenderTexture m_renderTex;
        private RenderTexture m_renderTexOffset;
        /// <summary>
        /// Every grid and border point of the block, in block-local coordinates from -0.5 to 0.5;
        /// only Activate fills it.
        /// </summary>
        private List<PointData> m_listPoint;
        /// <summary>
        /// Block scale measured in cube units, used to turn local offsets into even distances on
        /// stretched blocks.
        /// </summary>
        private Vector2 m_scale;
        private float m_CubeSize;
        private float m_BrushSize;
        private float m_Circle1Range1;
        private float m_Circle1Range2;
        private float m_ColliderSize;
        private string m_strColorPath;
        private Camera mainCamera;

        public void Activate(Transform _target, Texture _texOffset, ScaleData _scale, string ColorPath)
        {
            __Activate(_target, _texOffset, _scale, ColorPath);
        }

        public void RemoveAtAll()
        {
            __RemoveAtAll();
        }
        #region 画地板

        public void BrushGround(Vector3 pos, bool bo)
        {
            __BrushGround(pos, bo);
        }

        public void SeeAngle()
        {
            __SeeAngle();
        }

        public void SetThicknessColor(Color col)
        {
            __SetThicknessColor(col);
        }

        #endregion

        #region 私有方法
        private void __Activate(Transform _target, Texture _texOffset, ScaleData _scale, string ColorPath)
        {
            mainCamera = Camera.main;
            m_tranGround = _target;
            m_tranGroundT = m_tranGround.Find("Ground(T)");
            m_tranBrush = m_tranGround.Find("GroundBrush");
            m_texThickness = _texOffset;
            m_strColorPath = ColorPath;
            m_meshGround = m_tranGround.GetComponent<MeshRenderer>();
            m_meshGroundT = m_tranGroundT.GetComponent<MeshRenderer>();
            m_meshBrush = m_tranBrush.GetComponent<MeshRenderer>();
            m_matGround = m_meshGround.material;
            m_matGroundT = m_meshGroundT.material;
            m_matBrush = m_meshBrush.material;

            m_CubeSize = _scale.CubeSize;
            m_BrushSize = _scale.BrushSize;
            m_Circle1Range1 = _scale.Circle1Range1;
            m_Circle1Range2 = _scale.Circle1Range2;
            m_ColliderSize = _scale.ColliderSize;
            // A block scaled (6, 3) with CubeSize 1 gives m_scale (6, 3).
            m_scale = m_tranGround.transform.localScale / m_CubeSize;
            m_listPoint = new List<PointData>();
            
            //主图
            m_renderTex = RenderTexture.GetTemporary(512, 512, 24);
            m_renderTexOffset = RenderTexture.GetTemporary(512, 512, 24);
            
            __FaceTexHandle();//地面贴图
            // Both masks start as copies of the thickness texture; later brush strokes change
            // these copies, never the source.
            Graphics.Blit(m_texThickness, m_renderTex);
            Graphics.Blit(m_texThickness, m_renderTexOffset);

            // The ground material takes the first mask as _While and the face texture as _MainTex,
            // while the thickness material shows the second mask.
            m_matGround.SetTexture("_While", m_renderTex);
            m_matGround.SetTexture("_MainTex", m_texFace);
            m_matGroundT.SetTexture("_MainTex", m_renderTexOffset);
            // Brush size is scaled per axis by the block scale; DrawMap sets these values again on
            // each stroke.
            m_matBrush.SetFloat("_SizeX", m_BrushSize * m_scale.x);
            m_matBrush.SetFloat("_SizeY", m_BrushSize * m_scale.y);
            __FirstCreatePoint();
        }

        private void __FaceTexHandle()
        {
            if (m_tranGround != null)
            {
                var height = m_tranGround.localScale.y;
                // The face texture is chosen by block height: a height of 4 selects Ground2 and
                // 1.5 selects Ground4. The color path must be set before this runs.
                if (height >= 5)
                {
                    m_texFace = MainManager.Instance.ResourcesLoadTexture(m_strColorPath + "Ground1");
                }
                else if (height >= 3.5f && height < 5)
                {
                    m_texFace = MainManager.Instance.ResourcesLoadTexture(m_strColorPath + "Ground2");
                }
                else if (height >= 2f && height < 3.5f)
                {
                    m_texFace = MainManager.Instance.ResourcesLoadTexture(m_strColorPath + "Ground3");
                }
                else
                {
                    m_texFace = MainManager.Instance.ResourcesLoadTexture(m_strColorPath + "Ground4");
                }
            }
        }

        private void __SetThicknessColor(Color col)
        {
            if (m_matGroundT)
            {
                m_matGroundT.SetColor("_Color", col);
            }
        }

        private void __FirstCreatePoint()
        {
            // Grid density is 100 points per cube unit on each axis, so m_scale (6, 3) gives 600
            // by 300, or 180000 points, all starting as wait.
            int x = (int)(m_scale.x * 100f);
            int y = (int)(m_scale.y * 100f);

            float _x = 1f / x;
            float _y = 1f / y;

            for (int _y1 = 0; _y1 < y; _y1++)
            {
                for (int _x1 = 0; _x1 < x; _x1++)
                {
                    // Points start at -0.5 and step by 1/x, so the last column sits one step short
                    // of 0.5.
                    Vector2 _InitVector = new Vector2((_x * _x1) - 0.5f, (_y * _y1) - 0.5f);
                    PointData pointData = new PointData();
                    pointData.pos = _InitVector;
                    pointData.sta = pointStatic.wait;
                    m_listPoint.Add(pointData);
                }
            }

            _x = 1f / x;
            _y = 1f / y;
            // Border colliders are spaced at twice the grid step, and this spacing, taken from the
            // x count, is used on all four edges.
            _x *= 2f;
            _y *= 2f;

            // Each pass places one collider on each of the four edges; with x at 600 the step is
            // 1/300 and about 300 passes run.
            for (float _x1 = -0.5f; _x1 <= 0.5f; _x1 += _x)
            {
                __CreateBound(new Vector3(_x1, -0.5f, 0f));
                __CreateBound(new Vector3(_x1, 0.5f, 0f));
                __CreateBound(new Vector3(-0.5f, _x1, 0f));
                __CreateBound(new Vector3(0.5f, _x1, 0f));
            }
        }

        private void __CreateBound(Vector3 v3)
        {
            GameObject _gameObject = Resources.Load("Ground/FloorCollider") as GameObject;
            GameObject _col = GameObject.Instantiate(_gameObject, Vector2.zero, Quaternion.Euler(Vector3.zero), m_tranGround.transform) as GameObject;
            _col.transform.localPosition = v3;
            // Dividing by m_scale cancels the block's stretch, so each collider keeps the same
            // world size on any block.
            _col.transform.localScale = new Vector3(m_ColliderSize / m_scale.x, m_ColliderSize / m_scale.y, m_ColliderSize);

            PointData _pointData = new PointData();
            _pointData.pos = new Vector2(v3.x, v3.y);
            // Border points start in the collid state with their collider attached, so brushing
            // can later remove them.
            _pointData.sta = pointStatic.collid;
            _pointData.col = _col;
            m_listPoint.Add(_pointData);
        }

        private void __SeeAngle()
        {
            if ((mainCamera != null) && (m_tranGround != null) && (m_matGroundT != null))
            {
                // The camera's offset from the block is divided by 6 and shifted by 0.5 to form
                // the thickness shader's center; a camera 3 units to the right of the block gives
                // _CenterX 1.
                Vector3 pos = (mainCamera.transform.position - m_tranGround.transform.position) / 6;
                m_matGroundT.SetFloat("_CenterX", pos.x + 0.5f);
                m_matGroundT.SetFloat("_CenterY", pos.y + 0.5f);
            }
        }

        private void __BrushGround(Vector3 pos, bool anim)
        {
            Vector2 localCenter = m_tranGround.transform.InverseTransformPoint(pos);
            // The block spans -0.5 to 0.5 locally; strokes out to 0.75 still run, so brushes
            // overlapping the edge take effect.
            if ((Mathf.Abs(localCenter.x) > 0.75F) || (Mathf.Abs(localCenter.y) > 0.75F))
            {
                return; // Off the edge!
            }

            for (int i = 0; i < m_listPoint.Count; i++)
            {
                Vector2 dis = m_listPoint[i].pos - localCenter;
                // Offsets are stretched into cube units so the radii describe circles even on
                // non-square blocks.
                dis.x *= m_scale.x;
                dis.y *= m_scale.y;
                float distance = Vector2.Distance(dis, Vector2.zero);
                // Inside the inner radius a point dies for good and loses any collider, opening
                // the hole.
                if (distance < m_Circle1Range1 && m_listPoint[i].sta != pointStatic.die)
                {
                    m_listPoint[i].sta = pointStatic.die;
                    if (m_listPoint[i].col != null)
                    {
                        GameObject.Destroy(m_listPoint[i].col);
                    }
                }
                else if (distance >= m_Circle1Range1 && distance < m_Circle1Range2 && m_listPoint[i].sta == pointStatic.wait)
                {
                    // Waiting points in the ring between the two radii become collid and get a
                    // collider, forming the hole's edge; a point that already has one keeps it.
                    // With radii 0.5 and 0.6, a waiting point at 0.55 gets a collider.
                    m_listPoint[i].sta = pointStatic.collid;
                    GameObject _gameObject = Resources.Load("Ground/FloorCollider") as GameObject;
                    GameObject _col = GameObject.Instantiate(_gameObject, Vector2.zero, Quaternion.Euler(Vector3.zero), m_tranGround.transform) as GameObject;
                    _col.transform.localPosition = m_listPoint[i].pos;
                    _col.transform.localScale = new Vector3(m_ColliderSize / m_scale.x, m_ColliderSize / m_scale.y, m_ColliderSize);
                    _col.transform.name = _col.transform.name + UnityEngine.Random.Range(0f, 100f);
                    m_listPoint[i].col = _col;
                }
            }
            Vector2 scale = m_BrushSize * m_scale;
            if (anim)
            {
                // The animated stroke draws at 1.7 times the size, then at 1.3 after 0.05 seconds
                // and at the normal size after 0.1, ending at the same size as the plain stroke.
                __DrawMap(localCenter, scale * 1.7f);
                MainManager.Instance.DelayCall(0.05f, () => { __DrawMap(localCenter, scale * 1.3f); });
                MainManager.Instance.DelayCall(0.1f, () => { __DrawMap(localCenter, scale); });
            }
            else
            {
                __DrawMap(localCenter, scale);
            }
        }

        private void __DrawMap(Vector2 localCenter, Vector2 scale)
        {
            // Local coordinates from -0.5 to 0.5 shift to texture UVs from 0 to 1; a center of
            // (0.2, -0.1) gives UV (0.7, 0.4).
            var _uv = localCenter + new Vector2(0.5f, 0.5f);
            m_matBrush.SetVector("_UV", _uv);
            m_matBrush.SetFloat("_SizeX", scale.x);
            m_matBrush.SetFloat("_SizeY", scale.y);
            // Each texture is blitted through a temporary one and copied back, so the brush
            // shader's erase builds up across strokes without reading and writing one target.
            RenderTexture _temp = RenderTexture.GetTemporary(512, 512, 24);
            Graphics.Blit(m_renderTex, _temp, m_matBrush);
            Graphics.Blit(_temp, m_renderTex);
            Graphics.Blit(m_renderTexOffset, _temp, m_matBrush);
            Graphics.Blit(_temp, m_renderTexOffset);
            RenderTexture.ReleaseTemporary(_temp);
        }

        private void __DestroyAllCol()
        {
            if (m_listPoint != null && m_listPoint.Count > 0)
            {
                for (int i = 0; i < m_listPoint.Count; i++)
                {
                    MainManager.Instance.DestroyObj(m_listPoint[i].col);
                }
            }
        }

        private void __RemoveAtAll()
        {
            m_tranGroundT = null;
            m_tranBrush = null;
            m_texFace = null;
            m_texThickness = null;
            m_matGround = null;
            m_matGroundT = null;
            m_matBrush = null;
            m_meshGround = null;
            m_meshGroundT = null;
            m_meshBrush = null;
            // Both textures came from GetTemporary, so they go back to the pool.
            RenderTexture.ReleaseTemporary(m_renderTex);
            m_renderTex = null;
            RenderTexture.ReleaseTemporary(m_renderTexOffset);
            m_renderTexOffset = null;
            // Colliders are destroyed through the point list before the block that parents them.
            __DestroyAllCol();
            m_listPoint = null;
            // Needs a block set by Activate; the block's own object is destroyed last.
            MainManager.Instance.DestroyObj(m_tranGround.gameObject);
            m_tranGround = null;
        }

        /// <summary>
        /// Point life cycle: grid points start as wait and border points as collid; a brush turns
        /// wait into collid in its ring and any state into die at its center, and die is final.
        /// </summary>
        enum pointStatic
        {
            die,            //死亡
            wait,           //等待接受操作
            collid,         //已产生碰撞
        }

        private class PointData
        {
            public Vector2 pos;
            public pointStatic sta;
            public GameObject col;
        }

        #endregion
    }

}
