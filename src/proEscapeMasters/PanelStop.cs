/*
 * Pause panel: opening it sets Time.timeScale to 0 and opens an ad, and _RemoveAtAll sets the time
 * scale back to 1. Each of its three buttons hides the panel. Restart and main also restart the
 * game and then put PanelMain into its start or init state respectively.
 */
using welvabex;
using UnityEngine;
using UnityEngine.UI;

namespace proEscapeMasters
{
    /// <summary>
    /// 游戏暂停面板
    /// </summary>
    public class PanelStop : BasePanel
    {
        private Button m_btnBack;
        private Button m_btnRestart;
        private Button m_btnMain;
        bool m_isOriginDraw;
        public PanelStop()
        {
            ABpath("Panel/PanelStop");
        }
        protected override void _OnInit()
        {
            m_btnBack = m_myTran.Find("BtnBack").GetComponent<Button>();
            m_btnRestart = m_myTran.Find("BtnRestart").GetComponent<Button>();
            m_btnMain = m_myTran.Find("BtnMain").GetComponent<Button>();
            //时间暂停
            Time.timeScale = 0f;
            LyAds.openAd(Singleton<Const>.Instance.AdList[1]);
        }
        protected override void _AddEvent()
        {
            // Listeners are added only after _OnInit has found the buttons, because BasePanel
            // calls _AddEvent last.
            m_btnBack.onClick.AddListener(__OnBack);
            m_btnRestart.onClick.AddListener(__OnRestart);
            m_btnMain.onClick.AddListener(__OnMain);
        }
        protected override void _OnDestroy()
        {
            base._OnDestroy();
        }
        void __OnRestart()
        {
            // Hiding comes before RestartGame and the PanelMain call, as it does in __OnMain.
            UIManager.Instance.HidePanel<PanelStop>();
            MainManager.Instance.RestartGame();
            UIManager.Instance.GetPanel<PanelMain>().GoStart();
            MainManager.Instance.PlayAudio(2, false);
        }
        void __OnBack()
        {
            MainManager.Instance.PlayAudio(2, false);
            UIManager.Instance.HidePanel<PanelStop>();
        }
        void __OnMain()
        {
            UIManager.Instance.HidePanel<PanelStop>();
            MainManager.Instance.RestartGame();
            UIManager.Instance.GetPanel<PanelMain>().GoInit();
            MainManager.Instance.PlayAudio(2, false);
        }

        protected override void _RemoveAtAll()
        {
            // Undoes the zero time scale set in _OnInit; nothing else in this panel restores it.
            Time.timeScale = 1f;
        }

    }

}
