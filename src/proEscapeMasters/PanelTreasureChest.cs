/*
 * Treasure-chest reward panel. On init it randomly picks one free clothes or car slot from the
 * lists saved in PlayerPrefs, previews it in the top area and shows the gold total. The open
 * button is enabled only if the rewarded ad is ready. After a rewarded close it reveals the prize,
 * marks the slot in its list and saves that list back. The no-thanks button hides the panel and
 * enters the shop. The gold text follows money changes through a callback registered in _AddEvent
 * and removed in _RemoveAtAll.
 */
using welvabex;
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


namespace proEscapeMasters
{
    public class PanelTreasureChest : BasePanel
    {
        private Text m_txtGold;
        private RawImage m_rawPossible;
        private GameObject m_goTop;
        //宝箱
        private GameObject m_goBao;
        //抽中奖品
        private RawImage m_rawShow;
        private Button m_btnOpen;
        private Button m_btnThank;

        /// <summary>
        /// Lets __RandomClothes fall back to the other group once when the chosen group has no free
        /// slot, which stops the two loaders from calling each other forever.
        /// </summary>
        bool m_isCheckAgain;

        /// <summary>
        /// Comma-split ownership lists as read from PlayerPrefs; a slot holding "0" counts as free
        /// to win.
        /// </summary>
        string[] m_strClothesList;
        string[] m_strCarsList;

