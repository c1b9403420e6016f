/*
 * Runs a three-slot shop shown over a 3D backdrop: two slots offer a random unowned clothes or car
 * item for watching an ad, and the third offers a random head for 5000 coins. Every item is an int
 * code: 0–9 for clothes, 10 plus the list index for cars, and 20 plus the head number for heads.
 * __CountShow and __BuySave decode that code into texture paths and PlayerPrefs keys. Ownership is
 * read from the same ClothesData and CarsData strings that PanelRaffle uses. A purchase writes
 * them back and opens PanelGetting, and coin buttons are re-checked on every money change.
 */
using DG.Tweening;
using welvabex;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace proEscapeMasters
{
    /// <summary>
    /// 商店
    /// </summary>
    public class PanelShop : BasePanel {
		private Text m_txtGold;
		private Button m_btnBack;

		/// <summary>
		/// The three slots in scene order GeZi1..3; the third is the coin slot.
		/// </summary>
		private List<ShopGrid> m_listData;
		private GameObject m_goShop;


		/// <summary>
		/// Codes of unowned clothes (i) and cars (i+10), built by __Merge; the first pick is
		/// removed so the second slot differs.
		/// </summary>
		private List<int> m_listCanSale;//目前可售
		private List<int> m_listCanSaleHead;//目前可售
		private string[] m_strClothesList;//衣服存储
		private string[] m_strCarsList;//车子存储
		/// <summary>
		/// Head codes still eligible; each head pick removes its result so later picks differ.
		/// </summary>
		private int[] m_intHeadList;

		public PanelShop(){
			ABpath("Panel/PanelShop");
		}

		protected override void _OnInit(){
			//成员初始化
			m_listData = new List<ShopGrid>();

			m_txtGold = m_myTran.Find("Gold/Text").GetComponent<Text>();
			m_btnBack = m_myTran.Find ("BtnBack").GetComponent<Button> ();
			//可买的头像
			m_intHeadList = new int[]{20,21,22,23};


			// Each delegate captures its own ShopGrid, so a click acts on its own slot.
			for (int i = 1; i <= 3; i++) {
				ShopGrid data = new ShopGrid ();
				data.btnFree = m_myTran.Find ("Center/GeZi" + i + "/BtnFree").GetComponent<Button> ();
				data.btnGold = m_myTran.Find ("Center/GeZi" + i + "/BtnGold").GetComponent<Button> ();
				data.txtGold = m_myTran.Find ("Center/GeZi" + i + "/BtnGold/Text").GetComponent<Text> ();
				data.rawImage = m_myTran.Find ("Center/GeZi" + i + "/RawImage").GetComponent<RawImage> ();

				data.btnFree.onClick.AddListener (delegate {
					__OnFree(data);
				});
				data.btnGold.onClick.AddListener (delegate {
					__OnGold(data);
				});
				m_listData.Add (data);
			}

			// Loads the shop backdrop at x = 100 and moves the camera to face it; __OnBack
			// destroys it.
			m_goShop = MainManager.Instance.ResourcesLoad ("PanelBg/Shop", new Vector3 (100,0,0), Quaternion.identity, null);
			MainManager.Instance.SetMandatoryCamera (new Vector3 (100, 0, -7.88f));
			// __CountShop sets prices before __GoldChange runs __CheckIsEnough, and __SaleCount
			// fills each slot's index before any purchase can read it.
			__CountShop ();
            __SaleCount();
            __GoldChange(UIManager.Instance.GetStrGold());
        }

		private void __GoldChange(string gold){
			m_txtGold.text = gold;
			__CheckIsEnough ();
		}

		protected override void _AddEvent(){
			m_btnBack.onClick.AddListener(__OnBack);
			UIManager.Instance.RegisterMoneyChange (__GoldChange);
		}

		private void __OnBack(){
			UIManager.Instance.HidePanel<PanelShop>();
            MainManager.Instance.DestroyObj(m_goShop);
            MainManager.Instance.EnterNext();
            MainManager.Instance.PlayAudio(2);
		}

		protected override void _RemoveAtAll(){
			UIManager.Instance.UnregisterMoneyChange (__GoldChange);
        }

		protected override void _OnDestroy(){
			base._OnDestroy ();
		}

		private void __CountShop(){
			if(m_listData != null && m_listData.Count >= 0){
                //物品1、2可看广告免费购买，物品3用金币购买
                m_listData[0].btnFree.gameObject.SetActive(true);//物品1可以免费
                m_listData[0].btnGold.gameObject.SetActive(false);
                m_listData[1].btnFree.gameObject.SetActive(true);
                m_listData[1].btnGold.gameObject.SetActive(false);
                m_listData[2].btnFree.gameObject.SetActive(false);
                m_listData[2].btnGold.gameObject.SetActive(true);
                // The two ad slots carry 50000, shown only on their hidden coin buttons; the third
                // slot costs 5000.
                m_listData[0].Gold = 50000;
				m_listData [1].Gold = 50000;
				m_listData [2].Gold = 5000;

				m_listData [0].txtGold.text = m_listData [0].Gold.ToString ();
				m_listData [1].txtGold.text = m_listData [1].Gold.ToString ();
				m_listData [2].txtGold.text = m_listData [2].Gold.ToString ();
                // Free buttons are clickable only if the ad is loaded when the shop opens; the
                // third slot's free button is hidden anyway.
                bool bo = LyAds.isAdReady(Singleton<Const>.Instance.AdList[6]);
                m_listData[0].btnFree.interactable = bo;
                m_listData[1].btnFree.interactable = bo;
                m_listData[2].btnFree.interactable = bo;
            }
        }

        private void __OnFree(ShopGrid data){
			if (data != null) {
				Debug.Log("点击商店免费");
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
						Debug.Log("商店免费成功");
						// Only a rewarded close disables the button and grants the slot's item.
						data.btnFree.interactable = false;
						__BuySave(data.index);
					}
				};
				LyAds.openAd(Singleton<Const>.Instance.AdList[6], openCallback, closeCallback);
			}
		}

		private void __OnGold(ShopGrid data){
			// IncomeExpensesMoney receives the negative price, and the purchase goes ahead only
			// when it returns true.
			if (data != null && UIManager.Instance.IncomeExpensesMoney (-data.Gold)) {
				// isBuy keeps the coin button off in later __CheckIsEnough passes.
				data.isBuy = true;
				data.btnGold.interactable = false;
                __BuySave(data.index);
            }
		}

		private void __CheckIsEnough(){
			int totalMoney = UIManager.Instance.GetGold ();
			for (int i = 0; i < m_listData.Count; i++) {
				// Re-evaluated on every money change; a coin button stays disabled after its purchase.
				m_listData [i].btnGold.interactable = m_listData [i].Gold <= totalMoney && !m_listData [i].isBuy;
			}	
		}

		private void __SaleCount(){
			m_listCanSale = new List<int> ();
			m_listCanSaleHead = new List<int> ();
			__GetClothes ();
			__GetCars ();
            // Both ad slots draw from one merged list, so each can be clothes or a car; removing
            // the first pick stops the second from repeating it.
            int indexClothes = __RandomCanSaleIndex();
            m_listCanSale.Remove(indexClothes);
			int indexCar = __RandomCanSaleIndex ();
			int indexHead = __RandomCanSaleIndexHead ();
            m_listData [0].index = indexClothes;
			m_listData [1].index = indexCar;
			m_listData [2].index = indexHead;
            m_listData [0].rawImage.texture = __CountShow (indexClothes);
			m_listData [1].rawImage.texture = __CountShow (indexCar);
			m_listData [2].rawImage.texture = __CountShow (indexHead);
		}
			
		/// <summary>
		/// Returns a random unowned clothes or car code, or a head code when the list is empty and
		/// index stays -1.
		/// </summary>
		private int __RandomCanSaleIndex(){
			int index = -1;
			if (m_listCanSale != null && m_listCanSale.Count > 0) {
				index = m_listCanSale [UnityEngine.Random.Range (0, m_listCanSale.Count)];
			}
			//如果都查找不到则取头像
			if (index == -1) {
				index =	__RandomCanSaleIndexHead ();
			}
			return index;
		}

		/// <summary>
		/// Drops the player's current head, picks one of the rest and saves the reduced list back,
		/// so later calls exclude both. With HeadCur 1, code 21 is removed from {20,21,22,23}, and
		/// picking 22 leaves {20,23}.
		/// </summary>
		private int __RandomCanSaleIndexHead(){
			int headNum = PlayerPrefs.GetInt ("HeadCur") + 20;
			List<int> headList = new List<int> (m_intHeadList);
			//把现在的头像去掉
			if (headList.Contains (headNum)) {
				headList.Remove (headNum);
			} 
			int randomIndex = UnityEngine.Random.Range(0,headList.Count);
			int headReturn = headList [randomIndex];
			if (headList.Contains (headReturn)) {
				headList.Remove (headReturn);
			} 
			m_intHeadList = headList.ToArray ();
			return headReturn;
		}

		private void Show(){
			
		}
		//购买后保存
		private void __BuySave(int item){
            // Decodes the item code and grants the item: 13 becomes car index 3, which is marked
            // owned, saved to CarsData, shown as Cars/4 and set as the current car.
            if (item >= 0 && item < 10)
            {
                m_strClothesList[item] = item.ToString();
                __SaveData(m_strClothesList, "ClothesData");
                ShowGettingPanel("Clothes/" + (item + 1));
                PlayerPrefs.SetInt("ClothesCur", item);
            }
            else if (item >= 10 && item < 20)
            {
                item -= 10;
                m_strCarsList[item] = item.ToString();
                __SaveData(m_strCarsList, "CarsData");
                ShowGettingPanel("Cars/" + (item + 1));
                PlayerPrefs.SetInt("CarsCur", item);
            }
            else if (item >= 20 && item < 30)
            {
                item -= 20;
                // Heads have no ownership list; buying one only sets HeadCur and refreshes the
                // displayed head through MainManager.
                PlayerPrefs.SetInt("HeadCur", item);
                ReadHead();
                ShowGettingPanel("Head/" + (item + 1));
            }
        }

		private void ShowGettingPanel(string str){
			PanelGetting panel = UIManager.Instance.ShowPanel<PanelGetting>(panelLevel.Normal);
			if (panel != null) {
				panel.SetRaw (str);
			}
		}
        //刷新上层头像
        private void ReadHead()
        {
            MainManager.Instance.ReadHead();
        }

		/// <summary>
		/// Maps a code to its texture using a 1-based number: 13 gives Cars/4 and 21 gives Head/2;
		/// codes outside 0–29 return null.
		/// </summary>
		private Texture __CountShow(int item){
			if (item >= 0 && item < 10) {
				return MainManager.Instance.ResourcesLoadTexture ("Clothes/" + (item + 1));
			} else if (item >= 10 && item < 20) {
				return MainManager.Instance.ResourcesLoadTexture ("Cars/" + (item - 9));
			}else if (item >= 20 && item < 30) {
				return MainManager.Instance.ResourcesLoadTexture ("Head/" + (item - 19));
			} else {
				return null;
			}
		}

		private void __GetClothes(){
			string strV = PlayerPrefs.GetString ("ClothesData");
			// On first run, seeds nine entries with only entry 0 owned, the same default
			// PanelRaffle writes.
			if (string.IsNullOrEmpty (strV)) {
				PlayerPrefs.SetString ("ClothesData", "1,0,0,0,0,0,0,0,0");
				m_strClothesList = new string[] {"1", "0", "0", "0", "0", "0", "0", "0", "0"};
			} else {
				m_strClothesList = strV.Split (',');
			}
			__Merge (m_strClothesList, "Clothes");
		}

		private void __GetCars(){
			string strV = PlayerPrefs.GetString ("CarsData");
			if (string.IsNullOrEmpty (strV)) {
				PlayerPrefs.SetString ("CarsData", "1,0,0,0,0,0,0,0,0");
				m_strCarsList = new string[] {"1", "0", "0", "0", "0", "0", "0", "0", "0"};
			} else {
				m_strCarsList = strV.Split (',');
			}
			__Merge (m_strCarsList,"Cars");
		}

		/// <summary>
		/// Adds the code of each "0" entry to m_listCanSale, offsetting cars by 10.
		/// </summary>
		private void __Merge(string[] strs,string group){
			for (int i = 0; i < strs.Length; i++) {
				if (strs [i] == "0") {
					m_listCanSale.Add(group == "Clothes" ? i : i + 10);
				}
			}
		}

		/// <summary>
		/// Writes the list back as comma-joined text in the format the loaders split.
		/// </summary>
		private void __SaveData(string[] strs,string name){
			if (strs!= null && strs.Length > 0) {
				string saveStr = "";
				for (int i = 0; i < strs.Length; i++) {
					saveStr += strs [i];
					if (i != strs.Length - 1) {
						saveStr += ",";
					}
				}
				PlayerPrefs.SetString (name, saveStr);
			}
		}
	}

	/// <summary>
	/// One shop slot's controls and state; index holds the item code that __CountShow and __BuySave
	/// decode.
	/// </summary>
	public class ShopGrid{
		public int index;
		public int Gold;//价格
		public Button btnGold;//消耗金币购买
		public Text txtGold;//消耗货币数量
		public Button btnFree;//看广告免费购买
		public RawImage rawImage;//货品图片
		public bool isBuy;//已用金币购买
	}
}
