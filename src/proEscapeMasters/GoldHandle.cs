/*
 * Keeps the player's money, key and crown counts in memory, loading them from PlayerPrefs on Init
 * and writing them back only when SaveMoneyData is called. Each balance changes through an
 * IncomeExpenses method. A zero or positive amount is added and also summed into a matching
 * UIManager total. A negative amount is applied only if the balance covers it; otherwise the call
 * returns false and nothing changes. After every accepted change the UIManager gets the new value,
 * with money sent as the short text from CountStringGold.
 */
using UnityEngine;
using UnityEngine.UI;
namespace proEscapeMasters
{
    /// <summary>
    /// Note User Money.
    /// </summary>
    public class GoldHandle
    {
        /// <summary>
        /// The three balances; any change made before Init is overwritten when Init reads the
        /// stored values.
        /// </summary>
        private int m_myMoney;
        private int m_myKey;
        private int m_myCrown;
        /// <summary>
        /// Get My Money nember
        /// </summary>
        public int GetGold()
        {
            return __GetMoney();
        }
        public int GetKey()
        {
            return __GetKey();
        }
        public bool IncomeExpensesKey(int InEx) { return __IncomeExpensesKey(InEx); }
        public int GetCrown()
        {
            return __GetCrown();
        }
        /// <summary>
        /// this function will be count and save my crown data
        /// </summary>
        public bool IncomeExpensesCrown(int InEx) { return __IncomeExpensesCrown(InEx); }
        public string GetStrGold()
        {
            return __GetStrGold();
        }
        /// <summary>
        /// When note new gold night use it;
        /// </summary>
        /// <param name="InEx">in expenses money</param>
        public bool IncomeExpensesMoney(int InEx){return __IncomeExpensesMoney(InEx);}
        /// <summary>
        /// Init my gold class.
        /// </summary>
        public void Init()
        {
            __Init();
        }
        /// <summary>
        /// this tools for count string gold.
        /// </summary>
        public string CountStringGold(int money)
        {
            return __CountStringGold(money);
        }
        public void SaveMoneyData()
        {
            __SaveMoneyData();
        }
        #region Private Function

        private int __GetMoney()//Get my money
        {
            return m_myMoney;
        }
        private int __GetKey()
        {
            return m_myKey;
        }
        private void __SetKey(int key)
        {
            m_myKey = key;
        }
        private void __SetCrown(int crown)
        {
            m_myCrown = crown;
        }
        private int __GetCrown()
        {
            return m_myCrown;
        }
        private string __GetStrGold()//Get gold str.
        {
            return __CountStringGold(m_myMoney);
        }



        /// <summary>
        /// Writes each balance under its own PlayerPrefs key; changes made since the last call
        /// exist only in memory until this runs.
        /// </summary>
        private void __SaveMoneyData()
        {
            __SaveMyCrown();
            __SaveMyKey();
            __SaveMyMoney();
        }

        private bool __IncomeExpensesMoney(int InEx)
        {

            // Zero counts as income: it changes nothing but still adds to the UI total and raises
            // the change event.
            if (InEx >= 0)
            {
                m_myMoney += InEx;
                // The UIManager total grows only on income; spending never lowers it.
                UIManager.Instance.MoneyExp += InEx;
                UIManager.Instance.InvokeMoneyChange(__GetStrGold());
            }
            else
            {
                // Spending may go down to exactly zero: with 50 held, -50 succeeds and leaves 0,
                // while -51 returns false and leaves 50.
                if (m_myMoney >= Mathf.Abs(InEx))
                {
                    m_myMoney += InEx;
                    UIManager.Instance.InvokeMoneyChange(__GetStrGold());
                }
                else
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Same rules as the money version, but the UI receives the raw key count instead of a
        /// formatted string.
        /// </summary>
        private bool __IncomeExpensesKey(int InEx)
        {
            if (InEx >= 0)
            {
                m_myKey += InEx;
                UIManager.Instance.KeyExp += InEx;
                UIManager.Instance.InvokeKeyChange(m_myKey);
            }
            else
            {
                if (m_myKey >= Mathf.Abs(InEx))
                {
                    m_myKey += InEx;
                    UIManager.Instance.InvokeKeyChange(m_myKey);
                }
                else
                {
                    return false;
                }
            }
            return true;
        }
        private bool __IncomeExpensesCrown(int InEx)
        {
            if (InEx >= 0)
            {
                m_myCrown += InEx;
                UIManager.Instance.CrownExp += InEx;
                UIManager.Instance.InvokeCrownChange(m_myCrown);
            }
            else
            {
                if (m_myCrown >= Mathf.Abs(InEx))
                {
                    m_myCrown += InEx;
                    UIManager.Instance.InvokeCrownChange(m_myCrown);
                }
                else
                {
                    return false;
                }
            }
            return true;
        }
        private void __Init()
        {
            __ReadMyData();
        }


        private void __SaveMyMoney()
        {
            PlayerPrefs.SetInt("MyMoney", m_myMoney);
        }
        private void __SaveMyKey()
        {
            PlayerPrefs.SetInt("MyKey", m_myKey);
        }
        private void __SaveMyCrown()
        {
            PlayerPrefs.SetInt("MyCrown", m_myCrown);
        }
        private void __ReadMyData()
        {
            // PlayerPrefs.GetInt returns 0 for a key never saved, so a first run starts with all
            // three balances at zero.
            m_myMoney = PlayerPrefs.GetInt("MyMoney");
            m_myKey = PlayerPrefs.GetInt("MyKey");
            m_myCrown = PlayerPrefs.GetInt("MyCrown");
        }

        /// <summary>
        /// count gold str .
        /// </summary>
        public string __CountStringGold(int _money)
        {
            // Amounts up to 1000 are shown as plain numbers; larger ones are cut to one decimal
            // place by truncating, not rounding.
            float num = _money;
            string str = num.ToString();
            if (num > 1000 && num < 500000)//If more than 1000 && less than 500000;
            {
                // Example: 1999 / 100 = 19.99, truncated to 19, times 0.1 gives "1.9K"; exactly
                // 1000 fails the strict test above and stays "1000".
                str = ((int)(num / 100) * 0.1f).ToString("0.0") + "K";
            }
            else if (num >= 500000)
            {
                // Example: 1250000 gives 12.5, truncated to 12, shown as "1.2M"; 500000 to 999999
                // show as "0.5M" to "0.9M".
                str = ((int)(num / 100000) * 0.1f).ToString("0.0") + "M";
            }
            return str;
        }
        #endregion
    }
}
