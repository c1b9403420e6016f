/*
 * Plays whole rounds end to end. Each test builds its level inside the callback given to
 * Game.Start, so the map, PlayerPrefs and registered resources exist before the host sets up the
 * scene and runs the first frame. It then drives the game by host commands, clicks, simulated
 * mouse input and Game.Wait or Game.WaitFor. It checks the result through scene lookups by name,
 * the characters' states and fields read by reflection. The three classes cover digging, walking
 * and winning; dying, reviving, restarting and pausing; and the hazards and props a character
 * meets.
 */
using System.Linq;
using proEscapeMasters;
using UnityEngine;
using Xunit;

public class RoundTests
{
    /// <summary>
    /// Shortcut to the MainMono behind MainManager, whose audio sources and effect group the dig
    /// test reads directly.
    /// </summary>
    static MainMono Com => MainManager.Instance.Com;

    [Fact]
    public void DiggingPaintsTheFloorDropsSandAndPlaysTheDigSound()
    {
        // A fresh clip registered as Audio/dig, so Assert.Same below proves the dig sound, not
        // merely some sound, is on m_auFront.
        var dig = new AudioClip();
        GameObject floor = null;
        Game.Start(() =>
        {
            var map = new TestMap(1);
            floor = map.Floor("Floor", Vector3.zero, new Vector3(8, 4, 1));
            // The block is made breakable by mouse with m_Range 2 before the scene starts; the
            // test expects it removed about 1.1 seconds after the dig.
            var block = map.Add("Break/Block", new Vector3(1, 0, 0), typeof(SaveBreak)).GetComponent<SaveBreak>();
            block.m_Range = 2;
            block.CanMouseBreak = true;
            map.Add("Break/Block/Piece/Cube", Vector3.zero, typeof(MeshRenderer));
            Resources.Register("Audio/dig", dig);
        });
        var ground = GameObject.Find("Floor").transform;
        // The floor's child count before any digging is the baseline: a mouse command sent before
        // BtnStart is clicked must not add to it, so digging only takes effect once the round has
        // started.
        int borders = ground.childCount;
        Game.Do("mouse 0 360 640 2");
        Assert.Equal(borders, ground.childCount);

        Game.Click("BtnStart");
        // Holding button 0 for one frame at the same point starts the dig sound; releasing it on
        // the next frame stops it again.
        Input.SetMouse(0, true, new Vector3(360, 640, 0));
        EngineLoop.RunFrame();
        Assert.True(Com.m_auFront.isPlaying);
        Assert.Same(dig, Com.m_auFront.clip);
        Input.SetMouse(0, false, new Vector3(360, 640, 0));
        EngineLoop.RunFrame();
        Assert.False(Com.m_auFront.isPlaying);
        // After the dig the floor has gained children and the effect group holds at least one
        // effect, which the test reads as the painted floor and the dropped sand.
        Assert.True(ground.childCount > borders);
        Assert.True(Com.m_tranEffectGroup.childCount > 0);
        // GroundBrush is looked up under the floor by name, so the dig must have created it there
        // with a MeshRenderer; its material's _UV x is expected to be 0.5 within two decimals.
        var brush = ground.Find("GroundBrush").GetComponent<MeshRenderer>().material;
        Assert.Equal(0.5f, brush.GetVector("_UV").x, 2);
        // 1.1 seconds later the block is gone: GameObject.Find gives null once it has been removed
        // from the scene.
        Game.Wait(1.1f);
        Assert.Null(GameObject.Find("Block"));
    }

    [Fact]
    public void LeaderWalksWakesSleeperCollectsAndCameraFollows()
    {
        Game.Start(() =>
        {
            // Path points at x -4, 0, 4 and 8; the leader starts half a unit left of the first,
            // the sleeper at -1, the key at 2 and the crown at 5, all within the 4 seconds of
            // walking checked below.
            var map = new TestMap(1).Path(-4, 0, 4, 8);
            map.Character("Leader", new Vector3(-4.5f, 0, 0));
            map.Character("Sleeper", new Vector3(-1, 0, 0));
            map.Add("PickUp/Key", new Vector3(2, 0, 0), typeof(SavePickObj)).GetComponent<SavePickObj>().State = PickUpState.Key;
            map.Add("PickUp/Crown", new Vector3(5, 0, 0), typeof(SavePickObj)).GetComponent<SavePickObj>().State = PickUpState.Crown;
        });
        // Right after start the sleeper waits; the leader's approach within the next 4 seconds is
        // expected to switch it to normal and bring it past x 3.
        Assert.Equal(PlayerStatic.wait, Game.Player("Sleeper").GetStatic());
        float cameraX = Camera.main.transform.position.x;
        Game.Wait(4);
        Assert.Equal(PlayerStatic.normal, Game.Player("Sleeper").GetStatic());
        Assert.True(Game.Player("Sleeper").GetPlayerPos().x > 3);
        // Key and crown each count 1, so each pickup on the route was collected once.
        Assert.Equal(1, UIManager.Instance.GetKey());
        Assert.Equal(1, UIManager.Instance.GetCrown());
        // The camera must have moved more than 4 units right of where it began, following the
        // walk.
        Assert.True(Camera.main.transform.position.x > cameraX + 4);
    }

