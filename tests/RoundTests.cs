using System.Linq;
using proEscapeMasters;
using UnityEngine;
using Xunit;

public class RoundTests
{
    static MainMono Com => MainManager.Instance.Com;

    [Fact]
    public void DiggingPaintsTheFloorDropsSandAndPlaysTheDigSound()
    {
        var dig = new AudioClip();
        GameObject floor = null;
        Game.Start(() =>
        {
            floor = new TestMap(1).Floor("Floor", Vector3.zero, new Vector3(8, 4, 1));
            Resources.Register("Audio/dig", dig);
        });
        var ground = GameObject.Find("Floor").transform;
        int borders = ground.childCount;
        Game.Do("mouse 0 360 640 2");
        Assert.Equal(borders, ground.childCount);

        Game.Click("BtnStart");
        Input.SetMouse(0, true, new Vector3(360, 640, 0));
        EngineLoop.RunFrame();
        Assert.True(Com.m_auFront.isPlaying);
        Assert.Same(dig, Com.m_auFront.clip);
        Input.SetMouse(0, false, new Vector3(360, 640, 0));
        EngineLoop.RunFrame();
        Assert.False(Com.m_auFront.isPlaying);
        Assert.True(ground.childCount > borders);
        Assert.True(Com.m_tranEffectGroup.childCount > 0);
        var brush = ground.Find("GroundBrush").GetComponent<MeshRenderer>().material;
        Assert.Equal(0.5f, brush.GetVector("_UV").x, 2);
    }

    [Fact]
    public void LeaderWalksWakesSleeperCollectsAndCameraFollows()
    {
        Game.Start(() =>
        {
            var map = new TestMap(1).Path(-4, 0, 4, 8);
            map.Character("Leader", new Vector3(-4.5f, 0, 0));
            map.Character("Sleeper", new Vector3(-1, 0, 0));
            map.Add("PickUp/Key", new Vector3(2, 0, 0), typeof(SavePickObj)).GetComponent<SavePickObj>().State = PickUpState.Key;
            map.Add("PickUp/Crown", new Vector3(5, 0, 0), typeof(SavePickObj)).GetComponent<SavePickObj>().State = PickUpState.Crown;
        });
        Assert.Equal(PlayerStatic.wait, Game.Player("Sleeper").GetStatic());
        float cameraX = Camera.main.transform.position.x;
        Game.Wait(4);
        Assert.Equal(PlayerStatic.normal, Game.Player("Sleeper").GetStatic());
        Assert.True(Game.Player("Sleeper").GetPlayerPos().x > 3);
        Assert.Equal(1, UIManager.Instance.GetKey());
        Assert.Equal(1, UIManager.Instance.GetCrown());
        Assert.True(Camera.main.transform.position.x > cameraX + 4);
    }

    [Fact]
    public void CrewBoardsCarWhichDrivesOffAndWinScreenOpens()
    {
        Game.Start(() =>
        {
            var map = new TestMap(1).Path(-4, 0, 3);
            map.Character("Leader", new Vector3(-4.5f, 0, 0));
            map.Car(new Vector3(3, 0, 0));
            PlayerPrefs.SetInt("MyMoney", 7);
        });
        var car = GameObject.Find("Car1").transform;
        Assert.True(Game.WaitFor(() => Game.Players()[0].GetStatic() == PlayerStatic.win, 5));
        Game.Wait(3);
        Assert.True(car.position.x > 3.5f);
        Assert.True(Game.WaitFor(() => Game.Shown("PanelWin(Clone)"), 4));
        Assert.Equal(13, car.position.x, 3);
        Assert.False(Game.Shown("PanelMain(Clone)"));
        Assert.Equal(7, PlayerPrefs.GetInt("MyMoney"));
    }

    [Fact]
    public void WinButtonEndsTheRoundAtOnce()
    {
        Game.Start(() =>
        {
            var map = new TestMap(1).Path(-4, 0, 3);
            map.Character("Leader", new Vector3(-4.5f, 0, 0));
            map.Character("Sleeper", new Vector3(1, 0, 0));
            map.Car(new Vector3(3, 0, 0));
        });
        Assert.True(Game.WaitFor(() => Game.Shown("BtnWin"), 5));
        Game.Click("BtnWin");
        Assert.Equal(new[] { PlayerStatic.die, PlayerStatic.win }, Game.Players().Select(p => p.GetStatic()).OrderBy(s => s));
        Game.Wait(2.6f);
        Assert.True(Game.Shown("PanelWin(Clone)"));
    }
}
