/*
 * Main in-game HUD panel, loaded from "Panel/PanelMain", that switches between a pre-round layout
 * and an in-round layout and shows level progress, gold, keys and a timed expression bubble over a
 * player. _OnInit looks up every child widget by path, forces the idle layout and fills the gold,
 * key and level displays, and _AddEvent then wires the buttons and the UIManager key and money
 * callbacks. __GoStart and __GoInit are mirror images: one hides the menu buttons, shows Stop and
 * the key box and registers __Update with MainManager, the other restores the menu and unregisters
 * it. m_IsStart records which of the two layouts was applied last, and _RemoveAtAll undoes the
 * MainManager and UIManager registrations.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
namespace proEscapeMasters
{
    public class PanelMain : BasePanel
    {
        #region Variable
        /// <summary>
        /// Widget references below are filled only in _OnInit by Find paths, so any rename in the
        /// prefab hierarchy surfaces as a NullReferenceException there.
        /// </summary>
        Button m_btnStart;
        Button m_btnSetting;
        Button m_btnStop;
        Button m_btnCloth;
        Button m_btnCars;
        Button m_btnWin;

        Text m_txtGold;
        GameObject m_goTips;
        GameObject m_goProgress;
        Transform m_tranKey;
        GameObject m_goFace;

        /// <summary>
        /// Player the expression bubble follows; set by __SetExpression and read every frame by
        /// SetFacePos while m_isShow is true.
        /// </summary>
        SinglePlayerHandle m_player;
        bool m_isShow = false;

        RawImage m_rawExpression;
        Text m_txtLevel;

        List<Toggle> m_listKey;

        /// <summary>
        /// True between __GoStart and __GoInit; exposed through GetStartStatic so callers can tell
        /// the in-round layout from the menu layout.
        /// </summary>
        bool m_IsStart = false;
        /// <summary>
        /// Handle of the pending hide call for the expression bubble; null when no hide is
        /// scheduled, so a new expression can cancel the old timer.
        /// </summary>
        strDelay m_delayData = null;
        GameObject m_goGuoGuang;
        /// <summary>
        /// Fifteen progress segments (Image1..Image15) and four icons (Icon1..Icon4), indexed from
        /// zero in the order found.
        /// </summary>
        List<Image> m_listProgress;
        List<RawImage> m_listIcon;
        InputField m_inputTest;
        Button m_btnTest;

        Button m_btnWithdraw;
        #endregion

        #region Function
        public void GoStart()
        {
            __GoStart();
        }

        public void GoInit()
        {
            __GoInit();
        }

        public void SetExpression(SinglePlayerHandle play, Face type)
        {
            __SetExpression(play, type);
        }

        public bool GetStartStatic()
        {
            return m_IsStart;
        }

        public void WinBtnSwitch(bool bo)
        {
            __ShowWinBtn(bo);
        }

        public void SwitchWinTitle(bool bo)
        {
            __SwitchWinTitle(bo);
        }

        public void Minus()
        {
            __Minus();
        }

        #endregion

        #region Base

        public PanelMain()
        {
            ABpath("Panel/PanelMain");
        }

        /// <summary>
        /// Looks up every widget, then forces the idle layout: Stop, key box, Win, face bubble and
        /// GuoGuang hidden, Start shown. Must run before _AddEvent, which subscribes to the buttons
        /// found here. The closing calls pull current key and gold values from UIManager so the
        /// display is correct before any change event arrives.
        /// </summary>
        protected override void _OnInit()
        {
            m_btnStart = m_myTran.Find("BtnStart").GetComponent<Button>();
            m_btnSetting = m_myTran.Find("BtnSetting").GetComponent<Button>();
            m_btnStop = m_myTran.Find("BtnStop").GetComponent<Button>();
            m_btnCloth = m_myTran.Find("BtnCloth").GetComponent<Button>();
            m_btnCars = m_myTran.Find("BtnCars").GetComponent<Button>();
            m_btnWin = m_myTran.Find("BtnWin").GetComponent<Button>();

            m_txtGold = m_myTran.Find("Gold/Text").GetComponent<Text>();
            m_goTips = m_myTran.Find("Tips").gameObject;
            m_goProgress = m_myTran.Find("Progress").gameObject;

            m_listProgress = new List<Image>();
            m_listIcon = new List<RawImage>();
            // The Find loops expect exactly 15 progress images, 4 icons and 3 key toggles;
            // __CountLevel and __CountLevelColor index these lists directly.
            for(int i=1;i<=15; ++i)
            {
                Image go = m_myTran.Find("Progress/Image" + i).GetComponent<Image>();
                m_listProgress.Add(go);
            }
            for(int i = 1; i <= 4; ++i)
            {
                RawImage go=m_myTran.Find("Progress/Icon" + i).GetComponent<RawImage>();
                m_listIcon.Add(go);
            }

            m_tranKey = m_myTran.Find("KeyBox").transform;
            m_goFace = m_myTran.Find("Face").gameObject;
            m_rawExpression = m_myTran.Find("Face/Expression").GetComponent<RawImage>();
            m_txtLevel = m_myTran.Find("LevelTxt").GetComponent<Text>();
            m_goGuoGuang = m_myTran.Find("GuoGuang").gameObject;

            m_listKey = new List<Toggle>();

            m_inputTest= m_myTran.Find("InputField").GetComponent<InputField>();
            m_btnTest= m_myTran.Find("Button").GetComponent<Button>();

            m_btnWithdraw = m_myTran.Find("BtnWithdraw").GetComponent<Button>();

            for (int i = 1; i <= 3; ++i)
            {
                m_listKey.Add(m_myTran.Find("KeyBox/Toggle" + i).GetComponent<Toggle>());
            }
            // Each activeSelf check only avoids a redundant SetActive; the resulting state is the
            // same either way.
            if (m_btnStop.gameObject.activeSelf)
            {
                m_btnStop.gameObject.SetActive(false);
            }
            if (m_tranKey.gameObject.activeSelf)
            {
                m_tranKey.gameObject.SetActive(false);
            }
            if (m_btnWin.gameObject.activeSelf)
            {
                m_btnWin.gameObject.SetActive(false);
            }
            if (!m_btnStart.gameObject.activeSelf)
            {
                m_btnStart.gameObject.SetActive(true);
            }
            if (m_goFace.activeSelf)
            {
                m_goFace.SetActive(false);
            }
            // Unity's object truthiness test: skipped when the reference is null or the object has
            // been destroyed.
            if (m_goGuoGuang)
            {
                m_goGuoGuang.SetActive(false);
            }
            __CountKey(UIManager.Instance.GetKey());
            __CountMoney(UIManager.Instance.GetStrGold());
            __CountLevel();
            _CheckIsOpenHB();
        }

        /// <summary>
        /// UIManager callbacks registered here are removed in _RemoveAtAll; the button listeners
        /// are not removed there.
        /// </summary>
        protected override void _AddEvent()
        {
            m_btnStart.onClick.AddListener(__GoStart);
            m_btnSetting.onClick.AddListener(__GoSetting);
            m_btnStop.onClick.AddListener(__GoStop);
            m_btnCars.onClick.AddListener(__GoCars);
            m_btnCloth.onClick.AddListener(__GoCloth);

            UIManager.Instance.RegisterKeyChange(__CountKey);
            UIManager.Instance.RegisterMoneyChange(__CountMoney);
            m_btnWithdraw.onClick.AddListener(__OpenWithdrawPanel);
        }

        /// <summary>
        /// Debug level jump reached with the P key from __Update. A failed parse leaves level at 0,
        /// and Math.Max raises it and any negative entry to 1, so "abc" or "-3" both store level 1.
        /// _OnInit is re-run afterwards to reset the layout and recompute the level display from
        /// the new stored value.
        /// </summary>
        void __GoLevel()
        {
            int level = 1;
            int.TryParse(m_inputTest.text, out level);
            level = Math.Max(level, 1);
            PlayerPrefs.SetInt("CurLevel", level);
            MainManager.Instance.RestartGame();
            _OnInit();
        }

        protected override void _OnDestroy()
        {
            base._OnDestroy();
        }

        #region portal
        /// <summary>
        /// Enters the in-round layout and registers __Update with MainManager so the bubble tracks
        /// the player each frame; also enables mouse drawing. __GoInit is the exact reverse and
        /// must be called to stop the update.
        /// </summary>
        void __GoStart()
        {
            if (m_btnStart.gameObject.activeSelf)
            {
                m_btnStart.gameObject.SetActive(false);
            }
            if (m_goTips.activeSelf)
            {
                m_goTips.SetActive(false);
            }
            if (m_goProgress.activeSelf)
            {
                m_goProgress.SetActive(false);
            }
            if (m_btnSetting.gameObject.activeSelf)
            {
                m_btnSetting.gameObject.SetActive(false);
            }
            if (m_btnCars.gameObject.activeSelf)
            {
                m_btnCars.gameObject.SetActive(false);
            }
            if (m_btnCloth.gameObject.activeSelf)
            {
                m_btnCloth.gameObject.SetActive(false);
            }
            if (!m_btnStop.gameObject.activeSelf)
            {
                m_btnStop.gameObject.SetActive(true);
            }
            if (!m_tranKey.gameObject.activeSelf)
            {
                m_tranKey.gameObject.SetActive(true);
            }
            if (m_btnWin.gameObject.activeSelf)
            {
                m_btnWin.gameObject.SetActive(false);
            }
            if (m_goFace.activeSelf)
            {
                m_goFace.SetActive(false);
            }
            if (m_goGuoGuang)
            {
                m_goGuoGuang.SetActive(false);
            }
            // Set last, after the widgets have switched, so GetStartStatic reports true only once
            // the play layout is in place.
            m_IsStart = true;
            MainManager.Instance.MouseDrawSwitch(true);
            MainManager.Instance.RegisterUpdate(__Update);
        }
        /// <summary>
        /// Returns to the menu layout; the sequence mirrors __GoStart widget for widget, so a
        /// widget added to one should be added to the other.
        /// </summary>
        void __GoInit()
        {
            if (!m_btnStart.gameObject.activeSelf)
            {
                m_btnStart.gameObject.SetActive(true);
            }
            if (!m_goTips.activeSelf)
            {
                m_goTips.SetActive(true);
            }
            if (!m_goProgress.activeSelf)
            {
                m_goProgress.SetActive(true);
            }
            if (!m_btnSetting.gameObject.activeSelf)
            {
                m_btnSetting.gameObject.SetActive(true);
            }
            if (!m_btnCars.gameObject.activeSelf)
            {
                m_btnCars.gameObject.SetActive(true);
            }
            if (!m_btnCloth.gameObject.activeSelf)
            {
                m_btnCloth.gameObject.SetActive(true);
            }
            if (m_btnStop.gameObject.activeSelf)
            {
                m_btnStop.gameObject.SetActive(false);
            }
            if (m_tranKey.gameObject.activeSelf)
            {
                m_tranKey.gameObject.SetActive(false);
            }
            if (m_btnWin.gameObject.activeSelf)
            {
                m_btnWin.gameObject.SetActive(false);
            }
            if (m_goFace.activeSelf)
            {
                m_goFace.SetActive(false);
            }
            if (m_goGuoGuang)
            {
                m_goGuoGuang.SetActive(false);
            }
            m_IsStart = false;
            MainManager.Instance.MouseDrawSwitch(false);
            MainManager.Instance.UnregisterUpdate(__Update);
        }

        /// <summary>
        /// Runs every frame only while registered by __GoStart.
        /// </summary>
        private void __Update()
        {
            SetFacePos();
            if (Input.GetKeyDown(KeyCode.P))
            {
                __GoLevel();
            }
        }

        /// <summary>
        /// Reads the stored level, then lights the first curNum segments orange and leaves the rest
        /// white. curNum is the position within a 15-level cycle, with multiples of 15 mapped to 15
        /// instead of 0: level 30 lights all 15 segments, level 31 lights one.
        /// </summary>
        void __CountLevel()
        {
            int curLevel = __GetCurLevel();
            m_txtLevel.text = "第" + curLevel + "关";
            int curNum = curLevel % 15 == 0 ? 15 : curLevel % 15;
            for(int i = 0; i < m_listProgress.Count; ++i)
            {
                if(i < curNum)
                {
                    m_listProgress[i].color = new Color(1, 0.725f, 0);
                }
                else
                {
                    m_listProgress[i].color = Color.white;
                }
            }
            __CountLevelColor(curLevel);
        }

        /// <summary>
        /// Chooses the four icon textures from the number of completed 15-level cycles. level / 15
        /// is already integer division, so Floor does not change it. Each cycle shifts the texture
        /// suffixes by 3 modulo 5: level 14 gives count 0 and suffixes 0,1,2,3, while level 31
        /// gives count 2 and suffixes 6,7,8,9 mod 5 = 1,2,3,4.
        /// </summary>
        void __CountLevelColor(int level)
        {
            int count = (int)Mathf.Floor(level / 15);
            int a1 = (0 + 3 * count) % 5;
            int a2 = (1 + 3 * count) % 5;
            int a3 = (2 + 3 * count) % 5;
            int a4 = (3 + 3 * count) % 5;
            m_listIcon[0].texture = MainManager.Instance.ResourcesLoadTexture("PanelMainIcon/zjm_img_police0" + a1);
            m_listIcon[1].texture = MainManager.Instance.ResourcesLoadTexture("PanelMainIcon/zjm_img_policeCenter" + a2);
            m_listIcon[2].texture = MainManager.Instance.ResourcesLoadTexture("PanelMainIcon/zjm_img_policeCenter" + a3);
            m_listIcon[3].texture = MainManager.Instance.ResourcesLoadTexture("PanelMainIcon/zjm_img_police0" + a4);
        }

        /// <summary>
        /// PlayerPrefs returns 0 when "CurLevel" was never saved, so both a missing key and a
        /// non-positive value yield level 1.
        /// </summary>
        int __GetCurLevel()
        {
            int level = PlayerPrefs.GetInt("CurLevel");
            if (level <= 0)
            {
                level = 1;
            }
            return level;
        }

        /// <summary>
        /// Registered with UIManager as the key-change callback; it only forwards to __RefreshKey.
        /// </summary>
        void __CountKey(int key)
        {
            __RefreshKey(key);
        }

        /// <summary>
        /// Guarded because UIManager may invoke this money callback when m_txtGold is null or
        /// destroyed.
        /// </summary>
        void __CountMoney(string money)
        {
            if (m_txtGold)
            {
                m_txtGold.text = money;
            }
        }
        #endregion

        #region Button

        /// <summary>
        /// These four button handlers play audio clip 2 once and then open their panel at the
        /// Normal level.
        /// </summary>
        void __GoSetting()
        {
            MainManager.Instance.PlayAudio(2, false);
            UIManager.Instance.ShowPanel<PanelSetting>(panelLevel.Normal);
        }

        void __GoStop()
        {
            MainManager.Instance.PlayAudio(2, false);
            UIManager.Instance.ShowPanel<PanelStop>(panelLevel.Normal);
        }

        void __GoCars()
        {
            MainManager.Instance.PlayAudio(2, false);
            UIManager.Instance.ShowPanel<PanelCars>(panelLevel.Normal);
        }

        void __GoCloth()
        {
            MainManager.Instance.PlayAudio(2, false);
            UIManager.Instance.ShowPanel<PanelClothes>(panelLevel.Normal);
        }
        #endregion

        #region Expression    

        /// <summary>
        /// Converts a world position to a point relative to the canvas centre. The viewport
        /// position is shifted so the centre is (0,0) and scaled by the canvas size: viewport
        /// (0.75, 0.5) on a 1080x1920 canvas gives (270, 0).
        /// </summary>
        Vector2 __WorldToScene(Vector3 TargetPos)
        {
            Vector2 vec = Com.m_tranCanvas.GetComponent<RectTransform>().sizeDelta;
            Vector3 ViewportPosition = Camera.main.WorldToViewportPoint(TargetPos);
            Vector2 tv2 = new Vector2(ViewportPosition.x - 0.5f, ViewportPosition.y - 0.5f);
            return new Vector2(tv2.x * vec.x, tv2.y * vec.y);
        }

        /// <summary>
        /// Shows the bubble over the given player and schedules it to hide through DelayCall with a
        /// delay of 2. Any previous pending hide is cancelled first, so a new expression gets its
        /// full display time instead of being cut short by the earlier timer. The callback clears
        /// m_delayData itself so a later call does not try to cancel a finished delay.
        /// </summary>
        void __SetExpression(SinglePlayerHandle play, Face type)
        {
            m_goFace.gameObject.SetActive(true);
            m_isShow = true;
            m_rawExpression.texture = __GetFaceImage(type);
            m_player = play;
            m_goFace.transform.localPosition = __WorldToScene(play.GetPlayerPos());
            if (m_delayData != null)
            {
                MainManager.Instance.RemoveAllDelay(m_delayData);
            }
            m_delayData = MainManager.Instance.DelayCall(2, () =>
            {
                m_delayData = null;
                if (m_goFace)
                {
                    m_goFace.gameObject.SetActive(false);
                }
                m_isShow = false;
            });
        }

        /// <summary>
        /// Keeps the bubble over the player while it is shown; when the player state is ladder, the
        /// position is not updated and the bubble stays where it was last placed.
        /// </summary>
        void SetFacePos()
        {
            if (m_isShow && m_goFace && m_player.GetStatic() != PlayerStatic.ladder)
            {
                m_goFace.transform.localPosition = __WorldToScene(m_player.GetPlayerPos());
            }
        }

        //获取图片
        Texture __GetFaceImage(Face type)
        {
            // Face values without a case here leave url empty and pass that to
            // ResourcesLoadTexture.
            string url = "";
            switch (type)
            {
                case Face.angry:
                    url = "Face/" + __RandomAndOne(new string[] { "angry1", "angry2", "angry2" }); break;
                case Face.complacent:
                    url = "Face/complacent"; break;
                case Face.encouraging:
                    url = "Face/" + __RandomAndOne(new string[] { "encouraging1", "encouraging2", "encouraging3" }); break;
                case Face.excited:
                    url = "Face/" + __RandomAndOne(new string[] { "excited1", "excited2", "excited3" }); break;
                case Face.happy:
                    url = "Face/happy"; break;
                case Face.lost:
                    url = "Face/" + __RandomAndOne(new string[] { "lost1", "lost2" }); break;
                case Face.nervous:
                    url = "Face/nervous"; break;
                case Face.swimming:
                    url = "Face/swimming"; break;
                case Face.thinking:
                    url = "Face/thinking"; break;
            }
            return MainManager.Instance.ResourcesLoadTexture(url);
        }

        /// <summary>
        /// Picks an entry by splitting 0..100 into equal bands of width 100 / Length: for three
        /// names, a roll of 50 is above 33.3 and at most 66.7, so index 1 is chosen. An empty array
        /// returns "".
        /// </summary>
        string __RandomAndOne(string[] str)
        {
            float a1 = UnityEngine.Random.Range(0f, 100f);
            float b = 100f / str.Length;
            for (int i = 0; i < str.Length; ++i)
            {
                if (a1 <= (i + 1) * b)
                {
                    return str[i];
                }
            }
            return "";
        }

        #endregion

        /// <summary>
        /// Removing before adding keeps exactly one __ToWin listener however many times the button
        /// is shown. Hiding leaves the listener attached.
        /// </summary>
        void __ShowWinBtn(bool bo)
        {
            m_btnWin.gameObject.SetActive(bo);
            if (bo)
            {
                m_btnWin.onClick.RemoveListener(__ToWin);
                m_btnWin.onClick.AddListener(__ToWin);
            }
        }

        /// <summary>
        /// Shows or hides the GuoGuang object only when its current state differs from the
        /// requested one.
        /// </summary>
        void __SwitchWinTitle(bool bo)
        {
            if (m_goGuoGuang.activeSelf != bo)
            {
                m_goGuoGuang.SetActive(bo);
            }
        }

        /// <summary>
        /// Hides the Win button, marks every player dead, reports the win to MainManager, then
        /// forces the camera onto the car. The car's z is replaced with -10, so the camera's depth
        /// is not taken from the car position.
        /// </summary>
        void __ToWin()
        {
            if (m_btnWin.gameObject.activeSelf)
            {
                m_btnWin.gameObject.SetActive(false);
            }
            MainManager.Instance.SetAllPlayerState(PlayerStatic.die);
            MainManager.Instance.ToWin(true);
            Vector3 pos = MainManager.Instance.GetCarPos();
            pos.z = -10;
            MainManager.Instance.SetMandatoryCamera(pos);
        }

        /// <summary>
        /// Turns on the first hasKey toggles and turns the rest off by counting hasKey down once
        /// per toggle: 2 keys gives on, on, off, and any count of 3 or more turns all three on. A
        /// negative count leaves the toggles untouched.
        /// </summary>
        void __RefreshKey(int hasKey)
        {
            if (hasKey < 0)
            {
                return;
            }
            for (int i = 0; i < m_listKey.Count; ++i)
            {
                if (hasKey > 0)
                {
                    m_listKey[i].isOn = true;
                }
                else
                {
                    m_listKey[i].isOn = false;
                }
                --hasKey;
            }
        }
        protected void __OpenWithdrawPanel()
        {
            UIManager.Instance.ShowPanel<PanelWithdraw>(panelLevel.Normal);
        }
        /// <summary>
        /// Shows the red-envelope panel only when the stored HongBao amount is below 19.5, the
        /// HongBao_isOpen flag is 1 and the ad at AdList index 10 is ready; any other case opens
        /// the win panel instead.
        /// </summary>
        void __Minus()
        {
            if (PlayerPrefs.GetFloat("HongBao_currentMoney") < 19.5f && PlayerPrefs.GetInt("HongBao_isOpen") == 1 && welvabex.LyAds.isAdReady(Singleton<Const>.Instance.AdList[10]))
            {
                UIManager.Instance.ShowPanel<PanelRedEnvelope>(panelLevel.Normal);
            }
            else
            {
                UIManager.Instance.ShowPanel<PanelWin>(panelLevel.Normal);
            }
        }

        /// <summary>
        /// Run only from _OnInit: a stored HongBao_isOpen of 0, including a missing key, hides the
        /// withdraw button, and any other value shows it.
        /// </summary>
        void _CheckIsOpenHB()
        {
            if (m_btnWithdraw != null)
            {
                if (PlayerPrefs.GetInt("HongBao_isOpen") == 0)
                {
                    if (m_btnWithdraw.gameObject.activeSelf)
                    {
                        m_btnWithdraw.gameObject.SetActive(false);
                    }
                }
                else
                {
                    if (!m_btnWithdraw.gameObject.activeSelf)
                    {
                        m_btnWithdraw.gameObject.SetActive(true);
                    }
                }
            }
        }

        /// <summary>
        /// Undoes the registrations made in __GoStart and _AddEvent so MainManager and UIManager no
        /// longer call into this panel after it is removed.
        /// </summary>
        protected override void _RemoveAtAll()
        {
            MainManager.Instance.UnregisterUpdate(__Update);
            UIManager.Instance.UnregisterKeyChange(__CountKey);
            UIManager.Instance.UnregisterMoneyChange(__CountMoney);
        }
        #endregion
    }
}
