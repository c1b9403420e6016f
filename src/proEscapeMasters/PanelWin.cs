/*
 * Victory screen. On init it hides the DirectionalLight1 object, loads a win scene at x 100 with
 * the camera fixed in front of it, and grants 100 gold. It then dresses the scene's players and
 * car with the saved clothes, head and car choices. When its toggle is on, the triple button plays
 * a rewarded ad and adds 200 more gold before continuing. Continue then routes to the raffle, the
 * treasure chest or the shop. _RemoveAtAll restores the light, destroys the win scene, drops the
 * gold callback and stops looping audio 19.
 */
using welvabex;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace proEscapeMasters
{
    public class PanelWin : BasePanel
    {
        //钱
        private Text m_txtGold;
        //领取的钱
        private Text m_txtGettingGold;
        private Button m_btnThree;
        private Toggle m_togThree;
        private Button m_btnContinue;

        //全局的
        private GameObject m_goWin;


        private List<Material> m_matPlayer;
        private List<Transform> m_tranPlayer;

        private List<Transform> m_HeadPlayer;
        private GameObject m_goCarModel;
        private Transform m_tranCarParent;
        //角色父物体
        private Transform m_tranPlayerParent;
        private Transform m_tranPlayHair;
        /// <summary>
        /// One-based car, clothes and head numbers, built from the zero-based values saved in
        /// PlayerPrefs.
        /// </summary>
        private int m_intCur;
        private int m_intCurClothesIndex;
        private int m_intCurHeadIndex;
        private GameObject m_objlight;

        public PanelWin()
        {
            ABpath("Panel/PanelWin");
        }
        protected override void _OnInit()
        {
            m_txtGold = m_myTran.Find("Gold/Text").GetComponent<Text>();
            m_txtGettingGold = m_myTran.Find("GettingGold/Text").GetComponent<Text>();
            m_btnThree = m_myTran.Find("BtnThree").GetComponent<Button>();
            m_togThree = m_myTran.Find("Toggle").GetComponent<Toggle>();
            m_btnContinue = m_myTran.Find("Continue").GetComponent<Button>();

            //新加一个灯光
            m_objlight = GameObject.Find("DirectionalLight1");
            // GameObject.Find only returns an active object, and _RemoveAtAll switches this same
            // light back on.
            m_objlight.SetActive(false);
            //新加一个人物事件
            m_goWin = MainManager.Instance.ResourcesLoad("PanelBg/Win", new Vector3(100, 0, 0), Quaternion.identity, null);
            //固定摄像机位置
            MainManager.Instance.SetMandatoryCamera(new Vector3(100, -1.2f, -16));
            // Grants the base 100 gold on showing the panel; the triple reward adds 200 on top,
            // 300 in total.
            UIManager.Instance.IncomeExpensesMoney(100);
            __GoldChange(UIManager.Instance.GetStrGold());

            __CheckClothes();
            //效果声
            MainManager.Instance.DelayCall(0.3f, () =>
            {

                // Runs 0.3 seconds after init; track 19 starts looping here and is stopped again
                // in _RemoveAtAll.
                MainManager.Instance.PlayAudio(18, false);
                MainManager.Instance.PlayAudio(19, true);
            });
            //没击玩游戏
            LyAds.openAd(Singleton<Const>.Instance.AdList[2]);
            // The toggle is both checked and usable only when the rewarded ad is ready; otherwise
            // it is off and locked, and the triple button simply continues.
            bool isAdReady = LyAds.isAdReady(Singleton<Const>.Instance.AdList[4]);
            m_togThree.isOn = isAdReady;
            m_togThree.enabled = isAdReady;

        }

        protected override void _OnDestroy()
        {
            base._OnDestroy();
        }

        protected override void _AddEvent()
        {
            m_btnThree.onClick.AddListener(__OnThree);
            m_btnContinue.onClick.AddListener(__OnContinue);
            //金币变化
            UIManager.Instance.RegisterMoneyChange(__GoldChange);
        }
        void __OnThree()
        {
            if (m_togThree.isOn)
            {
                // A failed ad load only shows a toast and does not continue; continuing happens
                // only after a rewarded close.
                OpenAdResultCallback openAdResultCallback = delegate (bool isSuccess)
                {
                    //加载回调
                    if (!isSuccess)
                        LyGames.showToast("暂无视频广告，请稍后再试");
                };
                OnAdCloseCallback onAdCloseCallback = delegate (bool isReward)
                {
                    if (isReward)
                    {
                        Debug.Log("三倍领取城功");
                        UIManager.Instance.IncomeExpensesMoney(200);
                        __OnContinue();
                    }
                };
                LyAds.openAd(Singleton<Const>.Instance.AdList[4], openAdResultCallback, onAdCloseCallback);
            }
            else
            {
                __OnContinue();
            }

        }
        void __OnContinue()
        {
            // Keys are checked before crowns, e.g. 3 keys and 2 crowns open PanelRaffle, while 2
            // keys and 1 crown open PanelTreasureChest; otherwise the shop opens.
            if (UIManager.Instance.GetKey() >= 3)
            {
                UIManager.Instance.HidePanel<PanelWin>();
                UIManager.Instance.ShowPanel<PanelRaffle>(panelLevel.Normal);
            }
            else if (UIManager.Instance.GetCrown() >= 1)
            {
                UIManager.Instance.HidePanel<PanelWin>();
                UIManager.Instance.ShowPanel<PanelTreasureChest>(panelLevel.Normal);
            }
            else
            {
                UIManager.Instance.HidePanel<PanelWin>();
                MainManager.Instance.EnterShop();
            }
            // The sound plays on every route, after the panel is hidden.
            MainManager.Instance.PlayAudio(2, false);
        }
        void __OnContinue2()
        {
            UIManager.Instance.HidePanel<PanelWin>();
            UIManager.Instance.ShowPanel<PanelTreasureChest>(panelLevel.Normal);
        }

        /// <summary>
        /// 金币数量变化
        /// </summary>
        /// <param name="gold"></param>
        void __GoldChange(string gold)
        {
            m_txtGold.text = gold;
        }

        protected override void _RemoveAtAll()
        {
            m_objlight.SetActive(true);
            MainManager.Instance.DestroyObj(m_goWin);
            UIManager.Instance.UnregisterMoneyChange(__GoldChange);
            MainManager.Instance.StopAudio(19);
        }

        #region 新头身显示

        /// <summary>
        /// 衣服逻辑
        /// </summary>
        void __CheckClothes()
        {
            // Each child of Player contributes its front2 mesh material and its transform; car,
            // clothes and head are then applied in that order.
            if (m_goWin != null)
            {
                m_tranCarParent = m_goWin.transform.Find("Car");
                m_tranPlayerParent = m_goWin.transform.Find("Player");
                m_matPlayer = new List<Material>();
                m_tranPlayer = new List<Transform>();
                if (m_tranPlayerParent != null)
                {
                    foreach (Transform item in m_tranPlayerParent)
                    {
                        // Reading .material gives each renderer its own material instance, so
                        // setting the texture later changes only these players.
                        Material mat = item.Find("front2").GetComponent<SkinnedMeshRenderer>().material;
                        m_matPlayer.Add(mat);
                        m_tranPlayer.Add(item);
                    }
                }

                __SetCar();
                __SetClothes();
                __SetHead();
            }
        }
        /// <summary>
        /// 头身
        /// </summary>
        void __SetHead()
        {
            //头身数据
            m_intCurHeadIndex = PlayerPrefs.GetInt("HeadCur") + 1;
            // A stored HeadCur of 0 gives "HeadSkin/1"; one head is loaded for each player that
            // has the Bip001 head bone.
            for (int i = 0; i < m_tranPlayer.Count; i++)
            {
                if (m_tranPlayer[i] != null)
                {
                    Transform parentTran = m_tranPlayer[i].Find("Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Neck/Bip001 Head");
                    if (parentTran != null)
                    {
                        m_tranPlayHair = MainManager.Instance.ResourcesLoad("HeadSkin/" + m_intCurHeadIndex).transform;
                        // Placement is set in world space first; SetParent keeps world position by
                        // default, so the hair stays where it was placed and then follows the head
                        // bone. m_tranPlayHair ends up holding the last loaded head.
                        m_tranPlayHair.position = m_tranPlayer[i].position;
                        m_tranPlayHair.rotation = Quaternion.Euler(new Vector3(0f, 180f, 0f));
                        m_tranPlayHair.localScale = Vector3.one * 1.56f;
                        m_tranPlayHair.SetParent(parentTran);
                    }
                    else
                    {
                        Debug.Log("PanelWin __SetHead Not Have Head");
                    }

                }
            }
        }
        void __SetClothes()
        {
            if (m_matPlayer != null && m_matPlayer.Count > 0)
            {
                //衣服数据
                m_intCurClothesIndex = PlayerPrefs.GetInt("ClothesCur") + 1;
                // One texture is shared by all players, e.g. a stored ClothesCur of 2 loads
                // "ClothesSkin/Role_03_map".
                Texture tex = MainManager.Instance.ResourcesLoadTexture("ClothesSkin/Role_0" + m_intCurClothesIndex + "_map");
                for (int i = 0; i < m_matPlayer.Count; i++)
                {
                    if (m_matPlayer[i] != null)
                    {
                        m_matPlayer[i].SetTexture("_MainTex", tex);
                    }
                }
            }

        }

        void __SetCar()
        {
            //车子数据
            m_intCur = PlayerPrefs.GetInt("CarsCur") + 1;
            // A stored CarsCur of 0 loads "CarsSkin/Car_01_Run", which is then reset to sit at the
            // Car anchor's origin with no rotation and unit scale.
            m_goCarModel = MainManager.Instance.ResourcesLoad("CarsSkin/Car_0" + m_intCur + "_Run");
            m_goCarModel.transform.SetParent(m_tranCarParent);
            m_goCarModel.transform.localPosition = Vector3.zero;
            m_goCarModel.transform.localRotation = Quaternion.Euler(Vector3.zero);
            m_goCarModel.transform.localScale = Vector3.one;
        }
        #endregion
    }
}
