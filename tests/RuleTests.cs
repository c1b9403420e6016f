/*
 * Checks the game's rules outside a round's play: debug keys and mouse buttons, gold and key
 * accounting and the short form of large sums, the sound channels, saving and loading pictures,
 * work the SDK posts from other threads, delayed calls, faces, red envelope sums, and the game
 * with no ads. Each test starts a fresh game through Game.Start, seeding PlayerPrefs, resources or
 * environment variables in its callback so they are in place before the scene is set up. It then
 * calls MainManager and UIManager directly or acts through host commands.
 */
using System;
using System.IO;
using System.Threading;
using proEscapeMasters;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RuleTests
{
    static MainMono Com => MainManager.Instance.Com;
    /// <summary>
    /// The stub's LyGames.showToast prints its text after "toast: ", so captured output holds this
    /// whole line when an ad is missing.
    /// </summary>
    const string NoAdToast = "toast: 暂无视频广告，请稍后再试";

    [Fact]
    public void DebugInputResetsRestartsChangesCoinsAndJumpsLevel()
    {
        Game.Start(() =>
        {
            // MyKey 2, MyMap 9 and BGSoundSwitch false are seeded so the reset on mouse button 1
            // shows in each of them.
            PlayerPrefs.SetInt("MyKey", 2);
            PlayerPrefs.SetString("BGSoundSwitch", "false");
            PlayerPrefs.SetInt("MyMap", 9);
        });
        // Two Q presses leave 100 gold on the main panel's text; W then brings the gold to 50.
        Game.Do("key Q");
        Game.Do("key Q");
        Assert.Equal("100", Game.Text("PanelMain(Clone)/Gold/Text"));
        Game.Do("key W");
        Assert.Equal(50, UIManager.Instance.GetGold());

        Game.Do("mouse 1 10 10");
        Assert.Equal(0, PlayerPrefs.GetInt("MyKey"));
        Assert.Equal(1, PlayerPrefs.GetInt("MyMap"));
        Assert.Equal("true", PlayerPrefs.GetString("BGSoundSwitch"));

        var map = GameObject.Find("Map1(Clone)");
        // The reference still held after mouse button 2 is expected to compare equal to null, as
        // UnityEngine.Object's == does for a destroyed object, which is why == is used instead of
        // Assert.Null; a new Map1(Clone) is found in its place.
        Game.Do("mouse 2 10 10");
        Assert.True(map == null);
        Assert.NotNull(GameObject.Find("Map1(Clone)"));

        // P before the round leaves CurLevel at 1, the default also used if it was never set;
        // after BtnStart, typing 23 in the InputField and pressing P sets CurLevel to 23 and the
        // level text shows it.
        Game.Do("key P");
        Assert.Equal(1, PlayerPrefs.GetInt("CurLevel", 1));
        Game.Click("BtnStart");
        Game.Do("type InputField 23");
        Game.Do("key P");
        Assert.Equal(23, PlayerPrefs.GetInt("CurLevel"));
        Assert.Equal("第23关", Game.Text("LevelTxt"));
    }

    [Fact]
    public void GoldRefusesOverspendingAndShortensLargeSums()
    {
        Game.Start(() => PlayerPrefs.SetInt("MyMoney", 30));
        // Spending 50 of 30 is refused and leaves 30; taking a key with none seeded is refused
        // too.
        Assert.False(UIManager.Instance.IncomeExpensesMoney(-50));
        Assert.Equal(30, UIManager.Instance.GetGold());
        Assert.False(UIManager.Instance.IncomeExpensesKey(-1));
        // 1000 stays plain, 1001 becomes 1.0K, half a million already shows as 0.5M, and 2,750,000
        // gives 2.7M, not 2.8M, so the figure is cut to one decimal rather than rounded.
        Assert.Equal("1000", UIManager.Instance.CountStringGold(1000));
        Assert.Equal("1.0K", UIManager.Instance.CountStringGold(1001));
        Assert.Equal("0.5M", UIManager.Instance.CountStringGold(500000));
        Assert.Equal("2.7M", UIManager.Instance.CountStringGold(2750000));
    }

    [Fact]
    public void SoundsShareThreeChannelsAndOneLoopAndHonourTheSwitch()
    {
        // Indexed by the ids given to PlayAudio; only 2, 6, 9 and 17 have clips.
        var clips = new AudioClip[18];
        Game.Start(() =>
        {
            Resources.Register("Audio/button", clips[2] = new AudioClip());
            Resources.Register("Audio/dig", clips[6] = new AudioClip());
            Resources.Register("Audio/eat", clips[9] = new AudioClip());
            Resources.Register("Audio/swim", clips[17] = new AudioClip());
        });
        MainManager.Instance.PlayAudio(2);
        MainManager.Instance.PlayAudio(6);
        MainManager.Instance.PlayAudio(9);
        MainManager.Instance.PlayAudio(17, true);
        // Three one-shot sounds land on m_auFront, m_auFront2 and m_auFront3 in that order, and
        // the looping one on m_auFrontLoop.
        Assert.Equal(new[] { clips[2], clips[6], clips[9], clips[17] }, new[] { Com.m_auFront.clip, Com.m_auFront2.clip, Com.m_auFront3.clip, Com.m_auFrontLoop.clip });
        Assert.True(Com.m_auFrontLoop.loop);
        // Stopping id 6 stops only the channel playing its clip.
        MainManager.Instance.StopAudio(6);
        Assert.False(Com.m_auFront2.isPlaying);
        Assert.True(Com.m_auFront.isPlaying && Com.m_auFront3.isPlaying && Com.m_auFrontLoop.isPlaying);

        // With both switches off, a new sound on the first channel does not play.
        MainManager.Instance.SwitchAudio(false);
        PlayerPrefs.SetString("FMouseSwitch", "false");
        MainManager.Instance.PlayAudio(2);
        Assert.False(Com.m_auFront.isPlaying);
    }

    [Fact]
    public void PicturesAreSavedAsPngAndReadBackFromBundleFileOrDefault()
    {
        var house = new Texture2D(2, 2);
        var fallback = new Texture2D(2, 2);
        Game.Start(() =>
        {
            Resources.Register("LobbyPicture/house3", house);
            Resources.Register("Default/6666667", fallback);
        });
        ((Texture2D)Game.Field<Texture>(Com, "m_texOrigin")).SetPixel(5, 7, Color.red);
        Graphics.Blit(Com.m_texOrigin, Com.m_renGet);
        var saved = (Texture2D)MainManager.Instance.SavePicture(40);
        Assert.Equal(Color.red, saved.GetPixel(5, 7));
        // House40.jpg is expected to start with the PNG signature, 0x89 then PNG, whatever its
        // extension.
        byte[] bytes = File.ReadAllBytes(Path.Combine(Application.persistentDataPath, "House40.jpg"));
        Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, bytes[..4]);

        var raw = new GameObject("Raw").AddComponent<RawImage>();
        // Id 3 comes from the LobbyPicture/house3 resource at once, with no frame run.
        MainManager.Instance.GetPicture(3, raw);
        Assert.Same(house, raw.texture);
        // Id 40 is read back from the saved file and shows only after a frame.
        MainManager.Instance.GetPicture(40, raw);
        EngineLoop.RunFrame();
        Assert.Equal(Color.red, ((Texture2D)raw.texture).GetPixel(5, 7));
        // With no win picture saved, the Default/6666667 resource is used; after SaveWinPicture
        // the loaded picture is 512 pixels wide.
        MainManager.Instance.GetWinPicture(raw);
        EngineLoop.RunFrame();
        Assert.Same(fallback, raw.texture);
        MainManager.Instance.SaveWinPicture();
        MainManager.Instance.GetWinPicture(raw);
        EngineLoop.RunFrame();
        Assert.Equal(512, raw.texture.width);
    }

    [Fact]
    public void SdkRunsWorkPostedFromOtherThreadsOnTheMainThreadNextFrame()
    {
        Game.Start();
        // Game.Start must have created the MainThreadDispatchHelper object that runs posted work.
        Assert.NotNull(GameObject.Find("MainThreadDispatchHelper"));
        int ranOn = -1;
        var poster = new Thread(() => welvabex.LyThread.post(() => ranOn = Environment.CurrentManagedThreadId));
        poster.Start();
        poster.Join();
        // Posting from another thread runs nothing at once: ranOn stays -1 until the next frame
        // runs the work on the test's thread.
        Assert.Equal(-1, ranOn);
        EngineLoop.RunFrame();
        Assert.Equal(Environment.CurrentManagedThreadId, ranOn);

        // Work that fails does not stop the work posted after it.
        poster = new Thread(() =>
        {
            welvabex.LyThread.post(() => throw new InvalidOperationException("posted work failed"));
            welvabex.LyThread.post(() => ranOn = 0);
        });
        poster.Start();
        poster.Join();
        EngineLoop.RunFrame();
        // ranOn is 0 after one frame, so the work posted after the throwing one still ran.
        Assert.Equal(0, ranOn);
    }

    [Fact]
    public void DelayedCallsThatCancelOrClearOthersLoseNoneAndThrowNothing()
    {
        Game.Start();
        int ran = 0;
        // Trace: at 0.1 s the 5 s call is removed; at 0.5 s ran becomes 1; at 0.7 s
        // RemoveAllDelay() drops the 2 s call, so 3 s of frames leave ran at 1 with neither 10 nor
        // 100 added, and removing delays from inside a delayed call must print no exception.
        strDelay late = MainManager.Instance.DelayCall(5, () => ran += 100);
        MainManager.Instance.DelayCall(0.1f, () => MainManager.Instance.RemoveAllDelay(late));
        MainManager.Instance.DelayCall(0.5f, () => ran++);
        MainManager.Instance.DelayCall(0.7f, () => MainManager.Instance.RemoveAllDelay());
        MainManager.Instance.DelayCall(2, () => ran += 10);
        string log = Game.Output(() => Game.Wait(3));
        Assert.Equal(1, ran);
        Assert.DoesNotContain("Exception", log);
    }

    [Fact]
    public void DelayedHideIsCancelledByANewerFace()
    {
        Game.Start(() => new TestMap(1).Path(5, 9).Character("Leader", Vector3.zero));
        // The happy face alone would hide at 2 s; the lost face shown at 1.5 s is still up at 2.5
        // s and gone by 3.6 s, about 2 s after it appeared.
        UIManager.Instance.ShowFace(Game.Players()[0], Face.happy);
        Game.Wait(1.5f);
        UIManager.Instance.ShowFace(Game.Players()[0], Face.lost);
        Game.Wait(1);
        Assert.True(Game.Shown("PanelMain(Clone)/Face"));
        Game.Wait(1.1f);
        Assert.False(Game.Shown("PanelMain(Clone)/Face"));
    }

    [Fact]
    public void RedEnvelopeAmountsRunPastTheTableAndSlowFrom18()
    {
        // With HongBao_indexByGame at 123, one open gives 0.05, stored in HongBao_currentMoney and
        // shown in openUI/count; floats are compared to 4 decimals.
        Game.Start(() => PlayerPrefs.SetInt("HongBao_indexByGame", 123));
        UIManager.Instance.ShowPanel<PanelRedEnvelope>();
        Game.Click("obtainUI/openBtn");
        Assert.Equal(0.05f, PlayerPrefs.GetFloat("HongBao_currentMoney"), 4);
        Assert.Equal("0.05", Game.Text("openUI/count"));

        // From 18, one open adds only 0.01.
        Game.Start(() => PlayerPrefs.SetFloat("HongBao_currentMoney", 18f));
        UIManager.Instance.ShowPanel<PanelRedEnvelope>();
        Game.Click("obtainUI/openBtn");
        Assert.Equal(18.01f, PlayerPrefs.GetFloat("HongBao_currentMoney"), 4);

        // At 19.5 with HongBao_isOpen set, Minus opens the win panel.
        Game.Start(() =>
        {
            PlayerPrefs.SetFloat("HongBao_currentMoney", 19.5f);
            PlayerPrefs.SetInt("HongBao_isOpen", 1);
        });
        UIManager.Instance.Minus();
        Assert.True(Game.Shown("PanelWin(Clone)"));
    }

    [Fact]
    public void WithoutAdsRewardsAreLockedAndTheToastShows()
    {
        // Set in the callback because Game.Start clears WELVABEX_ADS just before calling it and
        // sets up the scene after, so the game sees ads off from its start.
        Game.Start(() => Environment.SetEnvironmentVariable("WELVABEX_ADS", "off"));
        UIManager.Instance.ShowPanel<PanelWin>();
        var toggle = Game.Find("PanelWin(Clone)/Toggle").GetComponent<Toggle>();
        // With no ad, the win panel's toggle is neither on nor enabled.
        Assert.False(toggle.isOn || toggle.enabled);
        UIManager.Instance.HidePanel<PanelWin>();
        UIManager.Instance.ShowPanel<PanelFailure>();
        // BtnResurgence is not interactable, yet invoking onClick directly still runs the handler,
        // which prints the no-ad toast and leaves the failure panel open.
        Assert.False(Game.Find("BtnResurgence").GetComponent<Button>().interactable);
        Assert.Contains(NoAdToast, Game.Output(() => Game.Find("BtnResurgence").GetComponent<Button>().onClick.Invoke()));
        Assert.True(Game.Shown("PanelFailure(Clone)"));

        UIManager.Instance.ShowPanel<PanelRedEnvelope>();
        // Opening the envelope without an ad prints the toast and stores no money; GetFloat gives
        // 0 because the key was never set.
        Assert.Contains(NoAdToast, Game.Output(() => Game.Click("obtainUI/openBtn")));
        Assert.Equal(0, PlayerPrefs.GetFloat("HongBao_currentMoney"));
    }
}
