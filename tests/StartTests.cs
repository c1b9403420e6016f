/*
 * Checks what the main menu and level show right after Game.Start, for a given set of saved values
 * and registered resources. These cover the level label, the shortened gold count, progress
 * colours, key toggles, background music, loading of high-level maps, colour groups and safe-area
 * insets. One test also starts a round with BtnStart and ends it again through BtnStop and
 * BtnMain.
 */
using System.Collections.Generic;
using proEscapeMasters;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests
{
    static MainMono Com => MainManager.Instance.Com;

    [Fact]
    public void StartShowsLevelProgressIconsGoldKeysAndPlaysMusic()
    {
        var music = new AudioClip();
        var icon = new Texture2D(2, 2);
        Game.Start(() =>
        {
            PlayerPrefs.SetInt("CurLevel", 17);
            PlayerPrefs.SetInt("MyMoney", 12345);
            PlayerPrefs.SetInt("MyKey", 2);
            Resources.Register("Audio/BGM", music);
            Resources.Register("PanelMainIcon/zjm_img_police03", icon);
        });
        // Level 17 is shown as is, while 12345 coins are shortened to 12.3K.
        Assert.Equal("第17关", Game.Text("PanelMain(Clone)/LevelTxt"));
        Assert.Equal("12.3K", Game.Text("PanelMain(Clone)/Gold/Text"));
        // At level 17, Image2 takes the colour (1, 0.725, 0) and Image3 stays white.
        Assert.Equal(new Color(1, 0.725f, 0), Game.Find("Progress/Image2").GetComponent<Image>().color);
        Assert.Equal(Color.white, Game.Find("Progress/Image3").GetComponent<Image>().color);
        Assert.Same(icon, Game.Find("Progress/Icon1").GetComponent<RawImage>().texture);
        var keys = Game.Field<List<Toggle>>(Game.Panel<PanelMain>(), "m_listKey");
        // Two saved keys switch on the first two of the three key toggles.
        Assert.Equal(new[] { true, true, false }, keys.ConvertAll(t => t.isOn));
        Assert.True(Com.m_auBG.isPlaying);
        Assert.Same(music, Com.m_auBG.clip);
    }

    [Fact]
    public void MusicStaysOffWhenSwitchedOffAndLevelStartsAtOne()
    {
        Game.Start(() =>
        {
            PlayerPrefs.SetString("BGSoundSwitch", "false");
            // A saved level below one is shown as level 1.
            PlayerPrefs.SetInt("CurLevel", -4);
            Resources.Register("Audio/BGM", new AudioClip());
        });
        Assert.False(Com.m_auBG.isPlaying);
        Assert.Equal("第1关", Game.Text("LevelTxt"));
    }

    [Fact]
    public void LevelsAbove100LoadTheSavedMap()
    {
        Game.Start(() =>
        {
            new TestMap(42).Add("Marker", Vector3.zero);
            // Above level 100, the map is chosen by MyMap, so the Marker in Map42 must appear
            // while the label still reads 137.
            PlayerPrefs.SetInt("CurLevel", 137);
            PlayerPrefs.SetInt("MyMap", 42);
        });
        Assert.NotNull(GameObject.Find("Marker"));
        Assert.Equal("第137关", Game.Text("LevelTxt"));
    }

    [Fact]
    public void StartButtonBeginsRoundAndMainMenuButtonEndsIt()
    {
        Game.Start();
        Game.Click("BtnStart");
        Assert.False(Game.Shown("BtnStart"));
        Assert.False(Game.Shown("BtnSetting"));
        Assert.True(Game.Shown("BtnStop"));
        Assert.True(Game.Shown("PanelMain(Clone)/KeyBox"));
        // Starting a round sets m_isDraw on the main manager's Mph object; returning to the main
        // menu clears it.
        Assert.True(Game.Field<bool>(Game.Field<object>(MainManager.Instance, "Mph"), "m_isDraw"));

        Game.Click("BtnStop");
        Game.Click("BtnMain");
        Assert.True(Game.Shown("BtnStart"));
        Assert.False(Game.Shown("BtnStop"));
        Assert.False(Game.Field<bool>(Game.Field<object>(MainManager.Instance, "Mph"), "m_isDraw"));
    }

    [Fact]
    public void EveryFifthLevelChangesTheColourGroup()
    {
        Game.Start(() => PlayerPrefs.SetInt("CurLevel", 6));
        var camera = Camera.main;
        // Level 6 selects index 1 of the camera, sky and ground colour tables, level 27 selects
        // index 0, and level 11 selects index 2 of the thickness table.
        Assert.Equal(CommonHandle.m_colsCameraBg[1], camera.backgroundColor);
        Assert.Equal(CommonHandle.m_colsAmbientSky[1], RenderSettings.ambientSkyColor);
        Assert.Equal(CommonHandle.m_colsAmbientGround[1], RenderSettings.ambientGroundColor);

        Game.Start(() => PlayerPrefs.SetInt("CurLevel", 27));
        Assert.Equal(CommonHandle.m_colsCameraBg[0], Camera.main.backgroundColor);

        Game.Start(() =>
        {
            PlayerPrefs.SetInt("CurLevel", 11);
            new TestMap(11).Floor("Floor", Vector3.zero, new Vector3(8, 4, 1));
        });
        // The thickness colour lands on the _Color of the floor's Ground(T) child.
        var side = GameObject.Find("Floor").transform.Find("Ground(T)").GetComponent<MeshRenderer>().material;
        Assert.Equal(CommonHandle.m_colsThickness[2], side.GetColor("_Color"));
    }

    [Fact]
    public void SafeAreaMovesEachCornerByItsOwnInsets()
    {
        // The insets are read as left, top, right, bottom. offsetMin takes left 10 and bottom 34,
        // and offsetMax takes the negated right and top, -30 and -44.
        Game.Start(() => System.Environment.SetEnvironmentVariable("WELVABEX_SAFE_INSETS", "10,44,30,34"));
        var normal = (RectTransform)GameObject.Find("Normal").transform;
        Assert.Equal(new Vector2(10, 34), normal.offsetMin);
        Assert.Equal(new Vector2(-30, -44), normal.offsetMax);
    }
}