    [Fact]
    public void CrewBoardsCarWhichDrivesOffAndWinScreenOpens()
    {
        Game.Start(() =>
        {
            // The car stands at x 3, the path's last point, and MyMoney starts at 7 so the win
            // reward can be read off the total.
            var map = new TestMap(1).Path(-4, 0, 3);
            map.Character("Leader", new Vector3(-4.5f, 0, 0));
            map.Car(new Vector3(3, 0, 0));
            PlayerPrefs.SetInt("MyMoney", 7);
        });
        var car = GameObject.Find("Car1").transform;
        Game.Do("key Q");
        // WaitFor runs at most 5 seconds' worth of frames, 5 times Application.targetFrameRate,
        // checking the condition before each.
        Assert.True(Game.WaitFor(() => Game.Players()[0].GetStatic() == PlayerStatic.win, 5));
        Game.Wait(3);
        // Three seconds after boarding, the car has already left its start at x 3.
        Assert.True(car.position.x > 3.5f);
        Assert.True(Game.WaitFor(() => Game.Shown("PanelWin(Clone)"), 4));
        // When the win panel appears the car stands at x 13, ten units past its start, to three
        // decimals.
        Assert.Equal(13, car.position.x, 3);
        Assert.False(Game.Shown("PanelMain(Clone)"));
        // 7 + 50 = 57: winning the round paid 50 coins into MyMoney.
        Assert.Equal(57, PlayerPrefs.GetInt("MyMoney"));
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
        // BtnWin is expected to appear on its own within 5 seconds, with no click on BtnStart.
        Assert.True(Game.WaitFor(() => Game.Shown("BtnWin"), 5));
        Game.Click("BtnWin");
        // After BtnWin one character has died and the other has won; the states are sorted by enum
        // value before comparing, so the check does not depend on which character is which, and it
        // relies on die sorting before win.
        Assert.Equal(new[] { PlayerStatic.die, PlayerStatic.win }, Game.Players().Select(p => p.GetStatic()).OrderBy(s => s));
        Game.Wait(2.6f);
        // The win panel follows 2.6 seconds later.
        Assert.True(Game.Shown("PanelWin(Clone)"));
    }
}

public class FailureTests
{
    /// <summary>
    /// Key at x -3 and nail N1 at x -1 lie along a path from -4 to 4, so the leader collects the
    /// key before it reaches the nail, where these tests expect it to die.
    /// </summary>
    static void NailMap() => Game.Start(() =>
    {
        var map = new TestMap(1).Path(-4, 0, 4);
        map.Character("Leader", new Vector3(-4.5f, 0, 0));
        map.Add("PickUp/Key", new Vector3(-3, 0, 0), typeof(SavePickObj)).GetComponent<SavePickObj>().State = PickUpState.Key;
        map.Add("Nail/N1", new Vector3(-1, 0.1f, 0));
    });

    [Fact]
    public void DeathOpensFailureScreenAndAdRevivesAtFurthestPoint()
    {
        NailMap();
        Game.Click("BtnStart");
        Assert.True(Game.WaitFor(() => Game.Players()[0].GetStatic() == PlayerStatic.die, 3));
        // The failure panel is still hidden 0.9 seconds after death and shown 1.1 seconds after
        // it, so it opens within that 0.2 second window.
        Game.Wait(0.9f);
        Assert.False(Game.Shown("PanelFailure(Clone)"));
        Game.Wait(0.2f);
        Assert.True(Game.Shown("PanelFailure(Clone)"));

        // Game.Start cleared WELVABEX_ADS, so the SDK stub reports the ad ready and calls back
        // with a reward inside the click, and the revive is visible at once without running
        // frames.
        Game.Click("BtnResurgence");
        Assert.False(Game.Shown("PanelFailure(Clone)"));
        Assert.True(Game.Shown("BtnStop"));
        var leader = Game.Players()[0];
        Assert.Equal(PlayerStatic.normal, leader.GetStatic());
        // Revived near x 4, the path's last point, not near the nail at -1 where it died.
        Assert.InRange(leader.GetPlayerPos().x, 3.9f, 4.3f);
    }

