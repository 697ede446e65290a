/*
 * Every helper goes through GO, which makes a named object, parents it if asked, copies the
 * parent's layer, places it in world coordinates and sets its active flag; C, Text, Img, Btn,
 * Block and CG then add components to it. Objects that poolers copy are built as parentless roots
 * and passed through P before their pooler is made, because Pool reads the prefab's name. Build
 * wires everything in one pass: camera and canvas first, since CG falls back to the static canvas,
 * then the screens, the world, the managers and finally the hero list. Sprites and clips carry
 * only names, and the session's report prints those names.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Builds the scene "main" in code: every object and inspector value the scripts read, in the
/// order they wake. Art is blank named sprites.
/// </summary>
static class MainScene
{
    /// <summary>
    /// CG uses this parent when none is given. Build sets it before its first CG call and replaces
    /// it on each Build, so groups always go under the canvas of the current build.
    /// </summary>
    static Transform canvas;

    /// <summary>
    /// The object is parented before its position is set, so x and y are world coordinates, not
    /// offsets: a child given (0, 0) lands at the world origin wherever its parent is. z is always
    /// 0.
    /// </summary>
    static GameObject GO(string name, Transform parent = null, float x = 0, float y = 0, bool active = true)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
        {
            go.transform.parent = parent;
            // A child starts on its parent's layer, so everything made under the canvas is on
            // "UI". Wall overwrites this layer afterwards.
            go.layer = parent.gameObject.layer;
        }
        go.transform.position = new Vector3(x, y, 0);
        // The active flag is set last, after parent and position. A child made under an inactive
        // object is inactive in the hierarchy even when its own flag is true.
        go.SetActive(active);
        return go;
    }

    static T C<T>(string name, Transform parent = null, float x = 0, float y = 0) where T : Component
    {
        return GO(name, parent, x, y).AddComponent<T>();
    }

    // A root object taken out of the scene, to be copied.
    static GameObject P(GameObject go)
    {
        Engine.MakePrefab(go);
        return go;
    }

    /// <summary>
    /// The sprite has a name and no image data; only the name tells sprites apart in the session's
    /// report.
    /// </summary>
    static Sprite Sp(string name)
    {
        return new Sprite { name = name };
    }

    /// <summary>
    /// Frames are numbered from 0: Sps("coin", 4) gives coin0, coin1, coin2 and coin3.
    /// </summary>
    static Sprite[] Sps(string name, int n)
    {
        Sprite[] s = new Sprite[n];
        for (int i = 0; i < n; i++) s[i] = Sp(name + i);
        return s;
    }

    static TextMeshProUGUI Text(string name, Transform parent)
    {
        return C<TextMeshProUGUI>(name, parent);
    }

    static Button Btn(string name, Transform parent)
    {
        // The Image sits on the same object as the Button. That is how the selection screens reach
        // it later with GetComponent<Image>(), and how Show finds the button behind an image.
        GameObject go = GO(name, parent);
        go.AddComponent<Image>();
        return go.AddComponent<Button>();
    }

    static Image Img(string name, Transform parent)
    {
        return C<Image>(name, parent);
    }

    // An image that UI raycasts find: screen position and size in pixels.
    static Image Block(string name, Transform parent, float x, float y, float w, float h, bool active = true)
    {
        GameObject go = GO(name, parent, x, y, active);
        go.AddComponent<RectTransform>().sizeDelta = new Vector2(w, h);
        return go.AddComponent<Image>();
    }

    /// <summary>
    /// A new group is hidden unless shown is set: alpha 0, not interactable and not blocking
    /// raycasts. The session's Seen treats any alpha below 1 as hidden, so nothing under a hidden
    /// group is reported. With no parent given, the group goes under canvas, which must already be
    /// set.
    /// </summary>
    static CanvasGroup CG(string name, bool shown = false, Transform parent = null)
    {
        CanvasGroup cg = C<CanvasGroup>(name, parent ?? canvas);
        cg.alpha = shown ? 1 : 0;
        cg.interactable = cg.blocksRaycasts = shown;
        return cg;
    }

    static T Pool<T>(string name, Transform parent, GameObject prefab, int amount) where T : PoolerScript
    {
        // The pool takes the prefab's name as pooledObjectName, so the prefab must be named before
        // this call; for monsters that name is "monster" followed by the size's number.
        T pool = C<T>(name, parent);
        pool.pooledObjectName = prefab.name;
        pool.pooledObject = prefab;
        pool.pooledAmount = amount;
        return pool;
    }

    static void Box(GameObject go, float w, float h, bool trigger = false)
    {
        // The box is solid unless trigger is set. Trigger boxes report overlaps without stopping
        // bodies, and the pick-ups are built with them.
        BoxCollider2D box = go.AddComponent<BoxCollider2D>();
        box.size = new Vector2(w, h);
        box.isTrigger = trigger;
    }

    static void Wall(string name, Transform parent, float x, float y, float w, float h, string layer)
    {
        // The layer is set by name after GO has copied the parent's, so walls leave the World's
        // layer. Only the bottom wall gets "bottomWall", which puts it on a different layer from
        // the other three. With boxes centred on their objects, the side walls' inner faces are at
        // x −3.5 and 3.5, and the top and bottom faces are at y 5.5 and −5.5.
        GameObject go = GO(name, parent, x, y);
        go.layer = LayerMask.NameToLayer(layer);
        Box(go, w, h);
    }

    static AnimationEvent Ev(float time, string function, string state = null)
    {
        // state stays null unless given; only the gift box's event passes one, "explode".
        return new AnimationEvent { time = time, functionName = function, state = state };
    }

    static GameObject Monster(MonsterSize size)
    {
        // Each size gets its own prefab. Its object name, and so the pool's object name, comes
        // from the enum's number.
        GameObject go = GO("monster" + (int)size);
        go.layer = LayerMask.NameToLayer("monsters");
        go.AddComponent<SpriteRenderer>();
        // One column wide and as many lines tall as its size; the object sits at its middle.
        Box(go, 0.9f, (int)size - 0.1f);
        MonsterHealth m = go.AddComponent<MonsterHealth>();
        m.monsterSize = size;
        m.midPoint = GO("midPoint", go.transform).transform;
        return P(go);
    }

    static GameObject PickUp(string name, GridItemType type)
    {
        // A pick-up reuses MonsterHealth as a one-cell grid item marked by itemType, with the
        // object itself as its midPoint. Unlike Monster, it returns the object before P, so the
        // caller can add parts first: the coin gets its CoinRotation and only then becomes a
        // prefab, while the cannon pick-up goes straight into P.
        GameObject go = GO(name);
        go.AddComponent<SpriteRenderer>();
        Box(go, 0.5f, 0.5f, true);
        MonsterHealth m = go.AddComponent<MonsterHealth>();
        m.itemType = type;
        m.monsterSize = MonsterSize.size1;
        m.midPoint = go.transform;
        return go;
    }

    static GameObject Power(string name, Transform parent, int animators, float hitTime, float endTime)
    {
        // Each target gets one child Animator with a damage dealer. A hitTime of 0 means no
        // DealDamage event is added, so only the small power's animators carry one, at 0.3. Every
        // animator ends with DisableSelf, at 0.6 for small and medium and at 1 for large, and all
        // start disabled.
        HeroPowerHandler h = C<HeroPowerHandler>(name, parent);
        h.powerAnimators = new Animator[animators];
        for (int i = 0; i < animators; i++)
        {
            Animator a = C<Animator>(name + i, h.transform);
            a.gameObject.AddComponent<HeroPowerDamageDealer>();
            if (hitTime > 0) a.events.Add(Ev(hitTime, "DealDamage"));
            a.events.Add(Ev(endTime, "DisableSelf"));
            a.enabled = false;
            h.powerAnimators[i] = a;
        }
        return h.gameObject;
    }

    static Heroes NewHero(int i, int stars)
    {
        // Only hero 0 starts unlocked, whatever stars says; hero 1 asks for 3. The small power
        // gets three animators and the medium two, the same numbers set in numSmallPowerTargets
        // and numMediumPowerTargetLines. Both heroes share the "heroLock" sprite; their other
        // sprites are numbered by index.
        HeroPowers hp = C<HeroPowers>("heroPowers" + i);
        hp.numSmallPowerTargets = 3;
        hp.numMediumPowerTargetLines = 2;
        hp.smallPowerDelay = hp.mediumPowerDelay = hp.largePowerDelay = 0.1f;
        hp.mediumPowerStartDamageDelay = hp.largePowerStartDamageDelay = 0.3f;
        hp.smallPowerGO = Power("smallPower", hp.transform, 3, 0.3f, 0.6f);
        hp.mediumPowerGO = Power("mediumPower", hp.transform, 2, 0, 0.6f);
        hp.largePowerGO = Power("largePower", hp.transform, 1, 0, 1);
        return new Heroes
        {
            heroPowers = hp, newPosSprite = Sp("newPos" + i), sprite = Sp("hero" + i), lockSprite = Sp("heroLock"),
            unlocked = i == 0, starsRequired = stars, name = Sp("heroName" + i), powerUpMenuSprite = Sp("powers" + i),
            powerUpInfoSprite = Sp("powersInfo" + i), powerSprite1 = Sp("smallPower" + i),
            powerSprite2 = Sp("mediumPower" + i), powerSprite3 = Sp("largePower" + i)
        };
    }

    static Balls NewBall(int i, int stars, string name)
    {
        // A ball starts unlocked only when it asks for 0 stars. With Build's calls, ball 0 is
        // free, ball 1 needs 2, and ball 2, asking −1, starts locked. The trail colour is (1, i/2,
        // 0): i = 0 gives (1, 0, 0), i = 1 gives (1, 0.5, 0) and i = 2 gives (1, 1, 0).
        return new Balls
        {
            nameSprite = Sp(name), starsRequired = stars, unlocked = stars == 0, sprite = Sp("ball" + i),
            lockSprite = Sp("ballLock"), trailColor = new Color(1, i / 2f, 0)
        };
    }

    static T Scroller<T>(Transform parent, Transform container, Transform dots) where T : PageScroller
    {
        // The scroller object is named after its type, such as "HeroScroller". All three scrollers
        // get dot sprites with the same names.
        T s = C<T>(typeof(T).Name, parent);
        s.container = container;
        s.dotContainer = dots;
        s.dotSprite = Sp("dot");
        s.selectedDotSprite = Sp("selectedDot");
        return s;
    }

    internal static void Build()
    {
        // The camera is made first and UI keeps a reference to it. The session later reads
        // Camera.main.rect, which finds this camera through the "MainCamera" tag.
        GameObject camGO = GO("Main Camera");
        camGO.tag = "MainCamera";
        Camera cam = camGO.AddComponent<Camera>();
        camGO.AddComponent<CameraResolution>();

        // UI: the canvas and everything on it
        GameObject cv = GO("Canvas");
        // The layer is set right after GO and before any child exists, so every UI object made
        // below inherits "UI".
        cv.layer = LayerMask.NameToLayer("UI");
        canvas = cv.transform;
        UI ui = cv.AddComponent<UI>();
        ui.canvas = cv.AddComponent<Canvas>();
        ui.mainCamera = cam;
        ui.selectSprite = Sp("select");
        ui.selectedSprite = Sp("selected");
        ui.unlockSprite = Sp("unlock");

        // The same Image is stored on UI and used as the parent of the coin and star counters.
        Image top = ui.topInfoBarImage = Block("topBar", canvas, 540, 1860, 1080, 120);
        ui.coinsText = Text("coins", top.transform);
        ui.starsText = Text("stars", top.transform);

        // Only this group and the powers group are made shown, and the powers group sits inside
        // the hidden in-game group. At first, then, Seen reports only the title screen.
        Transform title = (ui.titleScreenCG = CG("titleScreen", true)).transform;
        ui.bestScoreText = Text("bestScore", title);
        ui.watchAdForGiftButton = Btn("giftButton", title);
        // Off until the gift is available and an ad is loaded
        ui.watchAdForGiftButton.interactable = false;
        // The animator exists but is disabled, so it does not run until something enables it.
        ui.watchAdForGiftButton.gameObject.AddComponent<Animator>().enabled = false;
        ui.giftTimerText = Text("giftTimer", title);
        ui.creditsCG = CG("credits");

        Transform game = (ui.inGameCG = CG("inGame")).transform;
        ui.scoreText = Text("score", game);
        ui.stopButton = Btn("stop", game);
        ui.speedUpButton = Btn("speedUp", game);
        Transform powers = (ui.powersCG = CG("powers", true, game)).transform;
        ui.smallPowerImage = Block("smallPowerButton", powers, 200, 100, 160, 160);
        ui.mediumPowerImage = Block("mediumPowerButton", powers, 540, 100, 160, 160);
        ui.largePowerImage = Block("largePowerButton", powers, 880, 100, 160, 160);
        // powerButtons is indexed small, medium, large, the same order as the three images laid
        // out left to right at x 200, 540 and 880.
        ui.powerButtons = new Button[] { ui.smallPowerImage.gameObject.AddComponent<Button>(),
            ui.mediumPowerImage.gameObject.AddComponent<Button>(), ui.largePowerImage.gameObject.AddComponent<Button>() };
        ui.powerIconAnim = C<Animator>("powerIcon", powers);
        ui.minCoinForPoweIconZoomToStart = 75;

        // Hero's damage bar
        GameObject lower = GO("lowerDamage", game, 0, 0, false);
        // These texts are not stored on UI; they are handed to Hero further down. The lower pair
        // goes under an object that starts inactive.
        TextMeshProUGUI lowerDamage = Text("lowerDamage", lower.transform), lowerBalls = Text("lowerDamageBalls", lower.transform);
        TextMeshProUGUI higherDamage = Text("higherDamage", game), higherBalls = Text("higherDamageBalls", game);
        TextMeshProUGUI barBalls = Text("damageBarBalls", game), barDamage = Text("damageBarDamage", game);
        Image slider = Img("damageBar", game);

        ui.pauseScoreText = Text("pauseScore", (ui.pauseGameCG = CG("pause")).transform);
        Transform cost = (ui.powerCostCG = CG("powerCost")).transform;
        ui.powerCostText = Text("powerCost", cost);
        ui.watchAdForPowerButton = Btn("watchAdForPower", cost);
        ui.adCancelledPopup = CG("adCancelledPopup");
        // A block left inactive. When on, it covers the 1080 × 1920 area the other blocks are laid
        // out in and catches UI raycasts.
        ui.inputDisablerImage = Block("inputDisabler", canvas, 540, 960, 1080, 1920, false);

        // Popups are plain inactive objects, not canvas groups, so Show checks them by name in a
        // list of its own.
        Transform over = (ui.gameOverPopup = GO("gameOverPopup", canvas, 0, 0, false)).transform;
        ui.numberOfCoinsForContinueText = Text("continueCost", over);
        ui.gameOverScreenCurrentCoinsText = Text("gameOverCoins", over);
        ui.gameOverScreenScoreText = Text("gameOverScore", over);
        ui.gameOverScreenBestScoreText = Text("gameOverBestScore", over);
        ui.watchAdForLifeButton = Btn("watchAdForLife", over);
        ui.useCoinsForLifeButton = Btn("useCoinsForLife", over);
        ui.welcomeBackPopup = GO("welcomeBackPopup", canvas, 0, 0, false);
        ui.tutorial = GO("tutorial", canvas, 0, 0, false);

        // Selection screens
        ui.selectionScreenCurrentStarsWrapper = GO("currentStars", canvas, 0, 0, false);
        ui.selectionScreenCurrentStarsText = Text("starsOnSelection", ui.selectionScreenCurrentStarsWrapper.transform);
        // One icon prefab is given to the hero, level and ball screens as their icon prefab; it is
        // a bare Image.
        GameObject icon = GO("icon");
        icon.AddComponent<Image>();
        P(icon);

        Transform hs = (ui.heroSelectCG = CG("heroSelect")).transform;
        ui.heroName = Img("heroName", hs);
        // UI gets the select button's Image; the Button stays reachable through the same object.
        ui.heroSelectedImage = Btn("heroSelectButton", hs).GetComponent<Image>();
        ui.heroPowersImage = Img("heroPowers", hs);
        ui.heroUnlockBG = GO("heroUnlockBG", hs);
        ui.starsRequiredText = Text("heroStarsRequired", ui.heroUnlockBG.transform);
        ui.smallPowerTargetNumberText = Text("smallPowerTargets", hs);
        ui.mediumPowerLinesText = Text("mediumPowerLines", hs);
        ui.heroSelectionContainer = GO("heroIcons", hs).transform;
        ui.heroSelectionDotContainer = GO("heroDots", hs).transform;
        ui.heroSelectionIconPrefab = icon;
        ui.heroPowersInfoImage = Img("heroPowersInfo", (ui.heroPowersInfoCG = CG("heroPowersInfo")).transform);

        Transform ls = (ui.levelSelectCG = CG("levelSelect")).transform;
        ui.levelNameImage = Img("levelName", ls);
        ui.levelSelectedImage = Btn("levelSelectButton", ls).GetComponent<Image>();
        ui.levelUnlockBG = GO("levelUnlockBG", ls);
        ui.levelStarsRequiredText = Text("levelStarsRequired", ui.levelUnlockBG.transform);
        ui.levelSelectionContainer = GO("levelIcons", ls).transform;
        ui.levelSelectionDotContainer = GO("levelDots", ls).transform;
        ui.levelSelectionIconPrefab = icon;

        Transform bs = (ui.ballSelectCG = CG("ballSelect")).transform;
        ui.ballNameImage = Img("ballName", bs);
        ui.ballSelectedImage = Btn("ballSelectButton", bs).GetComponent<Image>();
        ui.ballUnlockBG = GO("ballUnlockBG", bs);
        ui.ballStarsRequiredText = Text("ballStarsRequired", ui.ballUnlockBG.transform);
        ui.ballSelectionContainer = GO("ballIcons", bs).transform;
        ui.ballSelectionDotContainer = GO("ballDots", bs).transform;
        ui.ballSelectionIconPrefab = icon;

        // Hp bars over the monsters
        GameObject hpCanvas = GO("hpBarCanvas", canvas);
        // UI holds the hp bar canvas's RectTransform. The bar made next is a parentless root,
        // turned into a prefab before its pool of 20 is made under this canvas.
        ui.hpBarCanvasRect = hpCanvas.AddComponent<RectTransform>();
        GameObject bar = GO("hpBar");
        bar.AddComponent<RectTransform>();
        bar.AddComponent<Image>();
        Text("hp", bar.transform);
        // Seen rejects this pool's object and everything under it, so hp bar texts never appear in
        // the shown list.
        ui.hpBarPooler = Pool<HpBarPoolerScript>("hpBars", hpCanvas.transform, P(bar), 20);

        // Shop
        Transform shop = (ui.shopCG = CG("shop")).transform;
        // These price texts live in the shop but are wired to IAP's store items further down, in
        // the same order as the two product IDs.
        TextMeshProUGUI price1 = Text("price1", shop), price2 = Text("price2", shop);
        GameObject shopPopup = GO("shopPopup", shop, 0, 0, false);
        TextMeshProUGUI shopPopupText = Text("shopPopupText", shopPopup.transform);

        // Gift: the box opens by its "explode" animation, which ends in GiftOpened
        Transform gift = (ui.giftCG = CG("gift")).transform;
        ui.claimGiftRewardButtonGO = GO("giftBox", gift);
        ui.claimGiftRewardButtonGO.AddComponent<Animator>().events.Add(Ev(0.5f, "GiftOpened", "explode"));
        ui.claimGiftRewardButtonGO.AddComponent<GiftTimer>();
        ui.rewardWrapper = GO("reward", gift, 0, 0, false);
        ui.rewardWrapper.AddComponent<Animator>();
        ui.rewardImage = Img("rewardImage", ui.rewardWrapper.transform);
        ui.rewardBgEffectGO = GO("rewardBgEffect", gift, 0, 0, false);
        // There are six reward pictures. Show lists rewardImage's current sprite by name while the
        // reward is seen.
        ui.giftRewards = new Sprite[] { Sp("coins50"), Sp("coins100"), Sp("coins250"), Sp("stars2"), Sp("stars5"), Sp("stars10") };

        // The world: hero, walls, grid and poolers
        GameObject world = ui.gameObjects = GO("World");
        Transform w = world.transform;
        Hero hero = C<Hero>("Hero", w);
        // walker is placed at world (0, −5). attackPoint is placed at the same world point, so it
        // coincides with walker, and the cannon-count text sits half a unit below.
        Transform walker = GO("walker", hero.transform, 0, -5).transform;
        hero.anim = walker.gameObject.AddComponent<Animator>();
        hero.attackPoint = GO("attackPoint", walker, 0, -5).transform;
        ui.cannonsText = C<TextMeshPro>("cannons", walker, 0, -5.5f);
        // The shooting threshold is one unit above the walker, at y −4. It is a child of World,
        // not of the hero.
        hero.minHeightToShoot = GO("minHeightToShoot", w, 0, -4).transform;
        (hero.target = C<SpriteRenderer>("target", w)).enabled = false;
        (hero.newPosMarker = C<SpriteRenderer>("newPosMarker", w, 0, -5.5f)).enabled = false;
        hero.lineRenderer = C<LineRenderer>("aimLine", w);
        hero.lineRenderer.material = new Material();
        hero.lineRenderer.enabled = false;
        // This radius equals the ball's CircleCollider2D radius set below, 0.15.
        hero.radius = 0.15f;
        hero.cannonInterval = 0.1f;
        hero.lowerDamageGO = lower;
        hero.lowerDamageText = lowerDamage;
        hero.lowerDamageBallsText = lowerBalls;
        hero.higherDamageText = higherDamage;
        hero.higherDamageBallsText = higherBalls;
        hero.damageBarNumBallsText = barBalls;
        hero.damageBarCurDamageText = barDamage;
        hero.damageBarSliderImage = slider;
        // The five colours in order are white, yellow, orange, red and purple.
        hero.damageColors = new Color[] { new Color(1, 1, 1), new Color(1, 1, 0), new Color(1, 0.5f, 0), new Color(1, 0, 0), new Color(0.5f, 0, 1) };
        // The ball prefab is built whole, with body, collider, mover and trail, before P turns it
        // into a prefab and the pool takes ten copies.
        GameObject ball = GO("ball");
        ball.AddComponent<SpriteRenderer>();
        ball.AddComponent<Rigidbody2D>().mass = 0.1f;
        ball.AddComponent<CircleCollider2D>().radius = 0.15f;
        ball.AddComponent<CannonMove>();
        ball.AddComponent<TrailRenderer>().materials = new Material[] { new Material() };
        hero.cannonPooler = Pool<PoolerScript>("balls", w, P(ball), 10);

        Wall("leftWall", w, -4, 0, 1, 20, "wall");
        Wall("rightWall", w, 4, 0, 1, 20, "wall");
        Wall("topWall", w, 0, 6, 9, 1, "wall");
        Wall("bottomWall", w, 0, -6, 9, 1, "bottomWall");

        // The grid is seven columns by eight rows from gridOrigin at (−3, 5), which lies inside
        // the walls' inner faces. cannonDropPoint shares the walker's height of −5.
        MoveDownMonsters grid = C<MoveDownMonsters>("Grid", w);
        Transform g = grid.transform;
        grid.numColumns = 7;
        grid.numRows = 8;
        grid.gridOrigin = GO("gridOrigin", g, -3, 5).transform;
        grid.cannonDropPoint = GO("cannonDropPoint", g, 0, -5).transform;
        grid.warning = GO("warning", g, 0, 0, false);
        // There is one pool per size, ordered size1, size2, size4, with 20, 10 and 5 copies.
        grid.monsterPoolers = new PoolerScript[] { Pool<PoolerScript>("monsters1", g, Monster(MonsterSize.size1), 20),
            Pool<PoolerScript>("monsters2", g, Monster(MonsterSize.size2), 10), Pool<PoolerScript>("monsters4", g, Monster(MonsterSize.size4), 5) };
        GameObject coin = PickUp("coin", GridItemType.COINS);
        CoinRotation rotation = coin.AddComponent<CoinRotation>();
        rotation.animationSpeed = 0.1f;
        rotation.coinAnimationSprites = Sps("coin", 4);
        grid.coinPooler = Pool<PoolerScript>("coins", g, P(coin), 5);
        grid.cannonPickUpPooler = Pool<PoolerScript>("cannonPickUps", g, P(PickUp("cannonPickUp", GridItemType.CANNON)), 5);
        GameObject coinAnim = GO("coinAnimation");
        coinAnim.AddComponent<SpriteRenderer>();
        CoinAnimation bounce = coinAnim.AddComponent<CoinAnimation>();
        // The curve rises from 0 to 1 at its midpoint and falls back to 0, played over an
        // animationTime of 0.5.
        bounce.ac = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));
        bounce.animationTime = 0.5f;
        grid.coinAnimationPooler = Pool<PoolerScript>("coinAnimations", g, P(coinAnim), 5);
        // coinReward carries a RectTransform and an Image but is built as a root, not under the
        // canvas.
        GameObject reward = GO("coinReward");
        reward.AddComponent<RectTransform>();
        reward.AddComponent<Image>();
        CoinRewardAnimation fly = reward.AddComponent<CoinRewardAnimation>();
        fly.speed = 0.5f;
        fly.animationSpeed = 0.1f;
        fly.coinAnimationSprites = Sps("coinReward", 4);
        grid.coinRewardPooler = Pool<PoolerScript>("coinRewards", g, P(reward), 5);
        GameObject drop = GO("cannonDrop");
        drop.AddComponent<SpriteRenderer>();
        CannonDrop cannonDrop = drop.AddComponent<CannonDrop>();
        cannonDrop.dropSprite = Sp("cannonDrop");
        cannonDrop.extraCannonSprite = Sp("extraCannon");
        cannonDrop.speed = 0.2f;
        grid.cannonDropPooler = Pool<PoolerScript>("cannonDrops", g, P(drop), 5);
        grid.coinValue = 1;
        grid.continueClearLines = 3;

        GridPowerUps gridPowerUps = C<GridPowerUps>("GridPowerUps", w);
        // The effect prefab is an empty object, made and turned into a prefab in one call.
        gridPowerUps.earthBombEffectPooler = Pool<PoolerScript>("earthBombEffects", gridPowerUps.transform, P(GO("earthBombEffect")), 2);

        // Levels, each with its own objects, hidden until chosen
        Level level = C<Level>("Level");
        // There are three levels. starsRequired is 2 × i, so 0, 2 and 4, but only level 0 starts
        // unlocked. Each LevelInfo is deactivated right after creation, and its weather child is
        // created inactive too.
        level.levels = new Levels[3];
        for (int i = 0; i < 3; i++)
        {
            LevelInfo info = C<LevelInfo>("level" + i, level.transform);
            info.gameObject.SetActive(false);
            info.weatherEffect = GO("weather" + i, info.transform, 0, 0, false);
            level.levels[i] = new Levels
            {
                sprite = Sp("level" + i), lockSprite = Sp("levelLock"), nameSprite = Sp("levelName" + i),
                unlocked = i == 0, starsRequired = 2 * i, levelInfo = info
            };
        }

        // The last ball belongs to the second hero
        C<Ball>("Ball").balls = new Balls[] { NewBall(0, 0, "ballName0"), NewBall(1, 2, "ballName1"), NewBall(2, -1, "heroName1") };

        // Music plays from the manager's own AudioSource, and effects use a pool of five copies of
        // a bare AudioSource root. Show lists the clip names of whichever of these are playing.
        MyAudio audio = C<MyAudio>("MyAudio");
        audio.musicSource = audio.gameObject.AddComponent<AudioSource>();
        GameObject source = GO("audioSource");
        source.AddComponent<AudioSource>();
        audio.audioSourcePooler = Pool<AudioSourcePoolerScript>("audioSources", audio.transform, P(source), 5);
        audio.clickSound = new AudioClip("click", 0.1f);
        audio.menuMusic = new AudioClip("menuMusic", 30);
        audio.castProjectile = new AudioClip("castProjectile", 0.2f);
        audio.stopProjectiles = new AudioClip("stopProjectiles", 0.3f);
        audio.buyItem = new AudioClip("buyItem", 0.5f);
        audio.wallHits = new AudioClip[] { new AudioClip("wallHit0", 0.1f), new AudioClip("wallHit1", 0.1f) };

        // The item IDs pair with price1 and price2 in order. The shop popup and its text, made
        // hidden under the shop, are handed to IAP here.
        IAP iap = C<IAP>("IAP");
        iap.storeItems = new StoreItem[] { new StoreItem { itemStoreID = "coins_small", priceText = price1 },
            new StoreItem { itemStoreID = "coins_large", priceText = price2 } };
        iap.popup = shopPopup;
        iap.popupText = shopPopupText;

        Ads ads = C<Ads>("Ads");
        ads.showAds = true;
        ads.testAds = true;
        ads.showAdAfterHowManyPlays = 3;

        C<BackButton>("BackButton");
        C<ContinueCoinsCalculator>("ContinueCoinsCalculator").baseCoinValue = 250;

        // Only titleBG starts active; the three game backgrounds start inactive. Show reports the
        // first active game background.
        RandomBG bg = C<RandomBG>("RandomBG");
        bg.titleBG = GO("titleBG", bg.transform);
        bg.gameBGs = new GameObject[] { GO("gameBG0", bg.transform, 0, 0, false), GO("gameBG1", bg.transform, 0, 0, false),
            GO("gameBG2", bg.transform, 0, 0, false) };

        CheatDemo cheat = C<CheatDemo>("CheatDemo");
        // The field name cheetDemo is used as it stands. The panel starts inactive and is one of
        // the popups Show checks.
        cheat.cheetDemo = GO("cheatPanel", cheat.transform, 0, 0, false);

        // Clouds: one in the world, one on the UI; each wraps around its parent's x
        C<CloudAnimation>("cloud", GO("clouds", null, -6, 3).transform, -6, 3).speed = 0.02f;
        // With no parent given, uiClouds is not under the canvas. Its anchoredPosition is set to x
        // −600, and the cloud under it starts at x −600 too.
        GameObject uiClouds = GO("uiClouds");
        uiClouds.AddComponent<RectTransform>().anchoredPosition = new Vector2(-600, 0);
        GameObject uiCloud = GO("uiCloud", uiClouds.transform, -600);
        uiCloud.AddComponent<RectTransform>();
        uiCloud.AddComponent<CloudAnimation>().speed = 2;

        // Data is created after UI, Hero, Level and Ball, whose fields its Awake reads. Its three
        // scrollers are made as its children and pointed at the containers already stored on UI.
        Data data = C<Data>("Data");
        data.heroScroller = Scroller<HeroScroller>(data.transform, ui.heroSelectionContainer, ui.heroSelectionDotContainer);
        data.levelScroller = Scroller<LevelScroller>(data.transform, ui.levelSelectionContainer, ui.levelSelectionDotContainer);
        data.ballScroller = Scroller<BallScroller>(data.transform, ui.ballSelectionContainer, ui.ballSelectionDotContainer);

        // The heroes' powers wake last, after Data has chosen the hero
        hero.heroes = new Heroes[] { NewHero(0, 0), NewHero(1, 3) };
    }
}
