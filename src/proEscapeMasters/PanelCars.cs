/*
 * Lets the player choose one of nine car slots and unlock locked ones by watching a rewarded video
 * ad. Unlock state is kept in PlayerPrefs under "CarsData" as comma-separated entries, with "0"
 * meaning locked; it is parsed into m_strCarsList at init and written back after each unlock,
 * while the chosen slot is saved as "CarsCur" by the slot toggles' listener. A rewarded ad leads
 * to __OnGetting, which picks a random locked slot and runs __Flicker as a chain of delayed calls.
 * The chain ends by unlocking and saving the slot, then opens PanelGetting with its image; both
 * buttons stay disabled from the start of the draw until that last delayed call.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using welvabex;
using System;
using UnityEngine;

namespace proEscapeMasters
{
    public class PanelCars : BasePanel
    {

        private Button m_btnBack;

        private Button m_btnGetting;

        /// <summary>
        /// Slot toggles, highlight-box toggles and slot images are filled in the same loop, so
        /// index i in each list refers to slot i and to entry i of m_strCarsList.
        /// </summary>
        private List<Toggle> m_listGeZi;
        private List<Toggle> m_listGeZiBox;
        private List<RawImage> m_listRaw;

        private Text m_txtGold;

        /// <summary>
        /// Index of the selected slot; it matches the value written to CarsCur.
        /// </summary>
        private int m_curIndex;

        /// <summary>
        /// Unlock entries parsed from CarsData: "0" is locked and any other value is unlocked.
        /// </summary>
        private string[] m_strCarsList;

        /// <summary>
        /// Box lit by the previous flicker step, which the next pick skips; -1 after a draw means
        /// nothing is skipped.
        /// </summary>
        private int m_intCurBox;

        /// <summary>
        /// Slot won in the current draw, chosen before the animation starts.
        /// </summary>
        private int m_intGetting;


        /// <summary>
        /// Lets other code select a slot; turning the toggle on also runs its listener, which saves
        /// the index.
        /// </summary>
        public void SetCurSelect( int index )
        {
            __SetCurSelect( index );
        }



        public PanelCars()
        {

            ABpath( "Panel/PanelCars" );
        }

        protected override void _OnInit()
        {
            m_listGeZi = new List<Toggle>();
            m_listGeZiBox = new List<Toggle>();
            m_listRaw = new List<RawImage>();

            // Objects are named GeZi1 to GeZi9, but the lists are zero-based, so object GeZi i
            // lands at index i-1.
            for ( int i = 1; i <= 9; i++ )
            {
                var tog = m_myTran.Find( "Center/GeZi" + i ).GetComponent<Toggle>();
                var box = m_myTran.Find( "CenterBox/GeZi" + i ).GetComponent<Toggle>();
                var raw = m_myTran.Find( "Center/GeZi" + i + "/RawImage" ).GetComponent<RawImage>();

                // tog is declared inside the loop body, so each lambda captures its own toggle.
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


            // Unlock data is loaded first, so slot images and interactable flags are set before
            // the saved selection is restored.
            __CheckCarsData();
            __CheckCarsCur();
            __SwitchAllBox( false );
            __GoldChange( UIManager.Instance.GetStrGold() );

            // Ad readiness is checked only here; __ShowBtn later re-enables the button without
            // checking it.
            m_btnGetting.interactable = LyAds.isAdReady( Singleton<Const>.Instance.AdList[ 9 ] );
        }

        void __GoldChange( string gold )
        {
            m_txtGold.text = gold;
        }




        void __CheckCarsData()
        {
            var str = PlayerPrefs.GetString( "CarsData" );
            // PlayerPrefs.GetString returns an empty string for a missing key, so a first run
            // seeds a default in which only the first slot is unlocked.
            if ( string.IsNullOrEmpty( str ) )
            {
                PlayerPrefs.SetString( "CarsData" , "1,0,0,0,0,0,0,0,0" );
                m_strCarsList = "1,0,0,0,0,0,0,0,0".Split( new char[] { ',' } );
            }
            else
            {
                m_strCarsList = str.Split( new char[] { ',' } );
            }

            if ( m_strCarsList != null && m_strCarsList.Length != 0 )
            {
                // Entry i drives slot i, so CarsData must hold no more than nine entries. An
                // unlocked entry at index 2 shows "Cars/3"; a locked entry shows "Cars/null" and
                // its slot cannot be clicked.
                for ( int i = 0; i < m_strCarsList.Length; i++ )
                {
                    if ( m_strCarsList[ i ] != "0" )
                    {
                        m_listRaw[ i ].texture = MainManager.Instance.ResourcesLoadTexture( "Cars/" + (i + 1) );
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
        /// Only a toggle turning on matters: it plays the click sound and stores that slot's index
        /// as CarsCur, while turn-off events are ignored.
        /// </summary>
        void __OnTogChange( Toggle tog , bool bo )
        {
            if ( tog != null )
            {
                if ( bo )
                {
                    MainManager.Instance.PlayAudio( 2 , false );
                    m_curIndex = m_listGeZi.IndexOf( tog );
                    PlayerPrefs.SetInt( "CarsCur" , m_curIndex );
                }

            }
        }
        protected override void _AddEvent()
        {
            m_btnBack.onClick.AddListener( __OnBack );
            m_btnGetting.onClick.AddListener( __GetAdvertising );

            // Paired with the unregistration in _RemoveAtAll.
            UIManager.Instance.RegisterMoneyChange( __GoldChange );
        }

        /// <summary>
        /// Blocks leaving the panel and starting another draw while a flicker chain is pending.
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


        protected override void _RemoveAtAll()
        {
            UIManager.Instance.UnregisterMoneyChange( __GoldChange );
        }
        protected override void _OnDestroy()
        {
            base._OnDestroy();
        }

        void __SetCurSelect( int index )
        {

            if ( m_listGeZi != null && m_listGeZi.Count > index )
            {
                m_listGeZi[ index ].isOn = true;
                m_curIndex = index;
            }
        }
        void __CheckCarsCur()
        {
            // GetInt returns 0 when the key is absent, so a first run selects slot 0.
            m_curIndex = PlayerPrefs.GetInt( "CarsCur" );
            if ( m_listGeZi != null && m_listGeZi.Count > m_curIndex )
            {
                // Switching the toggle off and then on makes onValueChanged fire even if it was
                // already on, so the listener runs and rewrites CarsCur.
                m_listGeZi[ m_curIndex ].isOn = false;
                m_listGeZi[ m_curIndex ].isOn = true;
            }
        }

        void __OnBack()
        {
            UIManager.Instance.HidePanel<PanelCars>();
            MainManager.Instance.ReadCar();
            MainManager.Instance.PlayAudio(2, false);
        }

        void __GetAdvertising()
        {
            Debug.Log( "点击取车" );
            // A failed open only shows a toast; the draw happens only in the close callback, and
            // only when the ad reports a reward.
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
                    Debug.Log( "取车成功" );
                    __OnGetting();
                }
            };
            LyAds.openAd( Singleton<Const>.Instance.AdList[ 9 ] , resultCallback , adCloseCallback );
        }

        void __OnGetting()
        {
            MainManager.Instance.PlayAudio( 2 , false );
            __HideBtn();
            // Collects the index of every locked entry; the winner comes from this list.
            var needNew = new List<int>();
            for ( int i = 0; i < m_strCarsList.Length; i++ )
            {
                if ( m_strCarsList[ i ] == "0" )
                {
                    needNew.Add( i );
                }
            }

            if ( needNew != null && needNew.Count > 0 )
            {
                // Random.Range with int bounds excludes the maximum, so ran is always a valid
                // index into needNew.
                int ran = UnityEngine.Random.Range( 0 , needNew.Count );

                m_intGetting = needNew[ ran ];

                // Marks the winner as unlocked in memory right away; it reaches PlayerPrefs only
                // when the flicker chain finishes.
                m_strCarsList[ m_intGetting ] = m_intGetting.ToString();
                // With several locked slots the animation runs its steps; with only one, there is
                // nothing to flicker between, so the code goes straight to the final call.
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
                // No locked slots remain, so the buttons are re-enabled and nothing else happens.
                __ShowBtn();
                Debug.Log( "PanelCars __OnGetting is not needNew" );
            }

        }

        /// <summary>
        /// Recursive draw animation through DelayCall: ci counts down, each step lights a random
        /// locked slot, the step reaching 0 lights the winner, and the call with ci 0 finalizes.
        /// </summary>
        void __Flicker( int ci , List<int> needNew )
        {
            if ( ci > 0 )
            {
                // ci is decremented first. A call with ci 20 waits (21-19)*0.02 = 0.04 s and a
                // call with ci 1 waits 0.42 s, which gives 19 random steps and then the winner
                // step.
                float time = (21-( --ci)) * 0.02f;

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
                    var ran = UnityEngine.Random.Range( 0 , needNew.Count );
                    // Skips the slot lit by the previous step, so two steps in a row never light
                    // the same box. Boxes lit earlier stay on until the final call clears them
                    // all.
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
                var imgPath = "Cars/" + (m_intGetting + 1);
                // Resetting to -1 means the first pick of the next draw skips nothing.
                m_intCurBox = -1;
                __SwitchAllBox( false );
                m_listGeZi[ m_intGetting ].interactable = true;
                // Turning the winner on runs the toggle listener, which makes it the saved
                // selection.
                m_listGeZi[ m_intGetting ].isOn = true;
                m_listRaw[ m_intGetting ].texture = MainManager.Instance.ResourcesLoadTexture( imgPath );

                __SaveCars();

                // The reveal panel and the re-enabled buttons come one second after the final
                // step.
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
        /// Copies needNew so the caller's list is left intact, then picks at random among the rest.
        /// For needNew {2,5,7} and cur 5, it picks from {2,7}. At least one entry must remain after
        /// removal, which holds whenever needNew has two or more entries.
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
        /// Joins the entries with commas, so 1, 0, 3 becomes "1,0,3", and stores the result under
        /// CarsData; an empty array writes nothing.
        /// </summary>
        void __SaveCars()
        {
            if ( m_strCarsList != null && m_strCarsList.Length != 0 )
            {
                var str = "";
                for ( int i = 0; i < m_strCarsList.Length; i++ )
                {
                    str += m_strCarsList[ i ];
                    if ( i != m_strCarsList.Length - 1 )
                        str += ",";
                }
                PlayerPrefs.SetString( "CarsData" , str );
            }
        }
    }
}
