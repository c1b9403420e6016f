/*
 * Shows nine clothing slots that can be selected, and unlocks a random locked one after a rewarded
 * video ad. Ownership is stored in PlayerPrefs "ClothesData" as comma-separated entries, with "0"
 * for locked; it is read into m_strClothesList during _OnInit and saved again by __SaveClothes.
 * The selected slot is persisted as "ClothesCur" by each slot toggle's listener. After a rewarded
 * ad, __OnGetting chooses the prize and __Flicker animates highlight boxes through chained
 * DelayCall steps before unlocking the prize and opening PanelGetting with its image.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using welvabex;
using System;
using UnityEngine;

namespace proEscapeMasters
{
    public class PanelClothes : BasePanel
    {

        private Button m_btnBack;

        private Button m_btnGetting;

        /// <summary>
        /// Built in one loop together with the box and image lists, so the three lists share slot
        /// indices 0 to 8.
        /// </summary>
        private List<Toggle> m_listGeZi;

        private List<Toggle> m_listGeZiBox;

        private List<RawImage> m_listRaw;

        private Text m_txtGold;

        /// <summary>
        /// Currently selected slot; this is the index stored as ClothesCur.
        /// </summary>
        private int m_curIndex;

        /// <summary>
        /// One string per slot from ClothesData; "0" marks a slot that is still locked.
        /// </summary>
        private string[] m_strClothesList;

        /// <summary>
        /// Box highlighted by the last flicker step, which the next random pick skips; it is set to
        /// -1 once a draw completes.
        /// </summary>
        private int m_intCurBox;

        /// <summary>
        /// Prize slot of the running draw; it is fixed before any flicker step runs.
        /// </summary>
        private int m_intGetting;

        /// <summary>
        /// Selecting from outside goes through the toggle, whose listener saves the choice.
        /// </summary>
        public void SetCurSelect( int index )
        {
            __SetCurSelect( index );
        }



        public PanelClothes()
        {

            ABpath( "Panel/PanelClothes" );
        }

        protected override void _OnInit()
        {
            m_listGeZi = new List<Toggle>();
            m_listGeZiBox = new List<Toggle>();
            m_listRaw = new List<RawImage>();

            // The scene objects GeZi1 to GeZi9 map to list positions 0 to 8.
            for ( int i = 1; i <= 9; i++ )
            {
                var tog = m_myTran.Find( "Center/GeZi" + i ).GetComponent<Toggle>();
                var box = m_myTran.Find( "CenterBox/GeZi" + i ).GetComponent<Toggle>();
                var raw = m_myTran.Find( "Center/GeZi" + i + "/RawImage" ).GetComponent<RawImage>();

                // tog belongs to this iteration's scope, so every listener passes back its own
                // toggle.
                tog.onValueChanged.AddListener( ( bo ) =>
                {
                    __OnTogChange( tog , bo );
                } );

                m_listGeZi.Add( tog );
                m_listGeZiBox.Add( box );
                m_listRaw.Add( raw );
            }

            m_btnBack = m_myTran.Find( "BtnBack" ).GetComponent<Button>();
            m_btnGetting = m_myTran.Find( "Getting" ).GetComponent<Button>();
            m_txtGold = m_myTran.Find( "Gold/Text" ).GetComponent<Text>();


            // Loading ownership before restoring the selection means textures and interactable
            // flags are already set when the saved toggle is switched on.
            __CheckClothesData();
            __CheckClothesCur();

            __SwitchAllBox( false );

            __GoldChange( UIManager.Instance.GetStrGold() );

            // The ad button starts enabled only if ad entry 9 is ready; later re-enabling in
            // __ShowBtn does not repeat this check.
            m_btnGetting.interactable = LyAds.isAdReady( Singleton<Const>.Instance.AdList[ 9 ] );


        }

        void __GoldChange( string gold )
        {
            m_txtGold.text = gold;
        }

        void __GetAdvertising()
        {
            Debug.Log( "点击取衣服" );
            // A failed ad open only shows a toast. The unlock runs only from the close callback,
            // and only when a reward was granted.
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
                    Debug.Log( "取衣服成功" );
                    __OnGetting();
                }
            };
            LyAds.openAd( Singleton<Const>.Instance.AdList[ 9 ] , resultCallback , adCloseCallback );
        }

        void __CheckClothesData()
        {
            var str = PlayerPrefs.GetString( "ClothesData" );
            // A missing key comes back as an empty string, which seeds the default where only the
            // first slot is owned.
            if ( string.IsNullOrEmpty( str ) )
            {
                PlayerPrefs.SetString( "ClothesData" , "1,0,0,0,0,0,0,0,0" );
                m_strClothesList = "1,0,0,0,0,0,0,0,0".Split( new char[] { ',' } );
            }
            else
            {
                m_strClothesList = str.Split( new char[] { ',' } );
            }

            if ( m_strClothesList != null && m_strClothesList.Length != 0 )
            {
                // The saved entries are indexed against the nine slot lists, so more than nine
                // entries would run past them. An owned entry at index 4 loads "Clothes/5"; a
                // locked one loads the "Cars/null" texture and disables its toggle.
                for ( int i = 0; i < m_strClothesList.Length; i++ )
                {
                    if ( m_strClothesList[ i ] != "0" )
                    {
                        m_listRaw[ i ].texture = MainManager.Instance.ResourcesLoadTexture( "Clothes/" + (i + 1) );
                        m_listGeZi[ i ].interactable = true;
                    }
                    else
                    {
                        m_listRaw[ i ].texture = MainManager.Instance.ResourcesLoadTexture( "Cars/null" );
                        m_listGeZi[ i ].interactable = false;
                    }
                }
            }
        }

        /// <summary>
        /// Only on-events count: the index is saved as ClothesCur before the click sound plays.
        /// </summary>
        void __OnTogChange( Toggle tog , bool bo )
        {
            if ( tog != null )
            {
                if ( bo )
                {
                    m_curIndex = m_listGeZi.IndexOf( tog );
                    PlayerPrefs.SetInt( "ClothesCur" , m_curIndex );
                    MainManager.Instance.PlayAudio( 2 , false );
                }


            }

        }

        /// <summary>
        /// Prevents leaving the panel or starting a second draw while delayed flicker calls are
        /// still queued.
        /// </summary>
        void __HideBtn()
        {
            m_btnBack.interactable = false;
            m_btnGetting.interactable = false;
        }
        void __ShowBtn()
        {
            m_btnBack.interactable = true;
            m_btnGetting.interactable = true;
        }


        /// <summary>
        /// Undoes the money-change registration made in _AddEvent.
        /// </summary>
        protected override void _RemoveAtAll()
        {
            UIManager.Instance.UnregisterMoneyChange( __GoldChange );
        }
        protected override void _OnDestroy()
        {
            base._OnDestroy();
        }
        protected override void _AddEvent()
        {
            m_btnBack.onClick.AddListener( __OnBack );
            m_btnGetting.onClick.AddListener( __GetAdvertising );

            UIManager.Instance.RegisterMoneyChange( __GoldChange );
        }

        void __SetCurSelect( int index )
        {

            if ( m_listGeZi != null && m_listGeZi.Count > index )
            {
                m_listGeZi[ index ].isOn = true;
                m_curIndex = index;
            }
        }
        void __CheckClothesCur()
        {
            // With no saved value, GetInt yields 0, so slot 0 is selected.
            m_curIndex = PlayerPrefs.GetInt( "ClothesCur" );
            if ( m_listGeZi != null && m_listGeZi.Count > m_curIndex )
            {
                // Toggling off and then on guarantees an onValueChanged(true) event, so the
                // listener re-saves ClothesCur even if the toggle was already on.
                m_listGeZi[ m_curIndex ].isOn = false;
                m_listGeZi[ m_curIndex ].isOn = true;
            }
        }

        /// <summary>
        /// ClothesCur has already been saved by the toggle listener before ReadClothes is called.
        /// </summary>
        void __OnBack()
        {
            MainManager.Instance.PlayAudio( 2 , false );
            UIManager.Instance.HidePanel<PanelClothes>();
            MainManager.Instance.ReadClothes();
        }

        void __OnGetting()
        {
            MainManager.Instance.PlayAudio( 2 , false );
            __HideBtn();
            var needNew = new List<int>();
            // Gathers every locked index as a candidate prize.
            for ( int i = 0; i < m_strClothesList.Length; i++ )
            {
                if ( m_strClothesList[ i ] == "0" )
                {
                    needNew.Add( i );
                }
            }

            if ( needNew != null && needNew.Count > 0 )
            {
                // The upper bound of int Random.Range is exclusive, so the pick stays within
                // needNew.
                int ran = UnityEngine.Random.Range( 0 , needNew.Count );

                m_intGetting = needNew[ ran ];

                // The entry becomes the slot's own index as a string; it is written to ClothesData
                // only when the animation finishes.
                m_strClothesList[ m_intGetting ] = m_intGetting.ToString();

                // Several candidates start a 20-step countdown; a single candidate skips directly
                // to the final call with ci 0.
                if ( needNew.Count > 1 )
                {
                    __Flicker( 20 , needNew );
                }
                else
                {
                    __Flicker( 0 , needNew );
                }
            }
            else
            {
                // Everything is already owned, so the buttons are simply unlocked again.
                __ShowBtn();
                Debug.Log( "PanelClothes __OnGetting is not needNew" );
            }
        }


        /// <summary>
        /// Countdown animation: the delay per step is (21 - ci) * 0.02 s after decrement, 0.04 s up
        /// to 0.42 s for the winning step, then finalize when called with ci 0.
        /// </summary>
        void __Flicker( int ci , List<int> needNew )
        {
            if ( ci > 0 )
            {
                var time = (21 - ( --ci)) * 0.02f;

                if ( ci == 0 )
                {
                    m_listGeZiBox[ m_intGetting ].isOn = true;

                    MainManager.Instance.DelayCall( time , () =>
                    {
                        __Flicker( ci , needNew );
                    } );
                }
                else
                {
                    // myCullCurRandom avoids repeating the last lit box. Earlier boxes are not
                    // switched off between steps; the final call clears them all at once.
                    var ran = UnityEngine.Random.Range( 0 , needNew.Count );
                    m_intCurBox = myCullCurRandom( needNew , m_intCurBox );

                    m_listGeZiBox[ m_intCurBox ].isOn = true;

                    MainManager.Instance.DelayCall( time , () =>
                    {
                        __Flicker( ci , needNew );
                    } );
                }

            }
            else
            {
                // The final call clears m_intCurBox and all boxes, unlocks and selects the prize
                // (its listener saves ClothesCur), shows its texture and saves ownership.
                var imgPath = "Clothes/" + (m_intGetting + 1);
                m_intCurBox = -1;
                __SwitchAllBox( false );
                m_listGeZi[ m_intGetting ].interactable = true;
                m_listGeZi[ m_intGetting ].isOn = true;
                m_listRaw[ m_intGetting ].texture = MainManager.Instance.ResourcesLoadTexture( imgPath );

                __SaveClothes();

                // After one second the reward panel opens and both buttons become clickable again.
                MainManager.Instance.DelayCall( 1 , () =>
                {
                    ShowGettingPanel( imgPath );
                    __ShowBtn();
                } );
            }
        }

        void ShowGettingPanel( string str )
        {
            var panel = UIManager.Instance.ShowPanel<PanelGetting>( panelLevel.Normal );
            if ( panel != null )
                panel.SetRaw( str );
        }
        /// <summary>
        /// Picks from a copy of needNew with cur removed, so {1,3,6} with cur 3 draws from {1,6}.
        /// The copy must keep at least one entry, which is true when needNew has two or more.
        /// </summary>
        int myCullCurRandom( List<int> needNew , int cur )
        {
            var arr = new List<int>( needNew.ToArray() );
            if ( cur != -1 )
            {
                arr.Remove( cur );
            }

            var ran = UnityEngine.Random.Range( 0 , arr.Count );
            return arr[ ran ];
        }
        //switch box
        void __SwitchAllBox( bool bo )
        {
            for ( int i = 0; i < m_listGeZiBox.Count; i++ )
            {
                m_listGeZiBox[ i ].isOn = bo;
            }
        }
        /// <summary>
        /// Rebuilds the comma-separated text, so entries 1, 2, 0 become "1,2,0", and stores it as
        /// ClothesData; a null or empty array is not saved.
        /// </summary>
        void __SaveClothes()
        {
            if ( m_strClothesList != null && m_strClothesList.Length != 0 )
            {
                var str = "";
                for ( int i = 0; i < m_strClothesList.Length; i++ )
                {
                    str += m_strClothesList[ i ];
                    if ( i != m_strClothesList.Length - 1 )
                        str += ",";
                }
                PlayerPrefs.SetString( "ClothesData" , str );

            }
        }
    }
}