    [Fact]
    public void RestartTakesBackTheRoundsKeysAndReloadsTheLevel()
    {
        NailMap();
        // Without a BtnStart click the leader still walks into the nail; the failure panel is
        // expected within 5 seconds, with the key from x -3 counted.
        Assert.True(Game.WaitFor(() => Game.Shown("PanelFailure(Clone)"), 5));
        Assert.Equal(1, UIManager.Instance.GetKey());
        // Restart takes back the key got this round, shows BtnStart on a fresh main panel, gives
        // back a living leader and puts the Key object back in the scene.
        Game.Click("Restart");
        Assert.Equal(0, UIManager.Instance.GetKey());
        Assert.True(Game.Shown("PanelMain(Clone)/BtnStart"));
        Assert.NotEqual(PlayerStatic.die, Game.Players()[0].GetStatic());
        Assert.NotNull(GameObject.Find("Key"));
    }

    [Fact]
    public void PauseStopsTimeUntilBackAndRestartReloadsIntoARound()
    {
        // No set-up callback: the test runs on whatever level the host loads by default.
        Game.Start();
        Game.Click("BtnStart");
        Game.Click("BtnStop");
        Assert.True(Game.Shown("PanelStop(Clone)"));
        // While paused Time.timeScale is 0; BtnBack closes the panel and returns it to 1.
        Assert.Equal(0, Time.timeScale);
        Game.Click("BtnBack");
        Assert.False(Game.Shown("PanelStop(Clone)"));
        Assert.Equal(1, Time.timeScale);

        Game.Click("BtnStop");
        // Restart from the pause panel puts the scale back to 1 and goes straight into a round:
        // BtnStop is shown and BtnStart is not.
        Game.Click("BtnRestart");
        Assert.Equal(1, Time.timeScale);
        Assert.True(Game.Shown("BtnStop"));
        Assert.False(Game.Shown("BtnStart"));
    }
}

public class HazardTests
{
    /// <summary>
    /// Lays a path through the given x points and puts the leader half a unit before the first;
    /// each test then adds its own hazard.
    /// </summary>
    static TestMap Walk(params float[] path)
    {
        var map = new TestMap(1).Path(path);
        map.Character("Leader", new Vector3(path[0] - 0.5f, 0, 0));
        return map;
    }

    /// <summary>
    /// Looked up by name on each use, so it follows the current scene; WaterPoint is the leader's
    /// child that the water and fan checks take.
    /// </summary>
    static Transform Leader => GameObject.Find("Leader").transform;
    static Transform WaterPoint => Leader.Find("WaterPoint");

    [Fact]
    public void BombIsPickedUpAndBlowsUpBlocksNearIt()
    {
        Game.Start(() =>
        {
            var map = Walk(-4, 0, 4);
            // The bomb lies at x -2 just below the path, ahead of the block at -1 whose m_Range is
            // 3.
            map.Add("Bomb/B1", new Vector3(-2, -0.25f, 0), typeof(Rigidbody2D), typeof(CircleCollider2D));
            map.Add("Bomb/B1/bomb", Vector3.zero, typeof(MeshRenderer));
            map.Add("Break/Block", new Vector3(-1, 0, 0), typeof(SaveBreak)).GetComponent<SaveBreak>().m_Range = 3;
            map.Add("Break/Block/Piece/Cube", Vector3.zero, typeof(MeshRenderer));
        });
        // The leader is expected to take the bomb within 3 seconds; 1.3 seconds on, the bomb is
        // gone and the block's Piece has a Rigidbody2D, and after 1.1 seconds more the block
        // itself is removed.
        Assert.True(Game.WaitFor(() => Game.Players()[0].GetStatic() == PlayerStatic.TakeBomb, 3));
        Game.Wait(1.3f);
        Assert.Null(GameObject.Find("B1"));
        Assert.NotNull(GameObject.Find("Piece").GetComponent<Rigidbody2D>());
        Game.Wait(1.1f);
        Assert.Null(GameObject.Find("Block"));
    }