        /// <summary>
        /// The pending prize, or null when neither list had a free slot.
        /// </summary>
        RaffleData m_RaffleData;
        public PanelTreasureChest()
        {
            ABpath("Panel/PanelTreasureChest");
        }
        protected override void _OnInit()
        {
            m_txtGold = m_myTran.Find("Gold/Text").GetComponent<Text>();
            m_rawPossible = m_myTran.Find("Top/Mask/RawImage").GetComponent<RawImage>();
            m_btnOpen = m_myTran.Find("btnOpen").GetComponent<Button>();
            m_btnThank = m_myTran.Find("btnNoThank").GetComponent<Button>();
            m_goTop = m_myTran.Find("Top").gameObject;
            m_rawShow = m_myTran.Find("Center/RawImage").GetComponent<RawImage>();
            m_goBao = m_myTran.Find("Center/Image").gameObject;
            // The prize image stays hidden until the ad reward arrives; the chest image shows in
            // the meantime.
            __SwitchActivity(m_rawShow.gameObject, false);
            // The pick must run before __CountTopShow, which reads m_RaffleData to choose the
            // preview.
            __CountClothes();
            __CountTopShow();
            __GoldChange(UIManager.Instance.GetStrGold());

            //视频准备
            m_btnOpen.interactable=LyAds.isAdReady(Singleton<Const>.Instance.AdList[8]);
        }
        protected override void _AddEvent()
        {
            m_btnOpen.onClick.AddListener(__OnOpen);
            m_btnThank.onClick.AddListener(__OnNoThank);
            //金币变化
            UIManager.Instance.RegisterMoneyChange(__GoldChange);
        }
        protected override void _OnDestroy()
        {
            base._OnDestroy();
        }
        /// <summary>
        /// 游戏设置
        /// </summary>
        void __GoSetting()
        {

            UIManager.Instance.ShowPanel<PanelSetting>(panelLevel.Normal);
        }
        /// <summary>
        /// 点击拿抽出的东西
        /// </summary>
        void __OnOpen()
        {
            Debug.Log("点击单个宝箱");
            // This callback only reports a failed ad load with a toast; the prize logic runs in
            // the close callback and only when isReward is true.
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
                    Debug.Log("单个宝箱成功");
                    MainManager.Instance.PlayAudio(2, false);
                    __SwitchActivity(m_rawShow.gameObject, true);
                    __SwitchActivity(m_goBao, false);
                    __PickClothes();
                    __SwitchActivity(m_btnOpen.gameObject, false);

                    // When no prize was drawn, __PickClothes has already set the fallback gold
                    // texture, and this check keeps it from being replaced.
                    if (m_rawShow && m_RaffleData != null)
                    {
                        m_rawShow.texture = MainManager.Instance.ResourcesLoadTexture(m_RaffleData.Group + "/" + (m_RaffleData.index + 1));
                    }
                }
            };
            LyAds.openAd(Singleton<Const>.Instance.AdList[8], openAdResultCallback, onAdCloseCallback);
        }

        /// <summary>
        /// 不谢谢直接关
        /// </summary>
        void __OnNoThank()
        {
            MainManager.Instance.PlayAudio(2, false);
            UIManager.Instance.HidePanel<PanelTreasureChest>();
            MainManager.Instance.EnterShop();
        }

        /// <summary>
        /// 选人物
        /// </summary>
        void __PickClothes()
        {
            if (m_RaffleData != null)
            {
                if (m_RaffleData.Group == "Clothes")
                {
                    // Writes the slot's own index as text into the list, then saves the whole list
                    // back under the group's key.
                    m_strClothesList[m_RaffleData.index] = m_RaffleData.index.ToString();
                    __SaveClothes();
                }
                else if (m_RaffleData.Group == "Cars")
                {
                    m_strCarsList[m_RaffleData.index] = m_RaffleData.index.ToString();
                    __SaveCars();
                }
            }
            else
            {
                // No free slot existed in either group, so only a gold image is shown and nothing
                // is saved.
                m_rawShow.texture = MainManager.Instance.ResourcesLoadTexture("Cars/Gold");
            }
        }

        /// <summary>
        /// 显示头部显示的可能出现的东西
        /// </summary>
        void __CountTopShow()
        {
            // The texture path is the group name plus the one-based slot number, e.g. Cars with
            // index 4 loads "Cars/5". With no prize, the whole top area is hidden instead.
            if (m_rawPossible && m_RaffleData != null)
            {
                m_rawPossible.texture = MainManager.Instance.ResourcesLoadTexture(m_RaffleData.Group + "/" + (m_RaffleData.index + 1));
            }
            else
            {
                __SwitchActivity(m_goTop, false);
            }
        }
        /// <summary>
        /// 是否展示
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="bo"></param>
        void __SwitchActivity(GameObject obj, bool bo)
        {
            // Skips SetActive when the object is null or already in the wanted state.
            if (obj != null && obj.activeSelf != bo)
            {
                obj.SetActive(bo);
            }
        }

        /// <summary>
        /// 判断本次开得是角色还是车子
        /// </summary>
        void __CountClothes()
        {
            // Integer Range gives 0 to 99, so 51 to 99 (49 of 100 values) picks clothes and 0 to
            // 50 (51 values) picks cars.
            float random = Random.Range(0, 100);
            m_isCheckAgain = true;
            if (random > 50)
            {
                __GetClothes();
            }
            else
            {
                __GetCars();
            }
        }

        /// <summary>
        /// 获取人物的判断
        /// </summary>
        void __GetClothes()
        {
            string str_clothes = PlayerPrefs.GetString("ClothesData");
            if (string.IsNullOrEmpty(str_clothes))
            {
                // With no saved data, a nine-slot default is written in which only slot 0 holds
                // "1", so slots 1 to 8 are free.
                PlayerPrefs.SetString("ClothesData", "1,0,0,0,0,0,0,0,0");
                m_strClothesList = new string[] { "1", "0", "0", "0", "0", "0", "0", "0", "0" };
            }
            else
            {
                m_strClothesList = str_clothes.Split(',');
            }
            __RandomClothes(m_strClothesList, "Clothes");
        }
        /// <summary>
        /// 获取车子的判断
        /// </summary>
        void __GetCars()
        {
            string str_cars = PlayerPrefs.GetString("CarsData");
            if (string.IsNullOrEmpty(str_cars))
            {
                // Same nine-slot default as for clothes, stored under CarsData.
                PlayerPrefs.SetString("CarsData", "1,0,0,0,0,0,0,0,0");
                m_strCarsList = new string[] { "1", "0", "0", "0", "0", "0", "0", "0", "0" };
            }
            else
            {
                m_strCarsList = str_cars.Split(',');
            }
            __RandomClothes(m_strCarsList, "Cars");
        }
        /// <summary>
        /// 最后随机的
        /// </summary>
        /// <param name="strings"></param>
        /// <param name="group"></param>
        void __RandomClothes(string[] strings, string group)
        {
            // Collects each index whose entry is exactly "0" and draws one uniformly, e.g. for
            // "1,0,1,0" the candidates are 1 and 3.
            List<int> saleList = new List<int>();
            for (int i = 0; i < strings.Length; i++)
            {
                if (strings[i] == "0")
                {
                    saleList.Add(i);
                }
            }
            if (saleList.Count > 0)
            {
                int pickIndex = saleList[Random.Range(0, saleList.Count)];
                m_RaffleData = new RaffleData();
                m_RaffleData.Group = group;
                m_RaffleData.index = pickIndex;
            }
            else
            {
                // Both lists full: after one switch to the other group m_isCheckAgain is false, so
                // the second miss ends here with m_RaffleData still null.
                if (m_isCheckAgain)
                {
                    m_isCheckAgain = false;
                    if (group == "Clothes")
                    {
                        __GetCars();
                    }
                    else if (group == "Cars")
                    {
                        __GetClothes();
                    }
                }
            }
        }
        /// <summary>
        /// 数据保存
        /// </summary>
        void __SaveClothes()
        {
            if (m_strClothesList != null && m_strClothesList.Length > 0)
            {
                // Joins the entries with commas, e.g. {"1","0","2"} becomes "1,0,2", the same
                // shape that __GetClothes splits.
                string msg = "";
                for (int i = 0; i < m_strClothesList.Length; i++)
                {
                    msg += m_strClothesList[i];
                    if (i != m_strClothesList.Length - 1)
                    {
                        msg += ",";
                    }
                }
                PlayerPrefs.SetString("ClothesData", msg);
            }
        }
        /// <summary>
        /// 数据保存
        /// </summary>
        void __SaveCars()
        {
            if (m_strCarsList != null && m_strCarsList.Length > 0)
            {
                // Same comma join as __SaveClothes, stored under CarsData.
                string msg = "";
                for (int i = 0; i < m_strCarsList.Length; i++)
                {
                    msg += m_strCarsList[i];
                    if (i != m_strCarsList.Length - 1)
                    {
                        msg += ",";
                    }
                }
                PlayerPrefs.SetString("CarsData", msg);
            }
        }
        //金币变化
        void __GoldChange(string gold)
        {
            m_txtGold.text = gold;
        }

        protected override void _RemoveAtAll()
        {
            // Removes the money-change callback added in _AddEvent so it no longer updates this
            // panel's text.
            UIManager.Instance.UnregisterMoneyChange(__GoldChange);
        }
    }
}
