/*
 * Runs a nine-chest key raffle. The panel starts with three keys, and each chest click spends one,
 * plays the open animation and, after a delay, shows either a random coin reward or the one prize
 * drawn at init. That prize is a RaffleData naming an unowned clothes or car entry, read from the
 * ClothesData or CarsData string in PlayerPrefs, and its picture is shown in the top banner. Only
 * a rewarded ad that refills the keys sets m_isGetClothes, which makes the next chest reveal give
 * the prize and save it as owned. When keys run out, the refill and exit buttons appear, and the
 * exit goes to the shop.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using welvabex;

namespace proEscapeMasters
{
	/// <summary>
	/// 抽奖
	/// </summary>
	public class PanelRaffle : BasePanel {
		private Text m_txtGold;
		private Button m_btnGetKey;
		private Button m_btnNoThank;

		private RawImage m_rawTopImage;
		private GameObject m_goTop;

		/// <summary>
		/// Three key toggles from KeyBox/Toggle1..3; __RefreshKey lights the first m_intHasKey of
		/// them.
		/// </summary>
		private List<Toggle> m_listKey; 
		//宝箱格子数据集合
		private List<Button> m_listBao;
		/// <summary>
		/// These lists are filled in the same loop, so one index in each list refers to the same
		/// Center/PitN chest; __OnBaoClick finds that index through m_listBao.IndexOf.
		/// </summary>
		private List<RawImage> m_listRaw;
		private List<GameObject> m_listGoImg;
		private List<GameObject> m_listGoGold;
		private List<Text> m_listGoGoldTxt;
		private List<Animator> m_listAnim;

		/// <summary>
		/// Keys still available to spend; only SetKey and __UsedKey change it.
		/// </summary>
		private int m_intHasKey;
		/// <summary>
		/// Counts every key spent across refills; __UsedKey offers the ad refill only while this is
		/// below 6.
		/// </summary>
		private int m_intUseKey;//已经使用的钥匙

		/// <summary>
		/// Set true only by a rewarded ad in __GetKey; the next chest reveal gives the RaffleData
		/// prize instead of coins and clears it.
		/// </summary>
		private bool m_isGetClothes;
		private string[] m_strClothesList;//衣服存储
		private string[] m_strCarsList;//车子存储
		/// <summary>
		/// The prize drawn at init; stays null when every clothes and car entry is already owned.
		/// </summary>
		private RaffleData m_RaffleData;
		/// <summary>
		/// Lets __RandomClothes fall back to the other group once, so two full lists end the search
		/// instead of calling each other forever.
		/// </summary>
		private bool m_isCheckAgain;//是否对冲查询
		/// <summary>
		/// Sets the key count and redraws the toggles; __GetKey uses it to refill to 3.
		/// </summary>
		public void SetKey(int num)
		{
			m_intHasKey = num;
			__RefreshKey(m_intHasKey);
		}

		public PanelRaffle(){
			ABpath("Panel/PanelRaffle");
		}

		protected override void _OnInit(){
			m_txtGold = m_myTran.Find("Gold/Text").GetComponent<Text>();

			m_btnGetKey = m_myTran.Find("GetKey").GetComponent<Button>();
			m_btnNoThank = m_myTran.Find("NoThank").GetComponent<Button>();

			m_rawTopImage = m_myTran.Find("Top/Mask/RawImage").GetComponent<RawImage>();
			m_goTop = m_myTran.Find("Top").gameObject;


			//钥匙格子
			m_listKey = new List<Toggle>();
			for (int i = 1; i <= 3; i++)
			{
				m_listKey.Add(m_myTran.Find("KeyBox/Toggle" + i).GetComponent<Toggle>());
			}

			//创建宝箱数据集合
			m_listBao = new List<Button>();
			m_listRaw = new List<RawImage>();
			m_listGoImg = new List<GameObject>();
			m_listGoGold = new List<GameObject>();
			m_listGoGoldTxt = new List<Text>();
			m_listAnim = new List<Animator>();
            for (int i = 1; i <= 9; i++)
            {
                Button btn = m_myTran.Find("Center/Pit" + i).GetComponent<Button>();
                RawImage raw = m_myTran.Find("Center/Pit" + i + "/RawImage").GetComponent<RawImage>();
                GameObject goImg = m_myTran.Find("Center/Pit" + i + "/BaoXiange").gameObject;
                GameObject goGold = m_myTran.Find("Center/Pit" + i + "/Glod").gameObject;
                Text txtGold = m_myTran.Find("Center/Pit" + i + "/Glod/Text").GetComponent<Text>();
                Animator ani = m_myTran.Find("Center/Pit" + i + "/BOX_Skin").GetComponent<Animator>();

                // The delegate captures this iteration's btn, so each chest reports itself and its
                // position is found with IndexOf.
                btn.onClick.AddListener(delegate ()
                {
                    __OnBaoClick(btn);
                });
                m_listBao.Add(btn);
                m_listRaw.Add(raw);
                m_listGoImg.Add(goImg);
                m_listGoGold.Add(goGold);
                m_listGoGoldTxt.Add(txtGold);
                m_listAnim.Add(ani);
                // The prize image under each chest starts hidden until that chest is revealed.
                __SwitchActivity(raw.gameObject, false);
            }

			// The refill and exit buttons appear only once keys run out (see __UsedKey).
			__SwitchActivity(m_btnGetKey.gameObject, false);
			__SwitchActivity(m_btnNoThank.gameObject, false);

            // __CountClothes must run before __CountTopShow, which reads the m_RaffleData it
            // draws.
            __CountClothes();
            __CountTopShow();

			// Starts the panel with three keys and passes -3 to UIManager's key total.
			SetKey(3);
			UIManager.Instance.IncomeExpensesKey(-3);
            __GoldChange(UIManager.Instance.GetStrGold());
        }
		protected override void _OnDestroy(){
			base._OnDestroy ();

		}

		private void __GoldChange(string gold){
			if (m_txtGold) {
				m_txtGold.text = gold;
			}
		}

        private void __CountTopShow()
        {
            // With no prize drawn, the whole top banner is hidden. The texture path is
            // Group/(index+1), so Cars index 2 loads Cars/3.
            if (m_rawTopImage && m_RaffleData != null)
            {
                m_rawTopImage.texture = MainManager.Instance.ResourcesLoadTexture(m_RaffleData.Group + "/" + (m_RaffleData.index + 1));
            }
            else
            {
                __SwitchActivity(m_goTop, false);
            }
        }

		private void __OnBaoClick(Button btn){
			if (btn != null && m_listBao != null && m_listBao.Count > 0) {
				// The button is disabled only once a key is spent, so a chest clicked with no keys
				// left can be opened after a refill.
				int index = -1;
				index = m_listBao.IndexOf (btn);
				// IndexOf is checked first, so a click on an unknown button spends nothing;
				// __UsedKey returns false without changes when no keys remain.
				if (index != -1 && __UsedKey ()) {
					btn.enabled = false;
					m_listAnim [index].Play ("Open");
					// At 1.6 s the open effect is spawned, parented to the chest's animator and
					// placed at a fixed local offset.
					MainManager.Instance.DelayCall (1.6f, delegate {
						MainManager.Instance.ShowEffect("kaibaoxiang", m_listAnim[index].transform.position, Vector3.zero, 2.0f, m_listAnim[index].transform).transform.localPosition = new Vector3(0,0.75f,2.5f);
					});
					// At 2.2 s, after the open animation, the reward is revealed; index is
					// captured by the closure, so the delayed code still targets the clicked
					// chest.
					MainManager.Instance.DelayCall (2.2f, delegate {
						MainManager.Instance.PlayAudio(10);
						// Coin branch: the rolled amount is added to the player's money and
						// printed on the chest.
						if(!m_isGetClothes){ 
							//没有的话随机一个金币
							__SwitchActivity(m_listGoImg[index].gameObject,false);
							__SwitchActivity(m_listRaw[index].gameObject,true);
							m_listRaw[index].gameObject.SetActive(false);
							m_listGoGold[index].SetActive(true);
							int randomGold = __RandomGold();
							UIManager.Instance.IncomeExpensesMoney(randomGold);
							m_listGoGoldTxt[index].text = randomGold.ToString();
                        }else{//领取新衣服
							// Cleared first so only this reveal gives the prize.
							m_isGetClothes = false;
							if(m_RaffleData != null )
							{
								m_listGoGold[index].SetActive(false);
								__SwitchActivity(m_listGoImg[index].gameObject,false);
								__SwitchActivity(m_listRaw[index].gameObject,true);
								m_listRaw[index].texture = MainManager.Instance.ResourcesLoadTexture(m_RaffleData.Group + "/" + (m_RaffleData.index + 1));
								if(m_RaffleData.Group == "Clothes"){//领取的是衣服
									// Marks the entry owned by writing its index in place of "0",
									// then stores the whole list in PlayerPrefs.
									m_strClothesList[m_RaffleData.index] = m_RaffleData.index.ToString();
									__SaveClothes();
								}else if(m_RaffleData.Group == "Cars"){//领取的是车子
									m_strCarsList[m_RaffleData.index] = m_RaffleData.index.ToString();
									__SaveCars();
								}
							}else{
								__SwitchActivity(m_listGoImg[index].gameObject,false);
								__SwitchActivity(m_listRaw[index].gameObject,true);
								// With no prize drawn, the chest shows the Cars/Gold picture and
								// grants nothing.
								m_listRaw[index].texture = MainManager.Instance.ResourcesLoadTexture("Cars/Gold");
							}
                        }
					});
				}


            }
        }

		private int  __RandomGold(){
			// The float roll is truncated to int and then scaled: a roll of 2.7 gives 2*5+30 = 40,
			// so amounts are multiples of 5 starting at 30.
			return ((int)UnityEngine.Random.Range(0f,5f))*5+30;
		}

		private void __CountClothes(){
			// The int overload returns 0–99; 51–99 (49 values) picks clothes and 0–50 (51 values)
			// picks cars.
			float rad = UnityEngine.Random.Range (0,100);
            // Re-armed on each draw so the single fallback to the other group is available.
            m_isCheckAgain = true;
            if (rad > 50)
            {
                __GetClothes();
            }
            else
            {
                __GetCars();
            }
		}

		private void __GetClothes(){
			string strV = PlayerPrefs.GetString ("ClothesData");
			// On first run, seeds the nine-entry list with only entry 0 owned and stores it.
			if (string.IsNullOrEmpty (strV)) {
				PlayerPrefs.SetString ("ClothesData", "1,0,0,0,0,0,0,0,0");
				m_strClothesList = new string[] {"1", "0", "0", "0", "0", "0", "0", "0", "0"};
			} else {
				m_strClothesList = strV.Split (',');
			}
			__RandomClothes(m_strClothesList,"Clothes");
		}

        private void __GetCars()
        {
            // Same storage scheme as __GetClothes, under the CarsData key.
            string strV = PlayerPrefs.GetString("CarsData");
            if (string.IsNullOrEmpty(strV))
            {
                PlayerPrefs.SetString("CarsData", "1,0,0,0,0,0,0,0,0");
                m_strCarsList = new string[] { "1", "0", "0", "0", "0", "0", "0", "0", "0" };
            }
            else
            {
                m_strCarsList = strV.Split(',');
            }
            __RandomClothes(m_strCarsList, "Cars");
        }

        /// <summary>
        /// Picks a random index whose entry is "0" (unowned); for "1,0,1,0" the candidates are 1
        /// and 3. If none is unowned it tries the other group once, and if that group is also full,
        /// m_RaffleData stays null.
        /// </summary>
        private void __RandomClothes(string[] strings,string group)
        {
            List<int> saleList = new List<int>();

            for (int i = 0; i < strings.Length; i++)
            {
                if (strings[i] == "0")
                {
                    saleList.Add(i);
                }
            }
            //排除商店没有出售的
            if (saleList.Count > 0)
            {
                int indexInSale = UnityEngine.Random.Range(0, saleList.Count);
                int index = saleList[indexInSale];
				m_RaffleData = new RaffleData ();
				m_RaffleData.Group = group;
				m_RaffleData.index = index;
            }
			else if(m_isCheckAgain)
            {
                // Cleared before the cross call, so an empty result in the other group does not
                // call back here again.
                m_isCheckAgain = false;
                if(group == "Clothes")
                {
                    __GetCars();
                }
                else if(group == "Cars")
                {
                    __GetClothes();
                }
			}
		}

		protected override void _AddEvent(){
			m_btnGetKey.onClick.AddListener (__GetKey);
			m_btnNoThank.onClick.AddListener (__GetThank);
			// Keeps the gold text in step with money changes; undone in _RemoveAtAll.
			UIManager.Instance.RegisterMoneyChange (__GoldChange);
		}

		private void __GetKey(){
			// A failed ad open only shows a toast; nothing else changes.
			OpenAdResultCallback openCallback = (bool isSuccess) => {
				if (!isSuccess)
				{
					LyGames.showToast("暂无视频广告，请稍后再试");
					return;
				}
			};
			OnAdCloseCallback closeCallback = (bool isReward) => {
				//广告关闭的回调。isReward表示广告是否有奖励
				if(isReward){
					Debug.Log("钥匙领取城功");
					MainManager.Instance.PlayAudio(2);
					__SwitchActivity(m_btnGetKey.gameObject,false);
					__SwitchActivity(m_btnNoThank.gameObject,false);
					m_isGetClothes = true;
					SetKey(3);
				}
			};
			LyAds.openAd(Singleton<Const>.Instance.AdList[7], openCallback, closeCallback);
		}

		private void __GetThank(){
			MainManager.Instance.PlayAudio (2);
			MainManager.Instance.EnterShop ();
            // Money is saved after the panel is hidden, which keeps the coins won from chests.
            UIManager.Instance.HidePanel<PanelRaffle>();
            UIManager.Instance.SaveMoneyData();
        }

		/// <summary>
		/// Returns false when no key is left. After the last key of a round it shows the refill
		/// only while fewer than 6 keys have been spent, so three starting keys plus one refill of
		/// three is the limit; the exit button appears each time keys reach zero.
		/// </summary>
		private bool __UsedKey(){
			if (m_intHasKey <= 0)
				return false;
			m_intHasKey --;
			m_intUseKey++;
			__RefreshKey (m_intHasKey);
			if (m_intHasKey <= 0) {
				if(m_intUseKey < 6){
					__SwitchActivity(m_btnGetKey.gameObject,true);
                    // The refill button is clickable only if the ad is already loaded at that
                    // moment.
                    m_btnGetKey.interactable = LyAds.isAdReady(Singleton<Const>.Instance.AdList[7]);
                }
				__SwitchActivity(m_btnNoThank.gameObject,true);
            } 
			return true;
		}

		private void __RefreshKey(int hasKey){
			if (hasKey < 0) {
				return;
			}
			// Counts down once per slot, turning on the first hasKey toggles and off the rest:
			// hasKey 2 lights toggles 1 and 2 and leaves 3 off.
			for (int i = 0; i < m_listKey.Count; i++) {
				if (hasKey > 0) {
					m_listKey [i].isOn = true;
				} else {
					m_listKey [i].isOn = false;
				}
				hasKey--;
			}
		}

		private void __SwitchActivity(GameObject obj,bool bo){
			// Calls SetActive only when the state actually changes; a null object is ignored.
			if (obj != null && obj.activeSelf != bo) {
				obj.SetActive (bo);
			}
		}

        //保存数据 
        private void __SaveClothes() {
			// Joins the list back into the comma-separated form that __GetClothes splits.
			if (m_strClothesList != null && m_strClothesList.Length > 0) {
				string saveStr = "";
				for (int i = 0; i < m_strClothesList.Length; i++) {
					saveStr += m_strClothesList [i];
					if (i != m_strClothesList.Length - 1) {
						saveStr += ",";
					}
				}
				PlayerPrefs.SetString ("ClothesData", saveStr);
			}

		}
        //保存数据
        private void __SaveCars() {
            // Same comma-joined format as __SaveClothes, written to CarsData.
            if (m_strCarsList != null && m_strCarsList.Length > 0)
            {
                string saveStr = "";
                for (int i = 0; i < m_strCarsList.Length; i++)
                {
                    saveStr += m_strCarsList[i];
                    if (i != m_strCarsList.Length - 1)
                    {
                        saveStr += ",";
                    }
                }
                PlayerPrefs.SetString("CarsData", saveStr);
            }
        }
        protected override void _RemoveAtAll(){
			// Pairs with the RegisterMoneyChange in _AddEvent.
			UIManager.Instance.UnregisterMoneyChange (__GoldChange);
		}

	}

	/// <summary>
	/// Identifies one prize: Group is "Clothes" or "Cars", and index is the position in that
	/// group's stored list; its picture path is Group/(index+1).
	/// </summary>
	public class RaffleData{
		public string Group;
		public int index;
	}
}