    [Fact]
    public void DoorTakesTheCharacterToItsTargetPoint()
    {
        Game.Start(() =>
        {
            var map = Walk(-4, 0, 4, 8);
            // Door at x -2 with a TargetPoint child given (8, 1, 0).
            map.Add("Door/D1", new Vector3(-2, 0, 0));
            map.Add("Door/D1/TargetPoint", new Vector3(8, 1, 0));
        });
        Assert.True(Game.WaitFor(() => Game.Players()[0].GetStatic() == PlayerStatic.Door, 3));
        Game.Wait(0.2f);
        // 0.2 seconds into the door state the leader is shrunk below 0.9 on x; it must be back to
        // full scale once it reaches the target.
        Assert.True(Leader.localScale.x < 0.9f);
        Assert.True(Game.WaitFor(() => Game.Players()[0].GetStatic() == PlayerStatic.normal, 1));
        // (6, 1, 0) is the door's x of -2 plus the target's 8, with y 1, so the child's position
        // is treated as relative to the door.
        Assert.Equal(new Vector3(6, 1, 0), Leader.position);
        Assert.Equal(Vector3.one, Leader.localScale);
    }

    [Fact]
    public void LadderClimbEndsAtItsTop()
    {
        Game.Start(() =>
        {
            var map = Walk(-4, 0, 4);
            map.Add("Ladder/L1", new Vector3(-2, 0, 0));
            // End is given (0, 3, 0) under the ladder at x -2, so the top is (-2, 3, 0).
            map.Add("Ladder/L1/End", new Vector3(0, 3, 0));
            map.Add("Ladder/L1/Model/Rung", Vector3.zero, typeof(MeshRenderer));
        });
        Assert.True(Game.WaitFor(() => Game.Players()[0].GetStatic() == PlayerStatic.ladder, 3));
        Game.Wait(0.5f);
        // Half a second into the climb the leader is between 1.2 and 1.8, around half of the 3
        // unit climb.
        Assert.InRange(Leader.position.y, 1.2f, 1.8f);
        Assert.True(Game.WaitFor(() => Game.Players()[0].GetStatic() == PlayerStatic.normal, 1));
        Assert.Equal(new Vector3(-2, 3, 0), Leader.position);
    }

    [Fact]
    public void GuardAndCharacterFightUntilOneFalls()
    {
        Game.Start(() => Guard(Walk(-4, 0, 4)));
        // Fighting is expected within 3 seconds; 0.6 seconds in, the camera's field of view reads
        // 60.
        Assert.True(Game.WaitFor(() => Game.Players()[0].GetStatic() == PlayerStatic.fighing, 3));
        Game.Wait(0.6f);
        Assert.Equal(60, Camera.main.fieldOfView, 0);
        Game.Wait(3.4f);
        // With the leader alone the guard wins: after 4 seconds of fighting the leader is dead and
        // the guard's slider holds 20, a value the stub Slider keeps unclamped.
        Assert.Equal(PlayerStatic.die, Game.Players()[0].GetStatic());
        Assert.Equal(20f, GameObject.Find("P1").transform.Find("Canvas/Slider").GetComponent<UnityEngine.UI.Slider>().value);

        // The sleeper falls first; the leader then finishes the guard while it cannot swing.
        Game.Start(() => Guard(Walk(-4, 0, 4)).Character("Sleeper", new Vector3(-2.8f, 0, 0)));
        Assert.True(Game.WaitFor(() => Game.Player("Sleeper").GetStatic() == PlayerStatic.die, 5));
        Game.Wait(2.5f);
        Assert.Equal("siwang", GameObject.Find("P1").transform.Find("js_Skin").GetComponent<Animator>().currentState);
    }

    /// <summary>
    /// Guard P1 at x -1 on the walk, with an Animator on js_Skin and a Text and a Slider under its
    /// Canvas.
    /// </summary>
    static TestMap Guard(TestMap map)
    {
        map.Add("Police/P1", new Vector3(-1, 0, 0));
        map.Add("Police/P1/js_Skin", Vector3.zero, typeof(Animator));
        map.Add("Police/P1/Canvas/Text", Vector3.zero, typeof(UnityEngine.UI.Text));
        map.Add("Police/P1/Canvas/Slider", Vector3.zero, typeof(UnityEngine.UI.Slider));
        return map;
    }

    // Water, fans and flappers react to trigger messages and the laser to a 2D ray, which the
    // engine stand-in does not raise: these tests call the game's own check that they would call.
    [Fact]
    public void WaterMakesTheCharacterSwimUpward()
    {
        // Registered so Assert.Same can tell that the loop channel holds exactly this clip.
        var swim = new AudioClip();
        Game.Start(() =>
        {
            Walk(-4, 0, 4).Add("Water/W1/waterUp", Vector3.zero);
            Resources.Register("Audio/swim", swim);
        });
        Game.Wait(0.5f);
        // The height is sampled after half a second and compared with the height half a second
        // after the leader enters the water.
        float y = Leader.position.y;
        // Reports the leader's WaterPoint as entering water, as the trigger would.
        MainManager.Instance.WaterPosCheck(WaterPoint, true);
        Game.Wait(0.5f);
        Assert.True(Leader.position.y > y + 0.2f);
        // Swimming plays its clip on the looping channel, not on a one-shot one.
        Assert.Same(swim, MainManager.Instance.Com.m_auFrontLoop.clip);
        Assert.True(MainManager.Instance.Com.m_auFrontLoop.isPlaying);
    }

