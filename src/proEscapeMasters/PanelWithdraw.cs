/*
 * Lets the player pick a withdrawal amount from four fixed buttons and compares it with the
 * balance saved under HongBao_currentMoney. _OnInit finds the buttons by child path, fills their
 * labels, highlights the first, and wires each button to set money and call ChooseMoney; a
 * separate popup shows the record view. The withdraw button compares the saved balance with the
 * selected amount and shows a toast when the balance falls short.
 */
using System;
using System.Collections.Generic;
using welvabex;
using UnityEngine;
using UnityEngine.UI;

namespace proEscapeMasters
{
    public class PanelWithdraw : BasePanel
    {
        Button backBtn,jiluBtn,tixianBtn,closeBtn;
        Text nowCount,nowCountTip;//记录页面的金额展示组件
        Transform jiluTip;
        List<Button> moneyBtns = new List<Button>();
        List<Text> moneyTxts = new List<Text>();
        /// <summary>
        /// Labels for moneyBtn1 to moneyBtn4 in order; the numbers set in the click handlers below
        /// must match these by position.
        /// </summary>
        List<string> moneys = new List<string>()
        {
            "20元","30元","50元","80元"
        };
        /// <summary>
        /// Selected amount in whole units; it starts at 20 to agree with ChooseMoney(0)
        /// highlighting the first button.
        /// </summary>
        int money;

        private Color txtColor;
        
        public PanelWithdraw()
        {
            ABpath("Panel/PanelWithdraw");
        }
        protected override void _OnInit()
        {
            money = 20;
            backBtn = m_myGo.transform.Find("bg/backBtn").GetComponent<Button>();
            jiluBtn = m_myGo.transform.Find("bg/tip2/jiluBtn").GetComponent<Button>();
            tixianBtn = m_myGo.transform.Find("bg/tixianBtn").GetComponent<Button>();
            closeBtn = m_myGo.transform.Find("bg/tipUI/closeBtn").GetComponent<Button>();
            nowCount = m_myGo.transform.Find("bg/tip2/countTxt").GetComponent<Text>();
            nowCountTip = m_myGo.transform.Find("bg/tip2/countTxtTip").GetComponent<Text>();
            jiluTip = m_myGo.transform.Find("bg/tipUI");
            // The buttons are named moneyBtn1 to moneyBtn4, so i runs from 1 to 4 while the lists
            // are filled from position 0.
            for (int i = 1; i < 5; i++)
            {
                Debug.Log("bg/btns/moneyBtn"+i);
                Button button = m_myGo.transform.Find("bg/btns/moneyBtn" + i).GetComponent<Button>();
                moneyBtns.Add(button);
                Text text = m_myGo.transform.Find("bg/btns/moneyBtn" + i + "/count").GetComponent<Text>();
                moneyTxts.Add(text);
            }
            // F with no precision uses the culture's default number of decimals, typically two, so
            // a balance of 3.08 shows as 3.08元.
            nowCount.text = String.Format("{0:F}",PlayerPrefs.GetFloat("HongBao_currentMoney")) + "元";
            nowCountTip.text = String.Format("{0:F}",PlayerPrefs.GetFloat("HongBao_currentMoney")) + "元";
            //初始化按钮上的文本
            for (int i = 0; i < moneyTxts.Count; i++)
            {
                moneyTxts[i].text = moneys[i];
            }
            ChooseMoney(0);
            backBtn.onClick.AddListener(() =>
            {
                //返回上一级
                UIManager.Instance.HidePanel<PanelWithdraw>();
            });
            jiluBtn.onClick.AddListener((() =>
            {
                //点击提现记录
                jiluTip.gameObject.SetActive(true);
            }));
            closeBtn.onClick.AddListener((() =>
            {
                //关闭提现记录弹框
                jiluTip.gameObject.SetActive(false);
            }));
            tixianBtn.onClick.AddListener(TiXianTip);
            
            moneyBtns[0].onClick.AddListener((() =>
            {
                money = 20;
                ChooseMoney(0);
            }));
            moneyBtns[1].onClick.AddListener((() =>
            {
                money = 30;
                ChooseMoney(1);
            }));
            moneyBtns[2].onClick.AddListener((() =>
            {
                money = 50;
                ChooseMoney(2);
            }));
            moneyBtns[3].onClick.AddListener((() =>
            {
                money = 80;
                ChooseMoney(3);
            }));
        }
        protected override void _RemoveAtAll()
        {
            
        }

        void ChooseMoney(int index)
        {
            for (int i = 0; i < moneyBtns.Count; i++)
            {
                if (i==index)
                {
                    // The selected button gets white text and its first child turned on; the
                    // others get the blue-grey color and that child turned off, so one button
                    // stays marked for any index from 0 to 3.
                    moneyTxts[i].color = Color.white;
                    moneyBtns[i].transform.GetChild(0).gameObject.SetActive(true);
                }
                else
                {
                    moneyTxts[i].color = new Color(0.34f, 0.42f, 0.67f);
                    moneyBtns[i].transform.GetChild(0).gameObject.SetActive(false);
                }
            }
        }
        
        //点击提现 
        void TiXianTip()
        {
            // A missing balance key reads as 0, so every choice is refused. Example: a balance of
            // 19.50 with 20 selected shows the toast and returns.
            if (PlayerPrefs.GetFloat("HongBao_currentMoney") < money)
            {
                LyGames.showToast("当前可提现金额不足");
                return;
            }
        }
    }
}
