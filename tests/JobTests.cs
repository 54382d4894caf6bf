/*
 * Drives the game through its text commands and checks one behaviour of a scene per test. Every
 * test begins with Load, which registers the scenes, loads one and sends a button release. Do then
 * passes commands to Program.Do, and a test fails on the first command that reports failure. The
 * helpers find objects through Engine.All, move penguins by setting their positions directly, and
 * read private state such as the Active flag or the effect list through Engine.Get. Times add up
 * from the load, so a check made after several waits sees their sum.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine's state is shared, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// One test a job of ../shared/jobs.md and the rules it rests on, run on the example's scenes and
// commands. The level: penguins 0-2 in a row at y 0 (0 holds the ice), 3-5 at y -3; slab at (-1, 3)
// for two opening door 1 at (2, 3); terminal A (1, -5) linked to B (4.4, -5) opening door 2;
// a barrel from (4, 0) to (8, 0); Fire at (-8, 3); the goal at (8, 4).
public class JobTests
{
    /// <summary>
    /// Sending "up" right after the load makes every test start with the button released, whatever
    /// the test before it left held.
    /// </summary>
    static void Load(string scene)
    {
        Scenes.Register();
        Engine.Load(scene);
        Program.Do("up");
    }

    /// <summary>
    /// ForEach stops at the first command whose result fails the assertion, so the commands after
    /// it never run.
    /// </summary>
    static void Do(params string[] commands) => commands.ToList().ForEach(c => Assert.True(Program.Do(c)));
    /// <summary>
    /// Takes the first instance Engine.All lists; a scene with none makes the index fail rather
    /// than give null.
    /// </summary>
    static T One<T>() => Engine.All<T>()[0];
    /// <summary>
    /// Looks the penguin up by its name, "Penguin 0" to "Penguin 5", so First throws once that
    /// object is gone; the dying-penguin test keeps its own reference for that reason.
    /// </summary>
    static EntityBehaviour Penguin(int i) => Engine.All<EntityBehaviour>().First(e => e.gameObject.name == "Penguin " + i);
    /// <summary>
    /// Teleports the penguin with z left at 0; movement, contacts and pushes are then left to the
    /// next wait.
    /// </summary>
    static void Put(int i, float x, float y) => Penguin(i).transform.position = new Vector3(x, y);
    static bool Walking(EntityBehaviour e) => e.ConnexionBehaviour.mAnimator.GetBool("Walking");
    static bool Active(ActivableBehaviour a) => Engine.Get<bool>(a, "Active");
    /// <summary>
    /// Reads the FXManager's private Content list and returns the current instance for that effect
    /// type; the instance can be replaced, as the effects test shows.
    /// </summary>
    static GameObject Effect(Component c, FXENUM type) => Engine.Get<List<FXData>>(c.GetComponent<FXManager>(), "Content").First(d => d.Type == type).Instance;
    static GameManagerBehaviour Manager => GameManagerBehaviour.GetInstance();

    [Fact]
    public void TitleSpawnsPenguinsThatLeaveThenShowsTheSecondPanelAndAClickLoadsSelectLevel()
    {
        Load("TitleScreen");
        // At 1.1 s one PingouinLoL has spawned; at 3.6 s, after the next wait, there are two and
        // the second panel is showing.
        Do("wait 1.1");
        Assert.Single(Engine.All<PingouinLoL>());
        Assert.False(One<TitleScreenManager>().TitleScreen2.activeSelf);
        Do("wait 2.5");
        Assert.Equal(2, Engine.All<PingouinLoL>().Count);
        Assert.True(One<TitleScreenManager>().TitleScreen2.activeSelf);
        Do("down");
        Assert.Equal("SelectLevel", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void HoldingTintsThePenguinsInsideTheCircleAndReleasePicksOnlyThem()
    {
        Load("Level");
        // The cursor sits on the upper row at y 0, so after the 0.45 s hold only penguins 0 to 2
        // lie inside the circle.
        Do("move -4.8 0", "down", "wait 0.45");
        for (int i = 0; i < 6; i++)
        {
            // A tint shows as a red channel below 0.6; untinted penguins keep a higher red.
            Assert.Equal(i < 3, Penguin(i).spriteRenderer.color.r < 0.6f);
            Assert.Equal(i < 3, Effect(Penguin(i), FXENUM.SELECTION_ENTITY).activeSelf);
        }
        // Releasing picks the tinted three, and moving the cursor to y 2 makes them walk until
        // they are above y 1.
        Do("up", "move -4.8 2", "wait 0.5");
        for (int i = 0; i < 6; i++)
        {
            Assert.Equal(i < 3, Penguin(i).transform.position.y > 1);
        }
        Assert.False(MouseController.GetInstance().GetComponent<AudioSource>().isPlaying);
        // Held past the animation, the circle picks no farther than its full size.
        Do("down", "up", "move -4.8 -3", "down", "wait 1.5", "up", "move -4.8 -6", "wait 0.5");
        for (int i = 0; i < 6; i++)
        {
            Assert.Equal(i < 3, Penguin(i).transform.position.y > 1);
        }
    }

    [Fact]
    public void PickedPenguinsWalkFacingTheCursorAndASecondClickDropsThem()
    {
        Load("Level");
        // The cursor at x -9 is to the left of the group, so a walking penguin faces left, which
        // shows as flipX.
        Do("move -4.8 -1.5", "down", "wait 0.5", "up", "move -9 -1.5", "wait 0.3");
        Assert.True(MouseController.GetInstance().GetComponent<AudioSource>().isPlaying);
        EntityBehaviour p = Penguin(2);
        Assert.True(Walking(p) && p.spriteRenderer.flipX && p.GetComponent<AudioSource>().isPlaying);
        // A second click drops the group; after 2 s the penguin has stopped and its footstep sound
        // is off.
        Do("down", "up", "wait 2");
        Assert.False(Walking(p) || p.GetComponent<AudioSource>().isPlaying);
        Vector3 rest = p.transform.position;
        // Moving the cursor now must leave the dropped penguin within 0.05 of where it stopped.
        Do("move 0 0", "wait 0.5");
        Assert.True(Vector3.Distance(rest, p.transform.position) < 0.05f);
    }

    [Fact]
    public void TheIcePassesAlongTheChainInOrderAndAfterDieNobodyHoldsIt()
    {
        Load("Level");
        ObjectBehaviour ice = ObjectBehaviour.GetInstance();
        // At 1.1 s the ice has moved from penguin 0 to penguin 1, and both animator flags for the
        // throw are set.
        Do("wait 1.1");
        Assert.Equal(Penguin(1).ConnexionBehaviour, ice.HolderEntity);
        Assert.True(Penguin(0).ConnexionBehaviour.mAnimator.GetBool("ThrowIce") && Penguin(1).ConnexionBehaviour.mAnimator.GetBool("ReceivedIce"));
        Do("wait 1");
        Assert.Equal(Penguin(2).ConnexionBehaviour, ice.HolderEntity);
        // At 2.1 s penguin 2 holds the ice, and the ice sits exactly at that penguin's object
        // anchor.
        Assert.Equal(Penguin(2).ConnexionBehaviour.ObjectPosition.position, ice.transform.position);
        ice.Die();
        // The second Die must not throw or undo the first.
        ice.Die();
        Do("wait 1");
        Assert.DoesNotContain(Engine.All<ConnexionBehaviour>(), c => c.HasObject());
        Assert.False(ice.gameObject.activeSelf);
    }

    [Fact]
    public void TheSlabShowsItsCountAndThresholdAndHoldsItsDoorOpenFromTheThresholdOnly()
    {
        Load("Level");
        SlabBehaviour slab = One<SlabBehaviour>();
        // One penguin on the slab at (-1, 3) shows a count of 1 against a threshold of 2 and
        // leaves the slab and its door off.
        Put(3, -1.5f, 3);
        Do("wait 0.3");
        Assert.Equal(("1", "2"), (slab.infoCounterPinguin.text, slab.totalCounterPinguin.text));
        Assert.False(Active(slab) || Active(slab.ElemToActivate[0]));
        Put(4, -0.5f, 3);
        Do("wait 0.3");
        Assert.True(Active(slab) && Active(slab.ElemToActivate[0]));
        // Taking the second penguin off again drops the count to 1, so both switch off: the door
        // stays open only while the threshold is met.
        Put(4, -0.5f, 0);
        Do("wait 0.3");
        Assert.False(Active(slab) || Active(slab.ElemToActivate[0]));
    }

    [Fact]
    public void AClosedDoorBlocksAndAnOpenOneLetsPenguinsThrough()
    {
        Load("Level");
        DoorBehaviour door = One<DoorBehaviour>();
        // Placed 0.2 inside the closed door at x 2, the penguin is pushed out beyond x 2.79 within
        // 0.1 s.
        Put(3, 2.2f, 3);
        Do("wait 0.1");
        Assert.True(Penguin(3).transform.position.x > 2.79f);
        door.Activate();
        // Activate takes effect at once, with no wait: the open flag, the sound, the collider
        // turned off, the effect and the first object shown while active.
        Assert.True(door.GetComponentInChildren<Animator>().GetBool("open") && door.GetComponent<AudioSource>().isPlaying && !door.GetComponent<BoxCollider2D>().enabled);
        Assert.True(Effect(door, FXENUM.DOOR_ACTIVATED).activeSelf && Engine.Get<GameObject[]>(door, "ObjectWhenActive")[0].activeSelf);
        Put(3, 2.2f, 3);
        Do("wait 0.1");
        // With the collider off, the penguin keeps x 2.2 to three decimal places.
        Assert.Equal(2.2, Penguin(3).transform.position.x, 3);
        door.Desactivate();
        Do("wait 0.1");
        Assert.False(door.GetComponentInChildren<Animator>().GetBool("open"));
        // After Desactivate the collider pushes the penguin out again.
        Assert.True(Penguin(3).transform.position.x > 2.79f);
    }

    [Fact]
    public void TheCircuitRunsOnlyThroughTouchingPenguinsFreesThemWhenBrokenAndKillsTheIceOfAHolder()
    {
        Load("Level");
        // The second terminal in the list is the linked one that the checks watch.
        TerminalBehaviour linked = Engine.All<TerminalBehaviour>()[1];
        // Penguin 4 alone at (3.2, -5) gives no circuit, so nobody is electrocuted and the linked
        // terminal stays off.
        Put(4, 3.2f, -5);
        Do("wait 0.1");
        Assert.False(Penguin(4).ConnexionBehaviour.IsElectrocuted || Active(linked));
        // Penguin 3 at (2, -5) closes the chain from terminal A through penguin 4, so both
        // penguins carry the current and the linked terminal opens the second door.
        Put(3, 2, -5);
        Do("wait 0.1");
        Assert.True(Penguin(3).ConnexionBehaviour.IsElectrocuted && Penguin(4).ConnexionBehaviour.IsElectrocuted);
        Assert.True(Effect(Penguin(3), FXENUM.ELECTROCUTION_ENTITY).activeSelf && Penguin(3).ConnexionBehaviour.GetComponent<AudioSource>().isPlaying);
        Assert.True(Active(linked) && Active(Engine.All<DoorBehaviour>()[1]));
        // Moving penguin 4 away breaks the chain and frees it, while penguin 3 stays electrocuted.
        Put(4, 3.2f, -8);
        Do("wait 0.1");
        Assert.False(Penguin(4).ConnexionBehaviour.IsElectrocuted);
        Assert.True(Penguin(3).ConnexionBehaviour.IsElectrocuted);
        // Only 0.3 s have passed since the load, before the 1.1 s pass seen in the ice test, so
        // penguin 0 still holds the ice; touching the circuit kills the ice and ends the game.
        Put(0, 1, -4);
        Do("wait 0.1");
        Assert.Null(ObjectBehaviour.GetInstance().HolderEntity);
        Assert.True(Manager.CanvasGameOver.activeSelf);
    }

    [Fact]
    public void TheBarrelRollsSpinningAndKillsWhomItHitsEndingTheRoundWithTheHolderAndAStaticOneStays()
    {
        Load("Level");
        BarrelBehavior barrel = One<BarrelBehavior>();
        Put(3, 6, 0.8f);
        Put(0, 7.5f, 0.8f);
        Do("wait 1");
        // Starting from x 4, the barrel is near x 6 after 1 s; the negative z angle shows its
        // sprite spinning as it rolls.
        Assert.InRange(barrel.transform.position.x, 5.9f, 6.2f);
        Assert.True(barrel.GetComponentInChildren<SpriteRenderer>().transform.rotation.eulerAngles.z < 0);
        // By 1 s the barrel has reached penguin 3 at x 6 but not penguin 0 at x 7.5, so the round
        // is not yet over.
        Assert.True(Penguin(3).Dead && !Penguin(0).Dead && !Manager.CanvasGameOver.activeSelf);
        Do("wait 1");
        // Penguin 0 holds the ice, so its death at 2 s clears the holder and shows the game-over
        // canvas.
        Assert.True(Penguin(0).Dead && Manager.CanvasGameOver.activeSelf);
        Assert.Null(ObjectBehaviour.GetInstance().HolderEntity);
        // A static barrel must keep exactly the same position through the next half second.
        barrel.IsStatic = true;
        Vector3 place = barrel.transform.position;
        Do("wait 0.5");
        Assert.Equal(place, barrel.transform.position);
    }

    [Fact]
    public void TheIceDiesInFireAndWinsAtTheGoal()
    {
        Load("Level");
        // Penguin 0 still holds the ice, so moving it onto the fire loses the round; the second
        // Load resets the scene before the goal check.
        Put(0, -8, 3);
        Do("wait 0.1");
        Assert.Null(ObjectBehaviour.GetInstance().HolderEntity);
        Assert.True(Manager.CanvasGameOver.activeSelf && !Manager.CanvasWin.activeSelf);
        Load("Level");
        Put(0, 8, 4);
        Do("wait 0.1");
        Assert.True(Manager.CanvasWin.activeSelf && !Manager.CanvasGameOver.activeSelf);
    }

    [Fact]
    public void DeathsLowerTheCountAndItsTextAndTheRoundsEndsShowTheirCanvasAndDropTheGroup()
    {
        Load("Level");
        Penguin(5).Die();
        Do("wait 0.1");
        // The count and its text drop from 6 to 5 after one death.
        Assert.Equal(5, Manager.CountPinguins());
        Assert.Equal("5", One<UpdateCounterPinguins>().counter.text);
        // A group is picked and sent walking before GameOver, to show that the group is dropped
        // and stops walking.
        Do("move -4.8 0", "down", "wait 0.5", "up", "move 0 0", "wait 0.2");
        Manager.GameOver();
        Do("wait 1.5");
        Assert.True(Manager.CanvasGameOver.activeSelf && !MouseController.GetInstance().EnableControl);
        Assert.False(Walking(Penguin(1)));
        // Win still shows its canvas after GameOver has already run.
        Manager.Win();
        Assert.True(Manager.CanvasWin.activeSelf);
    }

    [Fact]
    public void ADyingPenguinSoundsFadesLeavesTheGroupIsRemovedAfterThreeSecondsAndEitherSoundPlays()
    {
        Load("Level");
        Do("move -4.8 0", "down", "wait 0.5", "up");
        EntityBehaviour p = Penguin(1);
        p.Die();
        // Die removes the penguin from the carried group at once, before any wait.
        Assert.DoesNotContain(p, Engine.Get<List<EntityBehaviour>>(MouseController.GetInstance(), "EntitiesCarried"));
        Assert.True(p.GetComponent<AudioSource>().isPlaying && Effect(p, FXENUM.DEATH_ENTITY).activeSelf && !p.GetComponent<CircleCollider2D>().enabled);
        Do("wait 0.5");
        // After 0.5 s the fade has brought alpha to exactly 0.
        Assert.Equal(0, p.spriteRenderer.color.a);
        Do("wait 2.6");
        // At 3.1 s the object has been removed, and the reference the test kept now tests as
        // false.
        Assert.False(p);
        HashSet<string> sounds = new HashSet<string>();
        // Five loads of six penguins give 30 deaths, and the clip names seen over all of them must
        // number exactly two.
        for (int i = 0; i < 5; i++)
        {
            Load("Level");
            foreach (EntityBehaviour e in Engine.All<EntityBehaviour>())
            {
                e.Die();
                sounds.Add(e.GetComponent<AudioSource>().clip.name);
            }
        }
        Assert.Equal(2, sounds.Count);
    }

    [Fact]
    public void RestartReloadsTheLevelAndHidesTheGameOverCanvas()
    {
        Load("Level");
        EntityBehaviour before = Penguin(0);
        Manager.GameOver();
        Do("restart");
        // Restart replaces the old penguins with six new ones and undoes the game-over state.
        Assert.False(before);
        Assert.Equal(6, Engine.All<EntityBehaviour>().Count);
        Assert.False(Manager.CanvasGameOver.activeSelf);
        Assert.True(MouseController.GetInstance().EnableControl);
    }

    [Fact]
    public void EffectsShowForTheirLifeTimeStopOnDemandAndDebugStartsTheFirstAgain()
    {
        Load("Level");
        FXManager fx = Penguin(0).GetComponent<FXManager>();
        fx.StartFX(FXENUM.DEATH_ENTITY);
        fx.StartFX(FXENUM.SELECTION_ENTITY);
        // After 1.1 s the death effect has ended on its own, while the selection effect is still
        // showing.
        Do("wait 1.1");
        Assert.False(Effect(fx, FXENUM.DEATH_ENTITY).activeSelf);
        Assert.True(Effect(fx, FXENUM.SELECTION_ENTITY).activeSelf);
        fx.StopFX(FXENUM.SELECTION_ENTITY);
        // The stopped instance is kept so that Debug can be shown to put a new, active one in its
        // place.
        GameObject first = Effect(fx, FXENUM.SELECTION_ENTITY);
        Assert.False(first.activeSelf);
        fx.Debug();
        Assert.True(Effect(fx, FXENUM.SELECTION_ENTITY).activeSelf && Effect(fx, FXENUM.SELECTION_ENTITY) != first);
    }

    [Fact]
    public void LowerSpritesAreDrawnInFront()
    {
        Load("Level");
        // Penguin 3 at y -3 must have a higher sorting order than penguin 0 at y 0.
        Assert.True(Penguin(3).spriteRenderer.sortingOrder > Penguin(0).spriteRenderer.sortingOrder);
    }

    [Fact]
    public void TheGoalTurnsBySpeedDegreesASecond()
    {
        Load("Level");
        Transform goal = One<CFX2_AutoRotate>().transform;
        float before = goal.rotation.eulerAngles.y;
        Do("wait 1");
        // The y angle must grow by 40 in one second, to two decimal places.
        Assert.Equal(40, goal.rotation.eulerAngles.y - before, 2);
    }
}
