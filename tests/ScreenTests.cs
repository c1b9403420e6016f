/*
 * Drives the game's menus from start to finish through the Game helper. Each test sets saved
 * values and registered resources in a setup callback passed to Game.Start, clicks named objects,
 * and then checks panels, PlayerPrefs and UIManager state. Win plays a one-character level to its
 * end, so callers begin on whatever screen follows a win. Saved and Locked read the saved unlock
 * lists. Several tests call Game.Start or Win a second time to check another setup within the same
 * test.
 */
using System;
using System.Linq;
using proEscapeMasters;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ScreenTests
{
    /// <summary>Plays a level whose only character walks straight into the car, up to the screen after the win.</summary>
    static void Win(int level = 1, Action setUp = null)
    {
        Game.Start(() =>
        {
            PlayerPrefs.SetInt("CurLevel", level);
            var map = new TestMap(level).Path(-1, 0);
            // The character at x = -1.5 stands 0.5 from the path point at x = -1, inside the
            // 2-unit reach TestMap notes for SavePath; the car waits at the second point, x = 0.
            map.Character("Leader", new Vector3(-1.5f, 0, 0));
            // TestMap.Add reuses an existing path, so this moves the map's default Cars/Car1 from
            // x = 20 to the origin instead of adding a second car.
            map.Car(Vector3.zero);
            // setUp runs after the map is built, so callers can add money, keys or flags on top of
            // it.
            setUp?.Invoke();
        });
        // Fails unless the main menu is gone within the wait limit of 8.
        Assert.True(Game.WaitFor(() => !Game.Shown("PanelMain(Clone)"), 8));
    }

    static string Saved(string key) => PlayerPrefs.GetString(key);
    /// <summary>
    /// The extra comma keeps the last outfit entry apart from the first car entry; for example
    /// "1,0" and "1,0,0" join to "1,0,1,0,0", which holds three "0" entries.
    /// </summary>
    static int Locked() => (Saved("ClothesData") + "," + Saved("CarsData")).Split(',').Count(f => f == "0");

    [Fact]
    public void WinScreenPaysAndTripleAdPaysMoreThenNextLevel()
    {
        Win(1, () => PlayerPrefs.SetInt("MyMoney", 7));
        // Starting from 7 coins, the label shows 107, so the level-1 win pays 100.
        Assert.Equal("107", Game.Text("PanelWin(Clone)/Gold/Text"));
        Game.Click("BtnThree");
        Assert.False(Game.Shown("PanelWin(Clone)"));
        // 7 + 300 = 307: BtnThree pays three times the 100 in place of it, not on top of the 107
        // shown.
        Assert.Equal(307, UIManager.Instance.GetGold());
        Assert.Equal(2, PlayerPrefs.GetInt("CurLevel"));
        Assert.InRange(PlayerPrefs.GetInt("MyMap"), 1, 100);
        Assert.Equal("第2关", Game.Text("LevelTxt"));
        // The closed menu no longer listens for gold and key changes; only the new one does.
        Assert.Single(Game.Field<System.Collections.IDictionary>(UIManager.Instance, "m_dicMoneyChange"));
        Assert.Single(Game.Field<System.Collections.IDictionary>(UIManager.Instance, "m_dicKeyChange"));
    }

    [Fact]
    public void ContinueGoesToRaffleChestOrShop()
    {
        // Holding three keys makes Continue open the raffle.
        Win(1, () => PlayerPrefs.SetInt("MyKey", 3));
        Game.Click("Continue");
        Assert.True(Game.Shown("PanelRaffle(Clone)"));

        Win(1, () => PlayerPrefs.SetInt("MyCrown", 1));
        // With a crown saved, clicking Toggle before BtnThree leaves gold at the plain 100 rather
        // than 300, and the treasure chest follows.
        Game.Click("Toggle");
        Game.Click("BtnThree");
        Assert.True(Game.Shown("PanelTreasureChest(Clone)"));
        Assert.Equal(100, UIManager.Instance.GetGold());

        // At level 15, Continue leads to the shop, and CurLevel stays 15 until the shop is left.
        Win(15);
        Game.Click("Continue");
        Assert.True(Game.Shown("PanelShop(Clone)"));
        Assert.Equal(15, PlayerPrefs.GetInt("CurLevel"));
    }

    [Fact]
    public void SettingsTogglesSaveSwitchesAndMoveKnobs()
    {
        // A registered clip gives the background source something to play, so isPlaying can follow
        // the music switch.
        var music = new AudioClip();
        Game.Start(() => Resources.Register("Audio/BGM", music));
        var bg = MainManager.Instance.Com.m_auBG;
        Game.Click("BtnSetting");
        Game.Click("Toggle1");
        // Switches are saved as the strings "true" and "false"; each Head knob sits at x = -70
        // when off and 70 when on.
        Assert.Equal("false", Saved("FMouseSwitch"));
        Assert.Equal(-70, Game.Find("Toggle1/Head").transform.localPosition.x);
        Game.Click("Toggle2");
        Assert.Equal("false", Saved("BGSoundSwitch"));
        Assert.False(bg.isPlaying);
        Game.Click("Toggle2");
        Assert.Equal("true", Saved("BGSoundSwitch"));
        Assert.Equal(70, Game.Find("Toggle2/Head").transform.localPosition.x);
        Assert.True(bg.isPlaying);
        Game.Click("Toggle3");
        Assert.Equal("false", Saved("ShakeSwitch"));
        Game.Click("Cloth");
        Assert.False(Game.Shown("PanelSetting(Clone)"));
    }

    [Fact]
    public void CarsScreenSelectsOwnedCarUnlocksOneByAdAndReloadsModel()
    {
        // A "0" entry marks a locked item. Here index 1 is locked, and GeZi names count from 1, so
        // GeZi3 selects index 2.
        Game.Start(() => PlayerPrefs.SetString("CarsData", "1,0,2,0,0,0,0,0,0"));
        Game.Click("BtnCars");
        Assert.False(Game.Find("Center/GeZi2").GetComponent<Toggle>().interactable);
        Game.Click("Center/GeZi3");
        Assert.Equal(2, PlayerPrefs.GetInt("CarsCur"));

        Game.Click("Getting");
        // While the unlock is pending, BtnBack stays disabled.
        Assert.False(Game.Find("PanelCars(Clone)/BtnBack").GetComponent<Button>().interactable);
        Assert.True(Game.WaitFor(() => Game.Shown("PanelGetting(Clone)"), 8));
        // The seed list holds seven "0" entries; one unlock leaves six.
        Assert.Equal(6, Saved("CarsData").Split(',').Count(f => f == "0"));
        Game.Click("btnIKnow");
        Game.Click("PanelCars(Clone)/BtnBack");
        Assert.False(Game.Shown("PanelCars(Clone)"));
        // The reloaded model is named from CarsCur plus one, for example Car3(Clone) for CarsCur
        // 2.
        Assert.NotNull(GameObject.Find("Car" + (PlayerPrefs.GetInt("CarsCur") + 1) + "(Clone)"));

        // The last locked car is won at once, with no draw.
        Game.Start(() => PlayerPrefs.SetString("CarsData", "1,1,1,1,1,1,1,1,0"));
        Game.Click("BtnCars");
        Game.Click("Getting");
        Assert.DoesNotContain("0", Saved("CarsData").Split(','));
    }

    [Fact]
    public void ClothesScreenSelectsOwnedOutfitUnlocksOneAndReskins()
    {
        var skin = new Texture2D(2, 2);
        // With one locked outfit left, Getting unlocks it at once, as it does for cars.
        Game.Start(() => PlayerPrefs.SetString("ClothesData", "1,1,1,1,1,1,1,1,0"));
        Game.Click("BtnCloth");
        Game.Click("Getting");
        Assert.DoesNotContain("0", Saved("ClothesData").Split(','));

        Game.Start(() =>
        {
            PlayerPrefs.SetString("ClothesData", "1,0,2,0,0,0,0,0,0");
            new TestMap(1).Path(5, 9).Character("Leader", Vector3.zero);
            // The texture registered under this Role_03 path is the one expected on the Leader's
            // front2 renderer once ClothesCur is 2.
            Resources.Register("ClothesSkin/Role_03_map", skin);
        });
        Game.Click("BtnCloth");
        Game.Click("Getting");
        Assert.True(Game.WaitFor(() => Game.Shown("PanelGetting(Clone)"), 8));
        Assert.Equal(6, Saved("ClothesData").Split(',').Count(f => f == "0"));
        Game.Click("btnIKnow");
        Game.Click("Center/GeZi3");
        Assert.Equal(2, PlayerPrefs.GetInt("ClothesCur"));
        Game.Click("PanelClothes(Clone)/BtnBack");
        var material = GameObject.Find("Leader").transform.Find("Juese/front2").GetComponent<SkinnedMeshRenderer>().material;
        Assert.Same(skin, material.GetTexture("_MainTex"));
    }

    [Fact]
    public void ShopSellsTwoOffersByAdAndOneForCoinsThenGoesOn()
    {
        // The money is set so that 1000 remains after the win pays out and one coin offer is
        // bought.
        Win(15, () => PlayerPrefs.SetInt("MyMoney", 5900));
        Game.Click("Continue");
        Game.Click("GeZi1/BtnFree");
        Assert.True(Game.Shown("PanelGetting(Clone)"));
        // One ad offer unlocks one item, leaving 15 "0" entries across both lists.
        Assert.Equal(15, Locked());
        Assert.False(Game.Find("GeZi1/BtnFree").GetComponent<Button>().interactable);
        Game.Click("btnIKnow");

        var gold = Game.Find("GeZi3/BtnGold").GetComponent<Button>();
        Assert.True(gold.interactable);
        gold.onClick.Invoke();
        Assert.Equal(1000, UIManager.Instance.GetGold());
        // Only checks that HeadCur is no longer -1 after the purchase.
        Assert.NotEqual(0, PlayerPrefs.GetInt("HeadCur") + 1);
        Assert.True(Game.Shown("PanelGetting(Clone)"));
        Game.Click("btnIKnow");
        // A bought coin offer stays disabled and ignores further invokes, even after 4000 more
        // coins arrive.
        Assert.False(gold.interactable);
        gold.onClick.Invoke();
        Assert.Equal(1000, UIManager.Instance.GetGold());
        UIManager.Instance.IncomeExpensesMoney(4000);
        Assert.False(gold.interactable);

        Game.Click("PanelShop(Clone)/BtnBack");
        // Leaving the shop is what moves the level from 15 to 16.
        Assert.Equal(16, PlayerPrefs.GetInt("CurLevel"));
        Assert.Equal("第16关", Game.Text("LevelTxt"));
    }

    [Fact]
    public void RaffleOpensChestsWithKeysRefillsByAdAndGoesOn()
    {
        Game.Start(() => PlayerPrefs.SetInt("MyKey", 3));
        Game.Do("key R");
        Assert.True(Game.Shown("PanelRaffle(Clone)"));
        Assert.Equal(0, UIManager.Instance.GetKey());
        Assert.False(Game.Shown("PanelRaffle(Clone)/GetKey"));
        for (int i = 1; i <= 3; i++) Game.Click("Center/Pit" + i);
        // After three pits are opened, the coins won must lie within 90 to 150 and equal the sum
        // of the three pit labels.
        Game.Wait(2.3f);
        int coins = UIManager.Instance.GetGold();
        Assert.InRange(coins, 90, 150);
        Assert.Equal(coins, Enumerable.Range(1, 3).Sum(i => int.Parse(Game.Text("Pit" + i + "/Glod/Text"))));

        string owned = Saved("ClothesData") + Saved("CarsData");
        // The refill grants a second round; pits 4 to 6 must change at least one unlock list, and
        // the refill is not offered again.
        Game.Click("PanelRaffle(Clone)/GetKey");
        for (int i = 4; i <= 6; i++) Game.Click("Center/Pit" + i);
        Game.Wait(2.3f);
        Assert.NotEqual(owned, Saved("ClothesData") + Saved("CarsData"));
        Assert.False(Game.Shown("PanelRaffle(Clone)/GetKey"));

        Game.Click("NoThank");
        Assert.False(Game.Shown("PanelRaffle(Clone)"));
        Assert.Equal(2, PlayerPrefs.GetInt("CurLevel"));
    }

    [Fact]
    public void TreasureChestUnlocksThePreviewByAdOrGoesOn()
    {
        Game.Start(() =>
        {
            // Each list starts with one owned and eight locked items, 16 "0" entries in all;
            // opening the preview leaves 15.
            PlayerPrefs.SetString("ClothesData", "1,0,0,0,0,0,0,0,0");
            PlayerPrefs.SetString("CarsData", "1,0,0,0,0,0,0,0,0");
        });
        // The panel is shown directly, without a win, and one engine frame runs before its buttons
        // are clicked.
        UIManager.Instance.ShowPanel<PanelTreasureChest>();
        EngineLoop.RunFrame();
        Game.Click("btnOpen");
        Assert.True(Game.Shown("PanelTreasureChest(Clone)/Center/RawImage"));
        Assert.False(Game.Shown("btnOpen"));
        Assert.Equal(15, Locked());
        Game.Click("btnNoThank");
        Assert.False(Game.Shown("PanelTreasureChest(Clone)"));
        Assert.Equal(2, PlayerPrefs.GetInt("CurLevel"));
    }

    [Fact]
    public void RedEnvelopeAddsTheNextAmountAndLeadsToWinOrWithdraw()
    {
        // With HongBao_isOpen set, a win brings up the red envelope panel first.
        Win(1, () => PlayerPrefs.SetInt("HongBao_isOpen", 1));
        Assert.True(Game.Shown("PanelRedEnvelope(Clone)"));
        Game.Click("obtainUI/openBtn");
        // Opening saves the added amount, 3.08, and shows it to two decimals in both labels.
        Assert.Equal(3.08f, PlayerPrefs.GetFloat("HongBao_currentMoney"), 3);
        Assert.Equal("3.08", Game.Text("openUI/count"));
        Assert.Equal("3.08", Game.Text("openUI/tip2/Text"));
        Game.Click("openUI/tixianBtn");
        Assert.True(Game.Shown("PanelWithdraw(Clone)"));
        Game.Click("PanelWithdraw(Clone)/bg/backBtn");
        // Closing the envelope, even after a visit to the withdraw panel, leads on to the win
        // panel.
        Game.Click("openUI/closeBtn");
        Assert.False(Game.Shown("PanelRedEnvelope(Clone)"));
        Assert.True(Game.Shown("PanelWin(Clone)"));
    }

    [Fact]
    public void WithdrawShowsBalanceSelectsAmountsAndRefusesWhenShort()
    {
        Game.Start(() =>
        {
            PlayerPrefs.SetInt("HongBao_isOpen", 1);
            PlayerPrefs.SetFloat("HongBao_currentMoney", 25.5f);
        });
        Game.Click("BtnWithdraw");
        // The 25.5 balance is shown with two decimals and the 元 suffix.
        Assert.Equal("25.50元", Game.Text("tip2/countTxt"));
        Assert.Equal("20元", Game.Text("moneyBtn1/count"));
        Assert.True(Game.Shown("moneyBtn1/count"));
        Game.Click("bg/btns/moneyBtn3");
        // Selecting moneyBtn3 hides moneyBtn1's count label and turns moneyBtn3's count white.
        Assert.False(Game.Shown("moneyBtn1/count"));
        Assert.Equal(Color.white, Game.Find("moneyBtn3/count").GetComponent<Text>().color);
        // The amount on moneyBtn3 exceeds the 25.50 balance, so withdrawing prints the shortfall
        // toast. The 20 on moneyBtn1 fits and prints none.
        Assert.Contains("toast: 当前可提现金额不足", Game.Output(() => Game.Click("bg/tixianBtn")));
        Game.Click("bg/btns/moneyBtn1");
        Assert.DoesNotContain("toast", Game.Output(() => Game.Click("bg/tixianBtn")));
        Game.Click("tip2/jiluBtn");
        Assert.True(Game.Shown("bg/tipUI"));
        Game.Click("tipUI/closeBtn");
        Assert.False(Game.Shown("bg/tipUI"));

        // A second start with no setup callback is expected to hide the withdraw button.
        Game.Start();
        Assert.False(Game.Shown("BtnWithdraw"));
    }

    [Fact]
    public void RewardPopupShowsTheItemUntilClosed()
    {
        var car = new Texture2D(2, 2);
        Game.Start(() => Resources.Register("Cars/4", car));
        // SetRaw loads the texture registered at the given resource path into the popup's
        // RawImage.
        UIManager.Instance.ShowPanel<PanelGetting>().SetRaw("Cars/4");
        Assert.Same(car, Game.Find("PanelGetting(Clone)/Center/RawImage").GetComponent<RawImage>().texture);
        Game.Click("btnIKnow");
        Assert.False(Game.Shown("PanelGetting(Clone)"));
    }
}
