/*
 * Failure screen that shows current gold and offers two ways out: revive after a rewarded ad, or
 * restart. Opening it plays sound 16 and enables the revive button only if ad entry 5 is ready. A
 * rewarded close revives through MainManager, hides this panel and restarts play via
 * PanelMain.GoStart; the restart button instead hides the panel and calls RestartGame.
 */
using UnityEngine.UI;
using welvabex;
using UnityEngine;

namespace proEscapeMasters
{
    public class PanelFailure : BasePanel
    {

        private Text m_txtGold;

        private Text m_txtGettingGold;

        private Button m_btnResurgence;

        private Button m_btnRestart;

        public PanelFailure()
        {

            ABpath( "Panel/PanelFailure" );
        }

        protected override void _OnInit()
        {
            /*--------绑定引用-------*/
            m_txtGold = m_myTran.Find( "Gold/Text" ).GetComponent<Text>();
            m_txtGettingGold = m_myTran.Find( "GettingGold/Text" ).GetComponent<Text>();
            m_btnResurgence = m_myTran.Find( "BtnResurgence" ).GetComponent<Button>();
            m_btnRestart = m_myTran.Find( "Restart" ).GetComponent<Button>();

            __GoldChange( UIManager.Instance.GetStrGold() );
            MainManager.Instance.PlayAudio( 16 , false );


            // Readiness is checked once, when the panel initializes.
            m_btnResurgence.interactable = LyAds.isAdReady( Singleton<Const>.Instance.AdList[ 5 ] );




        }

        void __GoldChange( string gold )
        {
            m_txtGold.text = gold;
        }


        protected override void _AddEvent()
        {
            m_btnResurgence.onClick.AddListener( __OnResurgence );
            m_btnRestart.onClick.AddListener( __OnRestart );

            UIManager.Instance.RegisterMoneyChange( __GoldChange );
        }


        void __OnResurgence()
        {
            Debug.Log( "点击复活" );
            // Not getting an ad only produces a toast; the revive itself waits for a rewarded
            // close.
            OpenAdResultCallback resultCallback = delegate ( bool isSuccess )
            {
                if ( !isSuccess )
                {
                    LyGames.showToast( "暂无视频广告，请稍后再试" );
                }
            };

            OnAdCloseCallback adCloseCallback = delegate ( bool isReward )
            {
                if ( isReward )
                {
                    Debug.Log( "复活成功" );
                    MainManager.Instance.PlayAudio( 2 , false );
                    MainManager.Instance.Resurgence();
                    UIManager.Instance.HidePanel<PanelFailure>();
                    // ShowPanel's result is used directly, so PanelMain must come back non-null
                    // here.
                    UIManager.Instance.ShowPanel<PanelMain>( panelLevel.Normal ).GoStart();
                }
            };

            LyAds.openAd( Singleton<Const>.Instance.AdList[ 5 ] , resultCallback , adCloseCallback );

        }

        void __OnRestart()
        {
            MainManager.Instance.PlayAudio( 2 , false );
            UIManager.Instance.HidePanel<PanelFailure>();
            MainManager.Instance.RestartGame();
        }


        /// <summary>
        /// Removes the gold listener that _AddEvent registered.
        /// </summary>
        protected override void _RemoveAtAll()
        {
            UIManager.Instance.UnregisterMoneyChange( __GoldChange );
        }
        protected override void _OnDestroy()
        {
            base._OnDestroy();

        }
    }
}
