/*
 * Shows a reward popup with two views: an obtain view with an open button, and a result view
 * showing the amount just won and the running total. Opening requests a rewarded ad, and an amount
 * is added only when the ad closes with a reward. The amount is read from a fixed table by a
 * PlayerPrefs counter, and the total is saved back to PlayerPrefs. Both close paths show PanelWin
 * and hide this panel, and the result view links to PanelWithdraw, which reads the same saved
 * total.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using welvabex;
namespace proEscapeMasters{
    public class PanelRedEnvelope : BasePanel
    {
        GameObject obtainPage;
        GameObject openPage;
        Transform lightImg;
        Button openBtn,btnBefore,btnAfter,tixianBtn;
        Text countTxt,currentTxt;
        float currentMoney;

        /// <summary>
        /// Amounts handed out in order, one per rewarded open. HongBao_indexByGame holds the next
        /// position, so the first reward is 3.08 and the second is 1.
        /// </summary>
        List<float> hongBaoList = new List<float>()
        {
            3.08f,1,0.65f,0.43f,0.55f,0.31f,0.08f,0.36f,0.23f,0.46f,0.48f,0.18f,0.2f,0.27f,0.15f,0.17f,0.18f,0.09f,0.1f,0.11f,0.08f,0.32f,0.06f,0.08f,0.11f,0.05f,0.09f,0.31f,0.08f,0.36f,0.23f,0.32f,0.33f,0.16f,0.2f,0.26f,0.14f,0.16f,0.17f,0.09f,0.1f,0.11f,0.08f,0.22f,0.06f,0.08f,0.11f,0.05f,0.09f,0.25f,
            0.08f,0.26f,0.23f,0.18f,0.05f,0.28f,0.08f,0.13f,0.05f,0.16f,0.03f,0.15f,0.08f,0.18f,0.03f,0.17f,0.05f,0.07f,0.12f,0.06f,0.11f,0.03f,0.08f,0.15f,0.02f,0.07f,0.12f,0.07f,0.15f,0.05f,0.13f,0.06f,0.08f,0.12f,0.08f,0.07f,0.15f,0.07f,0.15f,0.05f,0.09f,0.06f,0.12f,0.06f,0.07f,0.03f,0.12f,0.02f,0.06f,0.1f,
            0.05f,0.08f,0.1f,0.08f,0.03f,0.06f,0.15f,0.05f,0.03f,0.08f,0.05f,0.03f,0.06f,0.05f,0.02f,0.03f,0.02f,0.05f,0.03f,0.05f,0.02f,0.05f,0.03f
        };
        
        public PanelRedEnvelope()
        {
            ABpath("Panel/PanelRedEnvelope");
        }
        protected override void _OnInit()
        {
            // Every Find below depends on the prefab's child names; a renamed child makes Find
            // return null, and the following GetComponent call then throws.
            openBtn = m_myGo.transform.Find("bg/obtainUI/openBtn").GetComponent<Button>();
            btnBefore = m_myGo.transform.Find("bg/obtainUI/closeBtn").GetComponent<Button>();
            btnAfter = m_myGo.transform.Find("bg/openUI/closeBtn").GetComponent<Button>();
            tixianBtn = m_myGo.transform.Find("bg/openUI/tixianBtn").GetComponent<Button>();
            openPage = m_myGo.transform.Find("bg/openUI").gameObject;
            obtainPage = m_myGo.transform.Find("bg/obtainUI").gameObject;
            countTxt = m_myGo.transform.Find("bg/openUI/count").GetComponent<Text>();
            currentTxt = m_myGo.transform.Find("bg/openUI/tip2/Text").GetComponent<Text>();
            openBtn.onClick.AddListener(_OpenRedEnvelope);
            btnBefore.onClick.AddListener(CloseBeforeOpenPage);
            //关闭领取结果界面
            btnAfter.onClick.AddListener(() => {
                openPage.SetActive(false);
                obtainPage.SetActive(true);
                UIManager.Instance.ShowPanel<PanelWin>(panelLevel.Normal);
                UIManager.Instance.HidePanel<PanelRedEnvelope>();
            });
            //点击提现
            tixianBtn.onClick.AddListener(() => {
                UIManager.Instance.ShowPanel<PanelWithdraw>(panelLevel.Normal);
            });
            
            // The total is read into currentMoney here, and the reward callback adds to this
            // cached copy before saving it. A missing key reads as 0.
            currentMoney = PlayerPrefs.GetFloat("HongBao_currentMoney");
            // Forces the starting state: result view hidden, obtain view shown.
            if (openPage.activeSelf)
            {
                openPage.SetActive(false);
            }

            if (!obtainPage.activeSelf)
            {
                obtainPage.SetActive(true);
            }
            
        }
        protected override void _RemoveAtAll()
        {
            
        }



        private void _OpenRedEnvelope()
        {
            OpenAdResultCallback onResultCallback = (bool isSuccess) =>
            {
                // A failure to start an ad only shows a toast; nothing is awarded.
                if (!isSuccess)
                {
                    LyGames.showToast("暂无视频广告，请稍后再试");
                };
            };
            OnAdCloseCallback onAdCloseCallback = (bool isReward) =>
            {
                // A closed ad without a reward leaves the obtain view up and changes nothing.
                if (isReward)
                {
                    MainManager.Instance.PlayAudio(24, false);
                    obtainPage.SetActive(false);
                    // Below 18, the next table amount is added and the counter advanced. Once the
                    // table is used up, each open adds 0.05 without moving the counter, and from
                    // 18 up each open adds 0.01. Example: at 17.50 with the table used up, an open
                    // gives 17.55; at 18.20 it gives 18.21.
                    if (currentMoney < 18)
                    {
                        if (PlayerPrefs.GetInt("HongBao_indexByGame") < hongBaoList.Count)
                        {
                            currentMoney += hongBaoList[PlayerPrefs.GetInt("HongBao_indexByGame")];
                            // The label shows the table value with default float formatting, e.g.
                            // 0.65, while the total below is fixed to two decimals by "f2".
                            countTxt.text = hongBaoList[PlayerPrefs.GetInt("HongBao_indexByGame")].ToString();
                            //按通过的关卡数存储已获得红包的金额
                            PlayerPrefs.SetFloat("HongBao_currentMoney",currentMoney);
                            PlayerPrefs.SetInt("HongBao_indexByGame",PlayerPrefs.GetInt("HongBao_indexByGame") + 1);
                        }
                        //超出数据之外的话保证金额递增
                        else
                        {
                            currentMoney += 0.05f;
                            countTxt.text = "0.05";
                            PlayerPrefs.SetFloat("HongBao_currentMoney",currentMoney);
                        }
                       
                    }else if (currentMoney >= 18)
                    {
                        currentMoney += 0.01f;
                        countTxt.text = "0.01";
                        PlayerPrefs.SetFloat("HongBao_currentMoney",currentMoney);
                    }
                    
                    openPage.SetActive(true);
                    currentTxt.text = PlayerPrefs.GetFloat("HongBao_currentMoney").ToString("f2");
                    // The flag is set to 0 only if the key already exists; it is never created
                    // here.
                    if (PlayerPrefs.HasKey("HongBao_isOpenPage"))
                    {
                        PlayerPrefs.SetInt("HongBao_isOpenPage",0);
                    }
                }
                
            };
            // Entry 10 of the shared ad list picks which ad is requested; the two lambdas above
            // are passed as its result and close callbacks.
            LyAds.openAd(Singleton<Const>.Instance.AdList[10], onResultCallback, onAdCloseCallback);
        }

        private void CloseBeforeOpenPage()
        {
            UIManager.Instance.ShowPanel<PanelWin>(panelLevel.Normal);
            UIManager.Instance.HidePanel<PanelRedEnvelope>();
        }
        
    }
}
