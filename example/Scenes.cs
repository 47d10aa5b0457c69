// The four scenes (0 home, 1 race, 2 shop, 3 results), built in code in the engine's place: each
// holds the game's own components, wired as the code reads them. Blank placeholders stand for art
// (sprites, materials, sounds, particles, clips); the scene data below (rank thresholds, prizes,
// colours, skins, maps, jump force) is plain and set here. Prefabs live under an inactive holder
// kept across scene loads.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CompleteProject;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Register hands the four builders to EngineHost. Each builder first calls EnsurePrefabs, then
/// creates its objects and sets the components' fields. The home, race and shop builders finish
/// with Fill, so fields left empty get placeholders while values set earlier stay.
/// </summary>
public static class Scenes
{
    // Scene data.
    static readonly List<int> RankThresholds = new List<int> { 100, 200, 300, 400, 500, 600, 700, 800, 900, 1000, 1100, 1200 };
    /// <summary>
    /// Used by the colour buttons of the race and shop scenes, by Manager's colour list and, at
    /// index 0, by the shop's starting colour. Eight codes make eight buttons, indexed 0 to 7.
    /// </summary>
    static readonly string[] ColorCodes = { "#2873FF", "#FF4B4B", "#FFC83D", "#3DD66B", "#B45CFF", "#FF8A3D", "#3DDCFF", "#FF5CC8" };
    /// <summary>
    /// Parallel to MapWinCosts and to the TileLayout rows by index.
    /// </summary>
    static readonly string[] MapNames = { "icy", "desert", "meadow", "rainbow", "happyglass", "beach" };
    /// <summary>
    /// Wins needed per map: icy 0, desert 1, meadow 2, rainbow 3, happyglass 4. Beach is 0 here;
    /// its cost of 2 is set in EnsurePrefabs as a consecutive-days cost.
    /// </summary>
    static readonly int[] MapWinCosts = { 0, 1, 2, 3, 4, 0 };
    // Ground height and tile spacing of each map, as TerrainCreation lays them; the tiles' tops sit at y 0.
    static readonly float[,] TileLayout = { { -8.23f, 9.5f }, { -8.23f, 9.5f }, { -6.1f, 9.5f }, { 2.81f, 18.89f }, { 2.83f, 18.5f }, { -7f, 5.5f } };
    /// <summary>
    /// Given to both PlayerMov and AI, so the player and the bots jump with one force.
    /// </summary>
    const float JumpForce = 9f;
    // The rotation and end triggers reach from y -50 to 1950. An upward impulse of 60 (a boosted start, a bomb's
    // knock-back) lifts a racer about 180 units, and two of them together about 730, so no racer flies over a trigger.
    const float TriggerHeight = 2000f, TriggerOffsetY = 950f;

    /// <summary>
    /// Once it exists, EnsurePrefabs returns at once, so every prefab below is made a single time
    /// and shared by each scene build.
    /// </summary>
    static GameObject holder;
    /// <summary>
    /// Set only in EnsurePrefabs and reused by every later build.
    /// </summary>
    static GameObject racer, particle, slotPrefab, scorePrefab, reflection, bubble, podium, ramp, boulder, diamond, miniRamp;
    static List<GameObject> skins, tiles, trees, mountains, rotationTriggers;
    /// <summary>
    /// Holds the Image of each shop map entry, in MapNames order.
    /// </summary>
    static List<Image> maps;

    public static void Register()
    {
        // The numbers are scene indexes. Program loads 0 first.
        EngineHost.RegisterScene(0, BuildHome);
        EngineHost.RegisterScene(1, BuildRace);
        EngineHost.RegisterScene(2, BuildShop);
        EngineHost.RegisterScene(3, BuildResults);
    }

    // ---------- helpers ----------

    static GameObject Make(string name, Transform parent, params Type[] components)
    {
        GameObject go = new GameObject(name);
        // A null parent leaves the object at the root. worldPositionStays false keeps the local
        // position, rotation and scale as set.
        if (parent != null) go.transform.SetParent(parent, false);
        foreach (Type type in components) go.AddComponent(type);
        return go;
    }

    static Transform T(GameObject go)
    {
        return go.transform;
    }

    static T Add<T>(string name, Transform parent) where T : Component
    {
        // Creates a child object holding just T and returns that component.
        return Make(name, parent, typeof(T)).GetComponent<T>();
    }

    static GameObject Btn(string handler, Transform parent, UnityAction onClick)
    {
        // The object is named after its handler, so commands find buttons by handler name, as in
        // "click GoToPlay".
        GameObject go = Make(handler, parent, typeof(Image), typeof(Button));
        go.GetComponent<Button>().onClick.AddListener(onClick);
        return go;
    }

    static Sprite Blank(string name)
    {
        // A sprite carrying only a name, which is what "show" prints for an Image.
        return new Sprite { name = name };
    }

    static Color Hex(string code)
    {
        // Parses "#RRGGBB" codes such as those in ColorCodes.
        ColorUtility.TryParseHtmlString(code, out Color color);
        return color;
    }

    static List<Color> Colors(params string[] codes)
    {
        return codes.Select(Hex).ToList();
    }

    static BoxCollider2D Box(GameObject go, string tag, bool trigger, float width, float height, float offsetY = 0)
    {
        go.tag = tag;
        // Reuses a collider that GetComponent finds, so a second call on one object reconfigures
        // that collider instead of adding another.
        BoxCollider2D box = go.GetComponent<BoxCollider2D>() ?? go.AddComponent<BoxCollider2D>();
        box.isTrigger = trigger;
        box.size = new Vector2(width, height);
        // The offset moves the box's centre vertically; size is the full width and height around
        // that centre.
        box.offset = new Vector2(0, offsetY);
        return box;
    }

