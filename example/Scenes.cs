/*
 * Each builder creates a scene's objects in code. Engine.Load runs it after destroying the
 * previous scene's objects and sends Awake only afterwards, so every field set here, by assignment
 * or by Engine.Set on a private field, is in place before the scripts wake. Make, Zone, Door,
 * Terminal, Penguin and Fx build the shapes that repeat. Objects passed to Engine.Prefab leave the
 * frame loop, so only copies made from them take part.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

// The scenes, built in code as Unity's scene files would hold them. Art and sound are blank
// placeholders: plain objects, empty clips, and FX prefabs that are empty objects.
public static class Scenes
{
    /// <summary>
    /// Program's load command accepts only these names, so they must match the keys given to
    /// Engine.Register below.
    /// </summary>
    public static readonly string[] Names = { "TitleScreen", "SelectLevel", "Level" };

    public static void Register()
    {
        Engine.Register("TitleScreen", Title);
        // SelectLevel builds nothing, so loading it leaves an empty scene.
        Engine.Register("SelectLevel", () => { });
        Engine.Register("Level", Level);
    }

    static GameObject Make(string name, float x, float y, Transform parent = null, string tag = "Untagged")
    {
        GameObject g = new GameObject(name) { tag = tag };
        // The parent is set before localPosition, so x and y count from the parent. With no parent
        // they are world coordinates.
        g.transform.parent = parent;
        g.transform.localPosition = new Vector3(x, y);
        return g;
    }

    static AudioClip Clip(string name) => new AudioClip { name = name };

    static void Title()
    {
        new GameObject("Camera").AddComponent<Camera>();
        // Engine.Prefab takes the penguin out of the loop before PingouinLoL is added. The
        // template therefore neither runs nor counts in Print's penguin total.
        GameObject pingouin = Engine.Prefab(Make("Pingouin", 0, 0));
        pingouin.AddComponent<PingouinLoL>().Timer = 2.5f;
        TitleScreenManager title = Make("TitleScreenManager", 0, 0).AddComponent<TitleScreenManager>();
        title.Timer = 3;
        title.spawnTime = 1;
        title.Pingouin = pingouin;
        title.spawnPoint = new[] { Make("Spawn 1", -5, -2).transform, Make("Spawn 2", 0, -3).transform, Make("Spawn 3", 5, -2).transform };
        title.TitleScreen2 = Make("TitleScreen2", 0, 0);
        title.TitleScreen2.SetActive(false);
    }

    // Six penguins in two rows (the ice held by the first), a slab opening door 1, an active terminal
    // linked to a second one that opens door 2, a barrel, a Fire zone and a spinning goal.
    static void Level()
    {
        new GameObject("Camera").AddComponent<Camera>();
        MouseController mouse = Make("Mouse", 0, 0).AddComponent<MouseController>();
        mouse.gameObject.AddComponent<AudioSource>();
        mouse.CircleRange = 4;
        mouse.TimeAnimation = 0.5f;
        mouse.PreviewColor = new Color(0.5f, 0.8f, 1);
        // Penguin puts each body on layer 8, so a mask of 1 << 8 lets CircleCastAll pick penguin
        // bodies only.
        mouse.LayerToSelect = 1 << 8;
        GameObject circle = Make("Circle", 0, 0);
        Engine.Set(mouse, "CircleTransform", circle.transform);
        Engine.Set(mouse, "CircleSprite", Make("Circle Sprite", 0, 0, circle.transform).AddComponent<SpriteRenderer>());
        Engine.Set(mouse, "DragSound", Clip("Drag"));

        // x is -6 + (i % 3) * 1.2, and i < 3 picks the upper row. For example, Penguin 4 sits at
        // (-4.8, -3). Neighbours in a row are 1.2 apart, and the rows are 3 apart.
        List<ConnexionBehaviour> pinguins = Enumerable.Range(0, 6).Select(i => Penguin("Penguin " + i, -6 + i % 3 * 1.2f, i < 3 ? 0 : -3)).ToList();
        GameObject ice = Zone("Ice", 0, 0, 0.6f);
        ice.AddComponent<FireBehavior>();
        // The ice starts with Penguin 0. Its ObjectBehaviour then keeps it at the holder's
        // ObjectPosition.
        ice.AddComponent<ObjectBehaviour>().HolderEntity = pinguins[0];

        GameObject plate = Zone("Slab", -1, 3, 2);
        Fx(plate, (FXENUM.SLAB_ACTIVATED, 1), (FXENUM.SLAB_DESACTIVATED, 1));
        SlabBehaviour slab = plate.AddComponent<SlabBehaviour>();
        slab.infoCounterPinguin = Make("Count", 0, 0, plate.transform).AddComponent<Text>();
        slab.totalCounterPinguin = Make("Threshold", 0, 0, plate.transform).AddComponent<Text>();
        slab.ElemToActivate.Add(Door("Door 1", 2, 3));
        Engine.Set(slab, "NumberEntityToActivate", 2);

        TerminalBehaviour a = Terminal("Terminal A", 1, -5), b = Terminal("Terminal B", 4.4f, -5);
        // Only Terminal A starts active and is linked to B. Only B has Door 2 in its
        // ElemToActivate.
        Engine.Set(a, "Active", true);
        Engine.Set(a, "LinkedTerminal", b);
        Engine.Set(b, "ElemToActivate", new List<ActivableBehaviour> { Door("Door 2", 6, -5) });

        GameObject barrel = Make("Barrel", 4, 0);
        // The barrel is solid and has no Rigidbody2D, so the physics step never pushes it. Penguin
        // bodies that overlap it are pushed out instead.
        barrel.AddComponent<CircleCollider2D>();
        Make("Barrel Sprite", 0, 0, barrel.transform).AddComponent<SpriteRenderer>();
        BarrelBehavior roll = barrel.AddComponent<BarrelBehavior>();
        roll.PointA = Make("Point A", 4, 0).transform;
        roll.PointB = Make("Point B", 8, 0).transform;

        // The Fire zone has no script; it is only its tag and its trigger collider.
        Zone("Fire", -8, 3, 2);
        Zone("WinningCollision", 8, 4, 2).AddComponent<CFX2_AutoRotate>();

        GameManagerBehaviour manager = Make("GameManager", 0, 0).AddComponent<GameManagerBehaviour>();
        manager.Pinguins = pinguins;
        manager.CanvasWin = Make("Canvas Win", 0, 0);
        manager.CanvasWin.SetActive(false);
        manager.CanvasGameOver = Make("Canvas GameOver", 0, 0);
        manager.CanvasGameOver.SetActive(false);
        // The button sits under the hidden game-over canvas, so it does not run while that canvas
        // is hidden. Program's restart command still finds it through Engine.All.
        Make("Restart", 0, 0, manager.CanvasGameOver.transform).AddComponent<RestartButton>().CanvasGameOver = manager.CanvasGameOver;
        GameObject counter = Make("Counter", 0, 5);
        counter.AddComponent<UpdateCounterPinguins>().counter = counter.AddComponent<Text>();
    }

    // A penguin: the clickable body, a child that reaches its neighbours and holds the ice, a sprite.
    static ConnexionBehaviour Penguin(string name, float x, float y)
    {
        // The body has layer 8 and a Rigidbody2D, so mouse casts find it and the physics step
        // pushes it out of solid colliders.
        GameObject body = Make(name, x, y, null, "EntityOnClick");
        body.layer = 8;
        body.AddComponent<Rigidbody2D>();
        body.AddComponent<CircleCollider2D>();
        body.AddComponent<AudioSource>();
        Fx(body, (FXENUM.SELECTION_ENTITY, 0), (FXENUM.ELECTROCUTION_ENTITY, 0), (FXENUM.DEATH_ENTITY, 1));
        EntityBehaviour entity = body.AddComponent<EntityBehaviour>();
        Engine.Set(entity, "DyingSound", new[] { Clip("Dying 1"), Clip("Dying 2") });
        Engine.Set(entity, "Walking", new[] { Clip("Walking 1"), Clip("Walking 2") });

        GameObject reach = Make("Connexion", 0, 0, body.transform, "Entity");
        // Physics2D never pairs colliders under the same root, so this trigger meets only other
        // penguins. A neighbour's body 1.2 away overlaps it (1.2 - 0.8 - 0.5 = -0.1). A body one
        // row away does not (3 - 1.3 > 0).
        CircleCollider2D trigger = reach.AddComponent<CircleCollider2D>();
        trigger.radius = 0.8f;
        trigger.isTrigger = true;
        reach.AddComponent<AudioSource>().clip = Clip("Electrocuted");
        ConnexionBehaviour connexion = reach.AddComponent<ConnexionBehaviour>();
        connexion.ObjectPosition = Make("ObjectPosition", 0, 0.6f, reach.transform).transform;

        GameObject sprite = Make("Sprite", 0, 0, body.transform);
        entity.spriteRenderer = sprite.AddComponent<SpriteRenderer>();
        sprite.AddComponent<LayerOrderBehaviour>();
        connexion.mAnimator = sprite.AddComponent<Animator>();
        Engine.Set(entity, "mAnimator", connexion.mAnimator);
        connexion.Entity = entity;
        // The two scripts refer to each other and share the sprite's Animator, which Print reads
        // for Walking.
        entity.ConnexionBehaviour = connexion;
        return connexion;
    }

    static GameObject Zone(string tag, float x, float y, float size)
    {
        // A zone's name and tag are the same. Its square trigger is size wide and centred at (x,
        // y).
        GameObject g = Make(tag, x, y, null, tag);
        BoxCollider2D box = g.AddComponent<BoxCollider2D>();
        box.size = new Vector2(size, size);
        box.isTrigger = true;
        return g;
    }

    static DoorBehaviour Door(string name, float x, float y)
    {
        GameObject g = Make(name, x, y);
        // A solid 0.6 by 3 box with no Rigidbody2D, so penguins are pushed out of it while it
        // stays put.
        g.AddComponent<BoxCollider2D>().size = new Vector2(0.6f, 3);
        g.AddComponent<AudioSource>();
        Fx(g, (FXENUM.DOOR_ACTIVATED, 1), (FXENUM.DOOR_DESACTIVATED, 1));
        GameObject sprite = Make(name + " Sprite", 0, 0, g.transform);
        sprite.AddComponent<SpriteRenderer>();
        sprite.AddComponent<Animator>();
        DoorBehaviour door = g.AddComponent<DoorBehaviour>();
        Engine.Set(door, "ObjectWhenActive", new[] { Make(name + " Open", 0, 0, g.transform) });
        return door;
    }

    static TerminalBehaviour Terminal(string name, float x, float y)
    {
        GameObject g = Make(name, x, y, null, "Terminal");
        g.AddComponent<CircleCollider2D>();
        g.AddComponent<AudioSource>();
        Fx(g, (FXENUM.TERMINAL_ACTIVATED, 1));
        return g.AddComponent<TerminalBehaviour>();
    }

    /// <summary>
    /// Each effect gets an empty prefab, named after its FXENUM value and taken out of the loop,
    /// and the FXManager gets the resulting list as its Content.
    /// </summary>
    static void Fx(GameObject g, params (FXENUM type, float lifeTime)[] effects) =>
        Engine.Set(g.AddComponent<FXManager>(), "Content", effects.Select(e => new FXData { Prefab = Engine.Prefab(new GameObject(e.type.ToString())), Type = e.type, LifeTime = e.lifeTime }).ToList());
}