    [Fact]
    public void FanLiftsTheCharacterItReaches()
    {
        Game.Start(() => Walk(-4, 0, 4).Add("Fan/F1/Range", Vector3.zero, typeof(SaveFan)));
        Game.Wait(0.5f);
        float y = Leader.position.y;
        // Reports the leader as reached by the fan; 0.3 seconds later it must be more than 0.2
        // higher.
        MainManager.Instance.FanPosCheck(WaterPoint, Leader, true, 20);
        Game.Wait(0.3f);
        Assert.True(Leader.position.y > y + 0.2f);
        // Leaving the fan, passed no transform and false, must clear the character's m_IsFly flag,
        // read by reflection.
        MainManager.Instance.FanPosCheck(WaterPoint, null, false, 20);
        Assert.False(Game.Field<bool>(Game.Players()[0], "m_IsFly"));
    }

    [Fact]
    public void FlapperFloatsInWater()
    {
        Game.Start(() =>
        {
            var map = Walk(-4, 0, 4);
            // The board sits at x 10, off the walk, with a Rigidbody2D; its WaterPoint child
            // carries SaveFlapper and is reported as in water.
            map.Add("Flapper/B1", new Vector3(10, 0, 0), typeof(Rigidbody2D));
            map.Add("Flapper/B1/WaterPoint", Vector3.zero, typeof(SaveFlapper));
        });
        var board = GameObject.Find("B1").transform;
        MainManager.Instance.WaterPosCheck(board.Find("WaterPoint"), true);
        Game.Wait(0.5f);
        Assert.True(board.position.y > 0.2f);
    }

    [Fact]
    public void LaserSwingsAndKillsWhatItHits()
    {
        Game.Start(() =>
        {
            var map = Walk(-4, 0, 4);
            // Swing limits of -30 and 30 degrees at speed 5, with the beam ending one unit along
            // StartPos.
            var laser = map.Add("Laser/L1", new Vector3(10, 0, 0), typeof(SaveLaser)).GetComponent<SaveLaser>();
            laser.minAngle = -30;
            laser.maxAngle = 30;
            laser.speed = 5;
            map.Add("Laser/L1/StartPos/Line/EndPos", new Vector3(1, 0, 0));
        });
        Game.Wait(0.85f);
        // Up to 30 degrees and back below 0, read as 331..359.
        Assert.InRange(GameObject.Find("StartPos").transform.rotation.eulerAngles.z, 331f, 359f);
        // With a single character, Last() is the leader, which the hit must leave dead.
        MainManager.Instance.AttackPlayer(Leader, 100);
        Assert.Equal(PlayerStatic.die, Game.Players().Last().GetStatic());
    }

    [Fact]
    public void FaceShowsAboveTheCharacterForTwoSeconds()
    {
        var happy = new Texture2D(2, 2);
        Game.Start(() =>
        {
            // Leader at x 1, before a path from 5 to 9.
            var map = new TestMap(1).Path(5, 9);
            map.Character("Leader", new Vector3(1, 0, 0));
            Resources.Register("Face/happy", happy);
        });
        Assert.False(Game.Shown("PanelMain(Clone)/Face"));
        // ShowFace puts a Face under the main panel, near the panel's origin, with the registered
        // happy texture on its Expression RawImage.
        UIManager.Instance.ShowFace(Game.Players()[0], Face.happy);
        Assert.True(Game.Shown("PanelMain(Clone)/Face"));
        Assert.Same(happy, Game.Find("Face/Expression").GetComponent<UnityEngine.UI.RawImage>().texture);
        Assert.True(Game.Find("PanelMain(Clone)/Face").transform.localPosition.magnitude < 1);
        // Still shown at 1.9 seconds and gone at 2.1, so the face hides about 2 seconds after it
        // appears.
        Game.Wait(1.9f);
        Assert.True(Game.Shown("PanelMain(Clone)/Face"));
        Game.Wait(0.2f);
        Assert.False(Game.Shown("PanelMain(Clone)/Face"));
    }
}