    /// <summary>
    /// Gives a script's empty scene fields what the scene would: empty lists, "" for strings, and a
    /// blank placeholder (a child object under the parent given, or under the prefab holder for a
    /// "...Prefab" field, or a named blank asset) for each empty reference to an object or an engine
    /// component. Fields named in skip stay as they are.
    /// </summary>
    public static void Fill(Component script, Transform parent, params string[] skip)
    {
        // Only public instance fields are visited. Private fields and properties keep whatever the
        // component set.
        foreach (FieldInfo f in script.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
        {
            Type t = f.FieldType;
            object value = f.GetValue(script);
            // Engine objects count through their bool conversion, so a destroyed reference is
            // refilled like a null one. Value types are never null, so ints, floats, bools and
            // colours are never touched.
            bool present = value is Object o ? (bool)o : value != null;
            // Fields named in skip stay null even when empty.
            if (present || skip.Contains(f.Name)) continue;
            // Order of cases: strings get "", arrays get zero length, List<> gets a new empty
            // list, and a GameObject gets a new child. Components from Component's own assembly
            // get a child object carrying one, except Rigidbody2D and colliders, which stay null.
            // Other engine objects are created directly, and game components stay null.
            if (t == typeof(string)) f.SetValue(script, "");
            else if (t.IsArray) f.SetValue(script, Array.CreateInstance(t.GetElementType(), 0));
            else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(script, Activator.CreateInstance(t));
            else if (t == typeof(GameObject)) f.SetValue(script, Make(f.Name, f.Name.EndsWith("Prefab") ? holder.transform : parent));
            else if (typeof(Component).IsAssignableFrom(t) && t.Assembly == typeof(Component).Assembly
                && t != typeof(Rigidbody2D) && !typeof(Collider2D).IsAssignableFrom(t)) f.SetValue(script, Make(f.Name, parent).AddComponent(t));
            else if (typeof(Object).IsAssignableFrom(t) && !typeof(Component).IsAssignableFrom(t))
            {
                // Needs a public parameterless constructor. The field name becomes the asset's
                // name, so "show" and logs show which field it fills.
                Object asset = (Object)Activator.CreateInstance(t);
                asset.name = f.Name;
                f.SetValue(script, asset);
            }
        }
    }

    // ---------- prefabs ----------

    static void EnsurePrefabs()
    {
        // Uses the holder's bool form, so later loads reuse the same prefab objects.
        if (holder) return;
        holder = new GameObject("Prefabs");
        // Deactivated before anything is parented, so every prefab under it is inactive in the
        // hierarchy.
        holder.SetActive(false);
        // Keeps the holder through scene loads, so prefab fields set in one scene still point at
        // live objects in the next.
        Object.DontDestroyOnLoad(holder);
        Transform h = holder.transform;

        // This single object serves as every particle prefab: both bump fields of the racer and
        // both particle fields of PointLine.
        particle = Make("Particles", h, typeof(ParticleSystem));

        skins = new List<GameObject>();
        // Skin 0 is free (reference 1), skin 1 costs gems, skin 2 costs wins.
        skins.Add(MakeSkin(0, 1, false, false, 0));
        // Arguments are index, reference number, gem cost, win cost and amount: skin 1 costs 300
        // gems, skin 2 costs 3 wins.
        skins.Add(MakeSkin(1, 2, true, false, 300));
        skins.Add(MakeSkin(2, 3, false, true, 3));

        maps = new List<Image>();
        for (int i = 0; i < MapNames.Length; i++)
        {
            GameObject map = Make("Map_" + MapNames[i], h, typeof(Image), typeof(Button), typeof(MapsInShop));
            MapsInShop info = map.GetComponent<MapsInShop>();
            info.name = MapNames[i];
            info.lockImage = Make("Lock", T(map));
            info.tickImage = Make("Tick", T(map));
            // Worked example: icy gets no winning cost and cost 0; desert gets a winning cost of
            // 1; beach gets no winning cost but a consecutive-days cost of 2.
            info.hasWinningCost = MapWinCosts[i] > 0;
            info.hasConsecutiveDaysCost = MapNames[i] == "beach";
            info.cost = MapNames[i] == "beach" ? 2 : MapWinCosts[i];
            maps.Add(map.GetComponent<Image>());
        }

        // Built after particle, so the racer's two bump prefab fields receive it rather than null.
        racer = MakeRacer(h);

        tiles = new List<GameObject>();
        // Six tiles, one per TileLayout row, in MapNames order.
        for (int i = 0; i < 6; i++)
        {
            GameObject tile = Make("Tile" + i, h, typeof(SpriteRenderer));
            // Icy row: width 9.5 + 0.1 = 9.6 and offset 8.23 − 0.5 = 7.73. The 1-high box then
            // spans local y 7.23 to 8.23, and at ground height −8.23 its top lands at 0.
            Box(tile, "ground", false, TileLayout[i, 1] + 0.1f, 1f, -TileLayout[i, 0] - 0.5f);
            tiles.Add(tile);
        }
        trees = Enumerable.Range(0, 7).Select(i => Make("Tree" + i, h, typeof(SpriteRenderer))).ToList();
        // All seven trees share one green.
        foreach (GameObject tree in trees) tree.GetComponent<SpriteRenderer>().color = Hex("#4C9A5A");
        mountains = new List<GameObject>();
        for (int i = 0; i < 2; i++)
        {
            GameObject mountain = Make("Mountain" + i, h, typeof(SpriteRenderer));
            // SnowTop and Shadow become the mountain's children 0 and 1.
            Make("SnowTop", T(mountain), typeof(SpriteRenderer));
            Make("Shadow", T(mountain), typeof(SpriteRenderer));
            mountains.Add(mountain);
        }

        rotationTriggers = new List<GameObject>();
        // Rotations are 10, −10 and 0; forces are 20, 22 and 24; only the middle trigger is
        // flagged aSpecialRotation.
        float[] rotations = { 10, -10, 0 };
        for (int i = 0; i < 3; i++)
        {
            GameObject trigger = Make("RotationTrigger" + i, h, typeof(ChangeCameraTrigger));
            // Same tag and size as EndTrigger in the race scene.
            Box(trigger, "changeCameraTrigger", true, 1, TriggerHeight, TriggerOffsetY);
            ChangeCameraTrigger values = trigger.GetComponent<ChangeCameraTrigger>();
            values.rotation = rotations[i];
            values.force = 20 + i * 2;
            values.aSpecialRotation = i == 1;
            rotationTriggers.Add(trigger);
        }

        slotPrefab = Make("TournamentSlot", h, typeof(Image));
        slotPrefab.tag = "slotTournament";
        // Child order is Colour (holding Crown), NameBox, PointsBox, then SlotGain.
        GameObject colour = Make("Colour", T(slotPrefab), typeof(Image));
        Make("Crown", T(colour), typeof(Image));
        Add<Text>("SlotName", T(Make("NameBox", T(slotPrefab), typeof(Image))));
        Add<Text>("SlotPoints", T(Make("PointsBox", T(slotPrefab), typeof(Image))));
        Add<Text>("SlotGain", T(slotPrefab));

        scorePrefab = Make("ScoreRow", h, typeof(Image));
        // Row children in order: place, name, points, the "you" marker image, then the rank image.
        Add<Text>("RowPlace", T(scorePrefab));
        Add<Text>("RowName", T(scorePrefab));
        Add<Text>("RowPoints", T(scorePrefab));
        Add<Image>("RowYou", T(scorePrefab));
        Add<Image>("RowRank", T(scorePrefab));

        reflection = Make("Reflection", h, typeof(Reflection));
        Make("ReflectionSprite", T(reflection), typeof(SpriteRenderer));

        bubble = Make("BoostBubble", h, typeof(BoostBubble));
        bubble.transform.localPosition = new Vector3(12, 0, 10);
        GameObject bubbleAnim = Make("BubbleAnim", T(Make("BubbleVisual", T(bubble))), typeof(Animation));
        // The bubble trigger is 2 × 2 and tagged "boostBubble". The bomb shares its animated
        // parent and sits 40 units further along x.
        Box(Make("Bubble", T(bubbleAnim), typeof(Animation)), "boostBubble", true, 2, 2);
        GameObject bomb = Make("Bomb", T(bubbleAnim));
        Box(bomb, "bomb", true, 1, 1);
        bomb.transform.localPosition = new Vector3(40, 0, 0);
        // Filled after its children exist. playerThatExplodedTheBomb stays null.
        Fill(bubble.GetComponent<BoostBubble>(), T(bubble), "playerThatExplodedTheBomb");

        podium = Make("Podium", h, typeof(SpriteRenderer));
        Make("Steps", T(podium));
        Make("Lights", T(podium));
        GameObject names = Make("PodiumNames", T(podium));
        for (int i = 1; i <= 3; i++) Add<Text>("PodiumName" + i, T(names));

        ramp = Make("Ramp", h);
        Make("RampSprite", T(ramp), typeof(SpriteRenderer));
        // Each part's x position pairs by index with the tag below: the notice at −40, the start
        // at −3, the perfect trigger at 2, the finish at 6.
        float[] rampParts = { -40, -3, 2, 6 };
        string[] rampTags = { "rampNotice", "startRamp", "perfectTrigger", "finishRamp" };
        for (int i = 0; i < 4; i++)
        {
            GameObject part = Make(rampTags[i], T(ramp));
            // Each part is a 1 × 20 trigger whose name equals its tag.
            Box(part, rampTags[i], true, 1, 20);
            part.transform.localPosition = new Vector3(rampParts[i], 0, 0);
        }

        boulder = Make("Boulder", h, typeof(Rigidbody2D), typeof(Boulder));
        // A solid 1 × 1 collider beside the Rigidbody2D; the rotation speed and the dust particle
        // are set below.
        Box(boulder, "boulder", false, 1, 1);
        Make("BoulderSprite", T(Make("BoulderBody", T(boulder))), typeof(SpriteRenderer));
        Boulder boulderScript = boulder.GetComponent<Boulder>();
        boulderScript.speedOfRotation = 180;
        boulderScript.ps = Add<ParticleSystem>("Dust", T(boulder));

        diamond = Make("Diamond", h, typeof(Animation));
        // A 1 × 1 trigger tagged "diamond", with an Animation.
        Box(diamond, "diamond", true, 1, 1);

        miniRamp = Make("MiniRamp", h);
        // A 1 × 20 trigger tagged "miniramp".
        Box(miniRamp, "miniramp", true, 1, 20);
        Make("MiniRampSprite", T(miniRamp), typeof(SpriteRenderer));
    }

    static GameObject MakeSkin(int index, int reference, bool gemCost, bool winCost, int cost)
    {
        // Relies on holder existing, which holds because only EnsurePrefabs calls this, after
        // creating it.
        Transform h = holder.transform;
        GameObject slot = Make("SkinSlot" + index, h, typeof(Image), typeof(Button), typeof(ShopImage));
        Make("Lock", T(slot), typeof(Image));
        // The Picture image is the only entry in the slot's recolour list. Lock is a sibling that
        // stays out of it.
        slot.GetComponent<ShopImage>().imagesToChangeColorList = new List<Image> { Add<Image>("Picture", T(slot)) };

        // Children by index: 0 body, 1 eyes (trail), 2 white flash, 3 bottom collider, 4 top
        // collider, 5 tail, 6 and 9 sprites, 10 an extra hidden in the shop.
        GameObject skin = Make("Skin" + index, h, typeof(SkinInfo), typeof(SpriteRenderer), typeof(Animation));
        // The Make calls in this order produce the indexes in the comment above: Body 0, Eyes 1,
        // White 2, the two colliders 3 and 4, Tail 5, Scarf 6, Feet 7, Hands 8, Shine 9, Extra 10.
        // Inserting a child earlier shifts them all.
        GameObject body = Make("Body", T(skin), typeof(SpriteRenderer));
        Make("BodyShade", T(body), typeof(SpriteRenderer));
        GameObject eyes = Make("Eyes", T(skin), typeof(EyeMov), typeof(TrailRenderer));
        // Runs before Eye and HappyEye are created, so any empty object field gets its own new
        // child under Eyes. otherPlayer stays null.
        Fill(eyes.GetComponent<EyeMov>(), T(eyes), "otherPlayer");
        GameObject eye = Make("Eye", T(eyes), typeof(SpriteRenderer));
        GameObject happyEye = Make("HappyEye", T(eyes), typeof(SpriteRenderer));
        GameObject white = Make("White", T(skin), typeof(SpriteRenderer), typeof(Animation));
        // The bottom trigger is 0.8 × 0.6, centred 0.9 below. The top trigger is 0.8 × 0.2,
        // centred 0.5 above and untagged.
        Box(Make("BottomCollider", T(skin)), "bottomCollider", true, 0.8f, 0.6f, -0.9f);
        Box(Make("TopCollider", T(skin), typeof(SpriteRenderer)), "Untagged", true, 0.8f, 0.2f, 0.5f);
        GameObject tail = Make("Tail", T(skin), typeof(SpriteRenderer), typeof(Animation));
        Make("Scarf", T(skin), typeof(SpriteRenderer));
        Make("Feet", T(skin));
        Make("Hands", T(skin));
        Make("Shine", T(skin), typeof(SpriteRenderer));
        Make("Extra", T(skin));
        if (winCost)
        {
            // Only the win-cost skin gets a red bumper, and it becomes child 11, after Extra.
            Box(Make("RedBumper", T(skin), typeof(Animation)), "redBumper", true, 0.5f, 0.5f, 0.8f);
        }

        SkinInfo info = skin.GetComponent<SkinInfo>();
        info.shopImageSlot = slot;
        info.hasGemCost = gemCost;
        info.hasWinningCost = winCost;
        info.costOfSkin = cost;
        // Equals index + 1 for the three skins made above.
        info.uniqueReferenceNumberOfSkin = reference;
        // Recolouring touches the skin's own renderer and Body's renderer only.
        info.elementsToChangeColor = new List<SpriteRenderer> { skin.GetComponent<SpriteRenderer>(), body.GetComponent<SpriteRenderer>() };
        info.eye = eye;
        info.happyEye = happyEye;
        info.tail = tail;
        info.white = white;
        return skin;
    }

    static GameObject MakeRacer(Transform h)
    {
        // The skin is put in as child 0 when a racer is made, so these become children 1 to 10.
        GameObject r = Make("Racer", h, typeof(Rigidbody2D), typeof(PlayerMov), typeof(AI));
        // The racer's root takes a solid 1 × 1 box tagged "Player". The ground sensor is a thin
        // 0.9 × 0.3 trigger, 0.4 below.
        Box(r, "Player", false, 1, 1);
        Box(Make("GroundCollider", T(r)), "groundCollider", true, 0.9f, 0.3f, -0.4f);
        GameObject flag = Make("FlagAndName", T(r));
        Add<TextMesh>("RacerName", T(flag));
        Add<SpriteRenderer>("Flag", T(Make("FlagPole", T(flag))));
        Add<ParticleSystem>("BotTrail", T(r));
        Add<ParticleSystem>("PlayerTrail", T(r));
        GameObject score = Make("ScoreText", T(r), typeof(TextMesh), typeof(Animation));
        Make("ScoreOutline", T(score), typeof(TextMesh), typeof(Animation));
        Make("Shadow", T(r));
        Add<ParticleSystem>("BoostParticles", T(r));
        Add<ParticleSystem>("BoostFlames", T(r));
        Add<ParticleSystem>("BoostBurst", T(r));
        // Parts is child 10, the last of the children counted in the comment above. Placeholders
        // that Fill adds go under it, so they never shift indexes 1 to 10.
        Transform parts = T(Make("Parts", T(r)));

        PlayerMov mov = r.GetComponent<PlayerMov>();
        mov.jumpForce = JumpForce;
        mov.scoreText = score;
        mov.flagAndName = flag;
        // The four effect texts hang under Parts, each with a TextMesh and an Animation.
        mov.biggerText = Make("BiggerText", parts, typeof(TextMesh), typeof(Animation));
        mov.gemsText = Make("GemsText", parts, typeof(TextMesh), typeof(Animation));
        mov.perfectText = Make("PerfectText", parts, typeof(TextMesh), typeof(Animation));
        mov.defenseText = Make("DefenseText", parts, typeof(TextMesh), typeof(Animation));
        // Halo goes under the holder, not under Parts, so it is a separate inactive prefab.
        mov.haloPrefab = Make("Halo", h, typeof(SpriteRenderer));
        mov.bumpParticlePrefab = particle;
        mov.smallBumpParticlePrefab = particle;
        mov.squashSoundList = new List<AudioSource> { Add<AudioSource>("SquashSound", parts) };
        // The named fields stay null; every other empty reference gets a placeholder under Parts.
        Fill(mov, parts, "rb", "whiteSprite", "tail", "normalEye", "happyEye", "redBumperObject");
        AI ai = r.GetComponent<AI>();
        ai.jumpForce = JumpForce;
        Fill(ai, parts);
        return r;
    }

    // ---------- scene 0: home ----------

    static void BuildHome()
    {
        EnsurePrefabs();
        // The home scene's only camera, tagged "MainCamera".
        Make("Main Camera", null, typeof(Camera)).tag = "MainCamera";

        // The persistent object: Globals, TestApp, GameCenter and Tournament, with their panels.
        GameObject g = Make("Globals", null, typeof(Globals), typeof(TestApp), typeof(GameCenter), typeof(Tournament));
        Globals globals = g.GetComponent<Globals>();
        // Makes thirteen rank images, Rank1 to Rank13, against twelve thresholds.
        globals.rankImages = Enumerable.Range(1, 13).Select(i => Blank("Rank" + i)).ToList();
        // A copy, so Globals and Home each hold their own list built from the same thresholds.
        globals.rankNumbers = new List<int>(RankThresholds);
        globals.skinsList = skins;
        globals.numberOfSkinList = new List<int> { 0, 0 };
        // Bot skins are drawn with weights 80 and 20; both lists have two entries.
        globals.percentageProbabilityOfSkinInBot = new List<int> { 80, 20 };
        globals.mapImages = maps;
        // Runs after the explicit values, so only fields still empty get placeholders.
        Fill(globals, T(g));

        TestApp test = g.GetComponent<TestApp>();
        test.testPanel = Make("TestPanel", T(g));
        Transform panel = T(test.testPanel);
        Btn("CloseButton", panel, test.CloseButton);
        test.resetButton = Btn("ResetButton", panel, test.ResetButton).GetComponent<Button>();
        // Each group field is set by reflection. Its tab button is named "GoTo" plus the
        // capitalised group, e.g. "backgroundGroup" gives "GoToBackgroundGroup", which is invoked
        // on TestApp by reflection.
        string[] groups = { "backgroundGroup", "noUIGroup", "progressionGroup", "characterGroup", "cameraGroup", "othersGroup", "mapSelectionGroup" };
        foreach (string group in groups)
        {
            typeof(TestApp).GetField(group).SetValue(test, Make(group, panel));
            string tab = "GoTo" + char.ToUpper(group[0]) + group.Substring(1);
            MethodInfo handler = typeof(TestApp).GetMethod(tab);
            // handler is declared inside the loop, so each button's lambda keeps its own method.
            Btn(tab, panel, () => handler.Invoke(test, null));
        }
        test.leaderBoardIsOn = test.progressBarIsOn = test.homeButtonIsOn = test.playerSpriteIsOn = test.botSpritesAreOn = true;
        // Each field sits in the tab its comment in TestApp names; the rest are in "others".
        string[][] tabs =
        {
            new[] { "backgroundGroup", "homeBGColorInput", "ingameBGColorTopInput", "ingameBGColorBottomInput" },
            new[] { "noUIGroup", "showLeaderboardToggle", "showProgressBarToggle", "showHomeButtonToggle" },
            new[] { "progressionGroup", "playerPointsInput" },
            new[] { "characterGroup", "showPlayerSpriteToggle", "showBotSpriteToggle" },
            new[] { "cameraGroup", "xPositionOffsetInput", "yPositionOffsetInput", "startCameraZoomInput" },
            new[] { "mapSelectionGroup", "icyMapToggle", "meadowMapToggle", "desertMapToggle", "rainbowRideToggle", "happyGlassToggle" },
        };
        // Every public InputField or Toggle field of TestApp gets a child under its tab group, so
        // the groups must exist first.
        foreach (FieldInfo f in typeof(TestApp).GetFields().Where(f => f.FieldType == typeof(InputField) || f.FieldType == typeof(Toggle)))
        {
            // The first row containing the field name gives its group in element 0:
            // "playerPointsInput" gives progressionGroup. Names in no row go to othersGroup.
            string tab = tabs.FirstOrDefault(t => t.Contains(f.Name))?[0] ?? "othersGroup";
            GameObject group = (GameObject)typeof(TestApp).GetField(tab).GetValue(test);
            f.SetValue(test, Make(f.Name, T(group)).AddComponent(f.FieldType));
        }
        // Starts the toggles on, matching the flags set true above.
        test.showLeaderboardToggle.isOn = test.showProgressBarToggle.isOn = test.showHomeButtonToggle.isOn = true;
        test.showPlayerSpriteToggle.isOn = test.showBotSpriteToggle.isOn = true;
        Fill(test, T(g), "restorePurchasesButton", "shopButton", "optionsButton", "playButton", "homeTestBG");

        Tournament tournament = g.GetComponent<Tournament>();
        tournament.tournamentUI = Make("TournamentPanel", T(g));
        Transform tp = T(tournament.tournamentUI);
        tournament.playerSlotsGroup = Make("PlayerSlots", tp, typeof(Animation));
        tournament.prizesSlot = Make("Prizes", tp, typeof(Animation));
        // Ten children in this order put the prize Texts at 3, 5, 7 and 9, with icon placeholders
        // at 0, 1, 2, 4, 6 and 8.
        string[] prizeTexts = { "", "", "", "FirstPrize", "", "SecondPrize", "", "ThirdPrize", "", "OtherPrize" };
        foreach (string prize in prizeTexts)
        {
            if (prize == "") Make("PrizeIcon", T(tournament.prizesSlot));
            else Add<Text>(prize, T(tournament.prizesSlot));
        }
        tournament.slotPrefab = slotPrefab;
        tournament.nextRaceButton = Btn("GoToNextRaceButton", tp, tournament.GoToNextRaceButton);
        tournament.finalRaceButton = Btn("GoToFinalRaceButton", tp, tournament.GoToFinalRaceButton);
        tournament.resultsButton = Btn("GoToResultButton", tp, tournament.GoToResultButton);
        tournament.tournamentTitleText = Add<Text>("TournamentTitle", T(g));
        // Prizes by place: 500, 300, 200 and 100 for every other place.
        tournament.firstPositionPrize = 500;
        tournament.secondPositionPrize = 300;
        tournament.ThirdPositionPrize = 200;
        tournament.otherPositionPrize = 100;
        Fill(tournament, tp);

        Make("LocalizationManager", null, typeof(LocalizationManager));
        Make("Purchaser", null, typeof(Purchaser));
        Make("StartupManager", null, typeof(StartupManager));

        GameObject homeObject = Make("Home", null, typeof(Home));
        Home home = homeObject.GetComponent<Home>();
        Transform ui = T(homeObject);
        GameObject play = Btn("GoToPlay", ui, home.GoToPlay);
        GameObject shop = Btn("OpenShop", ui, home.OpenShop);
        GameObject options = Btn("OpenCloseOptions", ui, home.OpenCloseOptions);
        options.AddComponent<Animation>();
        GameObject volume = Btn("VolumeOnOff", ui, home.VolumeOnOff);
        // Vibration, no-ads and restore buttons sit under the options button.
        home.vibrationButton = Btn("VibrationOnOff", T(options), home.VibrationOnOff);
        GameObject noAds = Btn("NoAdsPurchase", T(options), home.NoAdsPurchase);
        home.restorePurchases = Btn("RestorePurchases", T(options), home.RestorePurchases);
        string[] labels = { "play", "shop", "options", "noads", "restore" };
        GameObject[] labelled = { play, shop, options, noAds, home.restorePurchases };
        for (int i = 0; i < labels.Length; i++)
        {
            // Each label carries a Text and a LocalizedText keyed by the matching entry in labels.
            GameObject label = Make(labels[i] + "Label", T(labelled[i]), typeof(Text), typeof(LocalizedText));
            label.GetComponent<LocalizedText>().key = labels[i];
        }
        home.shopButton = shop;
        home.optionsButton = options;
        home.volumeOn = Add<Image>("VolumeOnIcon", T(volume));
        home.volumeOff = Add<Image>("VolumeOffIcon", T(volume));
        home.TestBG = Make("TestBG", ui, typeof(Image));
        home.inputField = Add<InputField>("NameInput", ui);
        home.gemText = Add<Text>("Gems", ui);
        // Two independent copies of the threshold list.
        home.pointsRequiredForLevel = new List<int>(RankThresholds);
        home.infinitePointsList = new List<int>(RankThresholds);
        home.rankPanelStandard = Make("RankPanel", ui);
        home.rankPanelNew = Make("RankPanelNew", ui);
        Transform standard = T(home.rankPanelStandard), level = T(home.rankPanelNew);
        home.progressLineFill = Add<Image>("ProgressFill", standard);
        home.progressLineBG = Add<Image>("ProgressBG", standard);
        home.levelText = Add<Text>("ClassText", standard);
        home.rankImage = Add<Image>("ClassImage", standard);
        home.pointsText = Add<Text>("ClassPoints", standard);
        home.progressLineFillNew = Add<Image>("LevelFill", level);
        home.progressLineBGNew = Add<Image>("LevelBG", level);
        home.levelTextNew = Add<Text>("LevelText", level);
        home.rankImageNew = Add<Image>("LevelImage", level);
        home.pointsTextNew = Add<Text>("LevelPoints", level);
        // The last Fill for Home, after every field above is set.
        Fill(home, ui);
        // These two fields were skipped in Fill(test) and are set only once Home's buttons exist.
        test.playButton = play;
        test.optionsButton = options;
    }

    // ---------- scene 1: race ----------

    static void BuildRace()
    {
        EnsurePrefabs();
        // TerrainCreation comes before Manager, whose Start builds the terrain.
        GameObject terrainObject = Make("TerrainCreation", null, typeof(TerrainCreation));
        TerrainCreation terrain = terrainObject.GetComponent<TerrainCreation>();

        // The main rig is built at the root; its camera is the rig's child.
        GameObject rig = MakeCameraRig("CameraRig", "Main Camera", null);
        Camera mainCamera = rig.GetComponentInChildren<Camera>();
        mainCamera.gameObject.AddComponent<CameraSize>();
        // The mountain layers are children of their own CameraMov rig, apart from the main camera
        // rig.
        GameObject mountainRig = Make("MountainsRig", null, typeof(CameraMov));
        GameObject mountainsFront = Make("MountainsFront", T(mountainRig));
        GameObject mountainsBack = Make("MountainsBack", T(mountainRig));
        GameObject ground = Make("Ground", null);

        terrain.groundParent = ground;
        terrain.groundTiles = tiles;
        terrain.treesPrefabsList = trees;
        terrain.mountainsPrefabsList = mountains;
        terrain.mountainsGroup = mountainsFront;
        terrain.mountainsGroupLayer2 = mountainsBack;
        terrain.mountainGroupParent = mountainRig;
        terrain.colorsOfMainFloorList = Colors("#E8F4FF", "#F2D9A0", "#E0B878", "#B9E0A5", "#9CCB86", "#FFFFFF");
        terrain.rampsColorsList = Colors("#9AD0FF", "#E8B060", "#7CC46B", "#FF7FBF", "#9FE0FF", "#FFD27F");
        terrain.boulderColorsList = Colors("#8A8A8A", "#C08AFF");
        terrain.IcySkyColorListTop = Colors("#6EC6FF", "#9AD8FF");
        terrain.IcySkyColorListBottom = Colors("#DDF3FF", "#F0FAFF");
        terrain.desertSkyColorListTop = Colors("#FFB86E");
        terrain.desertSkyColorListBottom = Colors("#FFE8C0");
        terrain.meadowSkyColorListTop = Colors("#7FD0FF");
        terrain.meadowSkyColorListBottom = Colors("#D8F5C8");
        terrain.rainbowSkyColorListTop = Colors("#302060");
        terrain.rainbowSkyColorListBottom = Colors("#8050C0");
        terrain.topOfMountainsList = new List<Sprite> { Blank("SnowTop1"), Blank("SnowTop2") };
        terrain.mountainShadowList = Enumerable.Range(0, 6).Select(i => Blank("Shadow" + i)).ToList();
        terrain.bgMaterialsList = new List<Material> { new Material { name = "BeachBackground" } };
        terrain.bgImagePanel = Make("BackgroundImage", T(terrainObject), typeof(MeshRenderer));
        // Each floor is set by reflection on the field of that name and made as a SpriteRenderer
        // child of Ground.
        foreach (string floor in new[] { "mainFloorBottom", "mainFloorMiddle", "mainFloorTop", "lowFloor", "mountainsFloor" })
        {
            typeof(TerrainCreation).GetField(floor).SetValue(terrain, Make(floor, T(ground), typeof(SpriteRenderer)));
        }
        // The star group and its star go under the holder, so they stay inactive prefabs.
        GameObject stars = Make("StarGroup", holder.transform, typeof(StarGroup));
        StarGroup starGroup = stars.GetComponent<StarGroup>();
        starGroup.startPrrefab = Make("Star", holder.transform, typeof(SpriteRenderer));
        Make("StarTwinkle", T(starGroup.startPrrefab), typeof(Animation));
        // Forty stars, sizes 0.1 to 0.4, spread over a width of 300 and heights 2 to 12.
        starGroup.numberOfStars = 40;
        starGroup.minSize = 0.1f;
        starGroup.maxSize = 0.4f;
        starGroup.maxWidth = 300f;
        starGroup.minHeight = 2f;
        starGroup.maxHeight = 12f;
        terrain.starGroup = stars;
        GameObject obstacles = Make("GlassObstacles", holder.transform, typeof(ObstaclesCreation));
        obstacles.GetComponent<ObstaclesCreation>().obstaclesPrefabList = new List<GameObject> { Make("Glass", holder.transform, typeof(SpriteRenderer)) };
        terrain.createObstaclesPrefabs = obstacles;
        // Runs after every explicit terrain field is set.
        Fill(terrain, T(terrainObject));

        GameObject managerObject = Make("Manager", null, typeof(Manager), typeof(Names));
        Manager manager = managerObject.GetComponent<Manager>();
        GameObject eventsObject = Make("RaceEvents", null, typeof(RaceEvents));
        GameObject versusObject = Make("OneVsOne", null, typeof(OneVsOne));
        GameObject selectionObject = Make("CharacterSelection", null, typeof(CharacterSelection));

        manager.groundParent = ground;
        manager.changeRotationTriggers = rotationTriggers;
        manager.endTrigger = Make("EndTrigger", holder.transform, typeof(ChangeCameraTrigger));
        // The end trigger has the same size and tag as the rotation triggers, with finishRace set
        // and force 25.
        Box(manager.endTrigger, "changeCameraTrigger", true, 1, TriggerHeight, TriggerOffsetY);
        manager.endTrigger.GetComponent<ChangeCameraTrigger>().finishRace = true;
        manager.endTrigger.GetComponent<ChangeCameraTrigger>().force = 25;
        GameObject pointLine = Make("PointLine", holder.transform, typeof(SpriteRenderer), typeof(Animation), typeof(PointLine));
        Box(pointLine, "Untagged", true, 1, 30);
        pointLine.GetComponent<PointLine>().pointLineBreakParticle = particle;
        pointLine.GetComponent<PointLine>().lineParticlesPrefab = particle;
        Fill(pointLine.GetComponent<PointLine>(), T(pointLine));
        manager.pointLinePrefab = pointLine;
        manager.playerPrefab = racer;
        manager.scorePrefab = scorePrefab;
        manager.reflectionPrefab = reflection;
        manager.bubblePrefab = bubble;
        manager.podiumPrefab = podium;
        manager.rampPrefab = ramp;
        manager.boulderPrefab = boulder;
        manager.diamondPrefab = diamond;
        manager.miniRampPrefab = miniRamp;
        // The marker, like the other race prefabs here, lives under the holder.
        manager.circlePositionPrefab = Make("PositionMarker", holder.transform, typeof(Image), typeof(CirclePosition));
        GameObject encourage = Make("EncourageText", holder.transform);
        Make("EncourageWords", T(encourage), typeof(TextMesh), typeof(Animation));
        manager.encourageTextPrefab = encourage;
        manager.colorsList = Colors(ColorCodes);
        manager.topColorSky = Colors("#6EC6FF");
        manager.bottomColorSky = Colors("#DDF3FF");
        // Eleven flag placeholders, Flag0 to Flag10.
        manager.flagsList = Enumerable.Range(0, 11).Select(i => Blank("Flag" + i)).ToList();
        manager.mountainsGroup = mountainsFront;
        manager.mountainsGroupLayer2 = mountainsBack;
        foreach (string confetti in new[] { "confettiGold", "confettiSilver", "confettiBronze" })
        {
            // Each confetti field is set by reflection to a ParticleSystem child of Manager.
            typeof(Manager).GetField(confetti).SetValue(manager, Make(confetti, T(managerObject), typeof(ParticleSystem)));
        }

        // The race's UI.
        Transform canvas = T(Make("RaceCanvas", null));
        manager.preGameUI = Make("PreGameUI", canvas);
        Transform pre = T(manager.preGameUI);
        // The start button is not stored; only the boost button is kept on Manager.
        Btn("StartTheRace", pre, manager.StartTheRace);
        manager.boostButton = Btn("StartTheRaceWithBoost", pre, manager.StartTheRaceWithBoost);
        manager.IngameUI = Make("IngameUI", canvas);
        manager.countdownText = Add<Text>("Countdown", T(manager.IngameUI));
        manager.progressBarParent = Make("ProgressBar", T(manager.IngameUI));
        manager.shortProgressBar = Make("ShortProgressBar", T(manager.progressBarParent));
        manager.progressLine = Add<Image>("ProgressLine", T(manager.shortProgressBar));
        manager.longProgressBar = Make("LongProgressBar", T(manager.progressBarParent));
        manager.scoreboardUI = Make("ScoreboardUI", canvas);
        manager.scoreboardParent = Make("Scoreboard", T(manager.scoreboardUI));
        manager.homeButton = Btn("GoToHome", canvas, manager.GoToHome);
        manager.aftergameUI = Make("AftergameUI", canvas);
        Btn("Restart", T(manager.aftergameUI), manager.Restart);
        manager.finishGameUI = Make("FinishGameUI", canvas);
        Transform finish = T(manager.finishGameUI);
        manager.trophyImage = Add<Image>("Trophy", finish);
        manager.finalDiamondsText = Add<Text>("FinalDiamonds", finish);
        manager.globalRankPointsText = Add<Text>("RankPoints", finish);
        manager.rankProgressBarImage = Add<Image>("RankProgress", finish);
        manager.rankImage = Add<Image>("RankImage", finish);
        manager.levelText = Add<Text>("ClassText", finish);
        manager.levelNumberText = Add<Text>("LevelNumber", finish);
        manager.newRankPanel = Make("NewRankPanel", finish);
        manager.rankImageBefore = Add<Image>("RankBefore", T(manager.newRankPanel));
        manager.rankImageAfter = Add<Image>("RankAfter", T(manager.newRankPanel));
        manager.newSkinUnlockedPanel = Make("NewSkinUnlockedPanel", canvas);
        manager.charactrSelectedButton = Make("CharacterSelectedButton", canvas);

        // Split screen: two rigs whose cameras are tagged "MainCamera" too.
        OneVsOne versus = versusObject.GetComponent<OneVsOne>();
        versus.oneVsOne = Make("SplitScreen", null);
        GameObject topRig = MakeCameraRig("TopCameraRig", "TopCamera", T(versus.oneVsOne));
        GameObject bottomRig = MakeCameraRig("BottomCameraRig", "BottomCamera", T(versus.oneVsOne));
        versus.normalCamera = rig;
        versus.camerasList = new List<GameObject> { topRig, bottomRig };
        versus.countdownText = Make("SplitCountdown", T(versus.oneVsOne), typeof(Text));
        // Both Manager and OneVsOne hold the same long progress bar object.
        versus.longProgressBar = manager.longProgressBar;
        versus.rampWarningSignalsList = new List<GameObject> { Make("TopRampSign", T(versus.oneVsOne)), Make("BottomRampSign", T(versus.oneVsOne)) };
        // Both mode buttons sit on the pre-game UI; their Image components are stored.
        versus.onePlayerButton = Btn("SelectOnePlayerMode", pre, versus.SelectOnePlayerMode).GetComponent<Image>();
        versus.twoPlayersButton = Btn("SelectTwoPlayersMode", pre, versus.SelectTwoPlayersMode).GetComponent<Image>();
        Fill(versus, T(versusObject));

        RaceEvents events = eventsObject.GetComponent<RaceEvents>();
        events.speedOfCameraRotation = 10;
        // Camera order is main, top, then bottom.
        events.camerasList = new List<Camera> { mainCamera, topRig.GetComponentInChildren<Camera>(), bottomRig.GetComponentInChildren<Camera>() };
        Fill(events, T(eventsObject));

        // The character panel: skins, colours and maps.
        CharacterSelection selection = selectionObject.GetComponent<CharacterSelection>();
        selection.openSelectionPanelButton = Btn("OpenPanel", pre, selection.OpenPanel);
        // Stored on Manager but wired to CharacterSelection's handler.
        manager.mapButton = Btn("OpenMapPanel", pre, selection.OpenMapPanel);
        selection.characterSelectionPanel = Make("CharacterSelectionPanel", canvas, typeof(Animation));
        manager.characterSelectionPanel = selection.characterSelectionPanel;
        Transform sp = T(selection.characterSelectionPanel);
        Btn("ClosePanel", sp, selection.ClosePanel);
        selection.skinSection = Make("SkinSection", sp);
        selection.characterGridParent = Make("SkinGrid", T(selection.skinSection));
        selection.mapSection = Make("MapSection", sp);
        selection.mapGridParent = Make("MapGrid", T(selection.mapSection));
        selection.selectMapButton = Btn("RefreshSceneWithNewMap", T(selection.mapSection), selection.RefreshSceneWithNewMap);
        selection.colorPaletteGroup = MakeColorButtons(sp, selection.SelectANewColor);
        selection.bottomPriceText = Add<Text>("PriceText", sp);
        // currentSelectedShopImage stays null.
        Fill(selection, sp, "currentSelectedShopImage");

        // Filled last, after every field set above; mainPlayer stays null.
        Fill(manager, T(managerObject), "mainPlayer");
    }

    static GameObject MakeCameraRig(string rigName, string cameraName, Transform parent)
    {
        GameObject rig = Make(rigName, parent, typeof(CameraMov));
        // Every rig follows on y, and its camera is tagged "MainCamera".
        rig.GetComponent<CameraMov>().moveOnY = true;
        GameObject camera = Make(cameraName, T(rig), typeof(Camera), typeof(Animation));
        camera.tag = "MainCamera";
        return rig;
    }

    static GameObject MakeColorButtons(Transform parent, UnityAction handler)
    {
        GameObject group = Make("ColorButtons", parent);
        for (int i = 0; i < ColorCodes.Length; i++)
        {
            // All eight buttons share the name and the handler. Only ShopCOlorIndex tells them
            // apart, so "click SelectANewColor 3" picks by search order.
            GameObject button = Btn("SelectANewColor", T(group), handler);
            button.GetComponent<Image>().color = Hex(ColorCodes[i]);
            button.AddComponent<ShopCOlorIndex>().indexOfColor = i;
        }
        return group;
    }

    // ---------- scene 2: shop ----------

    static void BuildShop()
    {
        EnsurePrefabs();
        Make("Main Camera", null, typeof(Camera)).tag = "MainCamera";
        GameObject shopObject = Make("ShopManager", null, typeof(ShopManager));
        ShopManager shop = shopObject.GetComponent<ShopManager>();
        Transform ui = T(shopObject);
        shop.playerPrefab = racer;
        // The shop starts on the first colour code.
        shop.actualColor = Hex(ColorCodes[0]);
        shop.playButton = Btn("GoToPlay", ui, shop.GoToPlay);
        shop.buyButton = Btn("BuyButton", ui, shop.BuyButton);
        Btn("GoToHome", ui, shop.GoToHome);
        shop.skinButton = Btn("OpenSkinPanel", ui, shop.OpenSkinPanel);
        shop.mapsButton = Btn("OpenMapsPanel", ui, shop.OpenMapsPanel);
        shop.skinPanel = Make("SkinPanel", ui);
        shop.gridParent = Make("SkinGrid", T(shop.skinPanel));
        shop.mapsPanel = Make("MapsPanel", ui);
        shop.mapsGridParent = Make("MapsGrid", T(shop.mapsPanel));
        shop.colorButtonsGroup = MakeColorButtons(ui, shop.SelectANewColor);
        shop.costText = Add<Text>("Cost", ui);
        shop.amountOfMoneyText = Add<Text>("Gems", ui);
        shop.winsText = Add<Text>("Wins", ui);
        // Filled after every explicit field.
        Fill(shop, ui);
    }

    // ---------- scene 3: results ----------

    static void BuildResults()
    {
        EnsurePrefabs();
        Make("Main Camera", null, typeof(Camera)).tag = "MainCamera";
        GameObject resultsObject = Make("Results", null, typeof(Results));
        Results results = resultsObject.GetComponent<Results>();
        Transform ui = T(resultsObject);
        // The first-place racer stands still: the code only calls into it.
        GameObject first = Object.Instantiate(racer);
        first.GetComponent<PlayerMov>().enabled = false;
        first.GetComponent<AI>().enabled = false;
        first.GetComponent<Rigidbody2D>().isKinematic = true;
        results.firstPlacePlayer = first;
        results.positionNumberText = Add<Text>("Position", ui);
        results.gemsObtainedText = Add<Text>("GemsObtained", ui);
        results.colorPanel = Make("ColorPanel", ui, typeof(SpriteRenderer));
        results.colorPanel.GetComponent<SpriteRenderer>().color = Hex("#FF6F6F");
        results.nameText = Make("WinnerName", ui, typeof(TextMesh));
        // The results scene sets its fields directly and runs no Fill.
        Btn("Continue", ui, results.Continue);
        Btn("GoToHome", ui, results.GoToHome);
    }
}
