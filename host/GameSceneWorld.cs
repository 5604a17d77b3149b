/*
 * Creates the managers and the play field, each manager on its own GameObject with fixed tuning,
 * data loaded from Resources and private fields filled through Set by name. The pool prefabs, the
 * player, the camera with its background, walls and spawn points, and the obstacle phases follow;
 * Link later finds GameManager, IapManager and SkinManager made here and the camera tagged
 * ShareCamera.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Purchasing;
using Rendering;

public static partial class GameScene
{
    static partial void BuildWorld()
    {
        GameManager gm = Add<GameManager>("GameManager");
        Add<SaveManager>("SaveManager");

        SkinManager skins = Add<SkinManager>("SkinManager");
        // Gacha tuning: a step count from 12 to 20 and a delay from 0.05 to 0.4.
        skins.minGachaStep = 12;
        skins.maxGachaStep = 20;
        skins.minGachaDelay = 0.05f;
        skins.maxGachaDelay = 0.4f;
        skins.m_GachaSound = Clip("Gacha", 1);

        ProgressionManager pm = Add<ProgressionManager>("ProgressionManager");
        // Every ChallengeData and AchievementData asset under the Challenges and Achievements
        // resource folders.
        Set(pm, "m_Challenges", Resources.LoadAll<ChallengeData>("Challenges"));
        Set(pm, "m_Achievements", Resources.LoadAll<AchievementData>("Achievements"));
        pm.levelNames = new LocalizationKey[10];
        // Relies on LevelName_1 through LevelName_10 being consecutive values: i = 9 gives
        // LevelName_1 + 9.
        for (int i = 0; i < 10; i++) pm.levelNames[i] = LocalizationKey.LevelName_1 + i;
        // Ten thresholds, one per level name above.
        pm.requiredPoints = new[] { 3, 5, 8, 10, 12, 15, 18, 20, 25, 30 };
        // Levels 3, 6 and 10 reward the skins named like the shop's three level tiles.
        Set(pm, "m_LevelMilestones", new[] { Milestone(3, "LevelBronze"), Milestone(6, "LevelSilver"), Milestone(10, "LevelGold") });
        Set(pm, "m_DailyMissionXpRewards", 1);
        Set(pm, "m_AchievementXpRewards", 3);

        LocalizationManager loc = Add<LocalizationManager>("LocalizationManager");
        loc.csv = Resources.Load<TextAsset>("Localization");
        loc.fallbackFont = new Font("FallbackFont");
        loc.completeFallbackLanguages = new[] { "ja", "kr", "zh", "ru" };

        SoundManager sound = Add<SoundManager>("SoundManager");
        // Both sources sit on the SoundManager's object; the first one added is the effects
        // source.
        sound.m_EfxSource = Add<AudioSource>(sound.gameObject);
        sound.m_MusicSource = Add<AudioSource>(sound.gameObject);
        sound.m_ButtonSound = Clip("Button", 0.2f);

        AdsManager ads = Add<AdsManager>("AdsManager");
        Set(ads, "m_BannerPosition", BannerPosition.Bottom);
        // The id noads must match the non-consumable product defined below.
        Set(ads, "m_NoAdsProductId", "noads");

        // Each pack becomes a consumable product plus a price entry beside noads: gems_small gives
        // ProductDefinition("gems_small", Consumable) and prices["gems_small"] = 1.99m.
        var packs = new[] { Pack("gems_small", 250, 1.99f), Pack("gems_medium", 750, 4.99f), Pack("gems_large", 2000, 9.99f) };
        var products = new List<ProductDefinition> { new ProductDefinition("noads", ProductType.NonConsumable) };
        UnityPurchasing.prices["noads"] = 2.99m;
        foreach (GemPack p in packs)
        {
            products.Add(new ProductDefinition(p.id, ProductType.Consumable));
            // The float-to-decimal cast keeps at most seven significant digits, so 4.99f comes out
            // as 4.99.
            UnityPurchasing.prices[p.id] = (decimal)p.price;
        }
        IapManager iap = Add<IapManager>("IapManager");
        Set(iap, "m_Products", products.ToArray());
        Set(iap, "m_Packs", packs);

        Add<SocialManager>("SocialManager");
        Add<ViralityManager>("ViralityManager");
        Add<UaManager>("UaManager").API_KEY = "TENJIN_API_KEY";
        Add<CrossPromoManager>("CrossPromoManager");

        // Each effect prefab stores the name of the pool it is registered under, so EffectPrefab's
        // second argument must equal the Pool name beside it.
        Add<PoolManager>("PoolManager").m_Pools = new[]
        {
            Pool("SquarePool", SquarePrefab()),
            Pool("GemPool", GemPrefab()),
            Pool("FollowerPool", FollowerPrefab()),
            Pool("BloodEffectPool", EffectPrefab("BloodEffect", "BloodEffectPool")),
            Pool("GemEffectPool", EffectPrefab("GemEffect", "GemEffectPool")),
            Pool("SquareExplosionPool", EffectPrefab("SquareExplosion", "SquareExplosionPool"))
        };

        // The world
        Player player = Add<Player>("Player");
        Transform pt = player.transform;
        // No gravity; the collider radius 0.25 is half the ball's 0.5 scale.
        Add<Rigidbody2D>(player.gameObject).gravityScale = 0;
        Add<CircleCollider2D>(player.gameObject).radius = 0.25f;
        MeshRenderer ball = Add<MeshRenderer>("Ball", pt);
        ball.sharedMaterial = Mat("Ball");
        Add<MeshFilter>(ball.gameObject).sharedMesh = new Mesh { name = "Sphere" };
        Add<Rotator>(ball.gameObject);
        ball.transform.localScale = Vector3.one * 0.5f;
        player.m_BallRenderer = ball;
        player.m_TrailRenderer = Add<TrailRenderer>("Trail", pt);
        player.m_TrailRenderer.sharedMaterial = Mat("Trail");
        player.m_ParticleDeath = Add<ParticleSystem>("DeathParticles", pt);
        player.m_Onion = Go("Onion", pt);
        Add<Billboard>(player.m_Onion);
        player.m_OnionBlood = Go("OnionBlood", pt, false);
        // Starts at 1, dips to 0 halfway and returns to 1.
        player.m_BlinkCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(0.5f, 0), new Keyframe(1, 1));
        player.m_WastedClip = Clip("Wasted", 1.5f);

        GameObject camGo = Go("MainCamera", null, new Vector3(0, 0, -10));
        camGo.tag = "MainCamera";
        Transform cam = camGo.transform;
        // An orthographic size of 5 shows 10 units vertically, y -5 to 5 around the camera.
        Add<Camera>(camGo).orthographicSize = 5;
        MainCamera mainCam = Add<MainCamera>(camGo);
        mainCam.m_Target = pt;
        mainCam.m_OffsetCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
        // Both extra cameras are the main camera's children; Link looks up the ShareCamera tag.
        Add<Camera>("ShareCamera", cam).tag = "ShareCamera";
        Add<Camera>("BackgroundCamera", cam).tag = "BackgroundCamera";

        Background bg = Add<Background>("Background", cam);
        // Background, grid, walls and SpaceManager are camera children and move with it; z 30 puts
        // the background furthest back.
        bg.transform.localPosition = new Vector3(0, 0, 30);
        bg.m_FirstPart = Rend<MeshRenderer>("BackgroundTop", bg.transform, new Vector3(0, 2.5f, 0), "Background");
        bg.m_SecondPart = Rend<MeshRenderer>("BackgroundBottom", bg.transform, new Vector3(0, -2.5f, 0), "Background");

        BackgroundGrid grid = Go("BackgroundGrid", cam, new Vector3(-3, 0, 20)).AddComponent<BackgroundGrid>();
        Rend<LineRenderer>(grid.gameObject, "GridLine").widthMultiplier = 0.02f;
        grid.VerticeWidth = 7;
        grid.VerticeHeight = 11;
        grid.Speed = -1;

        // side is -1 then 1: the left wall at x -2.6, the right at 2.6, each told its side through
        // SideOffset.
        for (int side = -1; side <= 1; side += 2)
        {
            SidePolygon wall = Go(side < 0 ? "LeftWall" : "RightWall", cam, new Vector3(side * 2.6f, 5.5f, 10)).AddComponent<SidePolygon>();
            Rend<LineRenderer>(wall.gameObject, "Wall").widthMultiplier = 0.05f;
            wall.PointSize = 0.1f;
            wall.MinInterval = 0.4f;
            wall.MaxInterval = 0.6f;
            wall.ScreenLimit = 12;
            wall.Speed = 0.6f;
            wall.SideOffset = side;
        }

        SpaceManager space = Add<SpaceManager>("SpaceManager", cam);
        space.transform.localPosition = new Vector3(0, 0, 10);
        space.m_BottomLimit = Go("BottomLimit", space.transform, new Vector3(0, -7, 0)).transform;
        // Five columns, x -2 to 2; x + 3 numbers them 1 to 5, so x = -2 gives SquareSpawn1 at (-2,
        // 6.5). Squares spawn at 6.5 and followers at -6.5, just past the ±5 view; the bottom
        // limit is -7.
        for (int x = -2; x <= 2; x++)
        {
            space.m_SquareSpawnPoints.Add(Go("SquareSpawn" + (x + 3), space.transform, new Vector3(x, 6.5f, 0)).transform);
            space.m_FollowerSpawnPoints.Add(Go("FollowerSpawn" + (x + 3), space.transform, new Vector3(x, -6.5f, 0)).transform);
        }

        // The resolutions file is found on disk under the application's base directory, not
        // through Resources.Load.
        Add<Paparazzi>("Paparazzi").resolutionDefPath = Path.Combine(AppContext.BaseDirectory, "Resources", "resolutions.csv");

        gm.player = pt;
        gm.m_MusicIntro = Clip("MusicIntro", 8);
        gm.m_MusicLoop = Clip("MusicLoop", 32);
        gm.m_StaticSpawner = Resources.Load<ObstacleSpawner>("Spawners/ObstacleSpawner");
        // Each asset is loaded as its own type and stored as ObstacleSpawner, which these types
        // derive from for the assignments to compile.
        ObstacleSpawner moving = Resources.Load<MovingSquare>("Spawners/MovingSquare");
        ObstacleSpawner withStatic = Resources.Load<MovingSquareWithStatic>("Spawners/MovingSquareWithStatic");
        ObstacleSpawner gate = Resources.Load<GateMovingSquare>("Spawners/GateMovingSquare");
        // From the highest minimum score down: 40 allows all three spawners, 20 two, 8 only the
        // plain moving square.
        gm.m_Phases = new[]
        {
            Phase(40, 4, moving, withStatic, gate),
            Phase(20, 3, moving, withStatic),
            Phase(8, 3, moving)
        };
    }

    static LevelMilestone Milestone(int level, string skin) { return new LevelMilestone { level = level, rewardSkinName = skin }; }

    static GemPack Pack(string id, int gems, float price) { return new GemPack { id = id, gems = gems, price = price }; }

    static Phase Phase(int minScore, int chance, params ObstacleSpawner[] spawners)
    {
        // Every phase shares maxScore -1 and the turn counts; calling OnAfterDeserialize runs the
        // step Phase takes after loading from serialized data, which a phase built in code would
        // otherwise skip.
        var p = new Phase { minScore = minScore, maxScore = -1, chance = chance, minTurns = 2, maxTurns = 4, cooldownTurns = 2, spawners = spawners };
        p.OnAfterDeserialize();
        return p;
    }

    static Material Mat(string name) { return new Material(Shader.Find(name)); }

    static T Rend<T>(GameObject go, string material) where T : Renderer
    {
        T r = Add<T>(go);
        r.sharedMaterial = Mat(material);
        return r;
    }

    static T Rend<T>(string name, Transform parent, Vector3 position, string material) where T : Renderer
    {
        return Rend<T>(Go(name, parent, position), material);
    }

    /// <summary>
    /// The prefab is passed through Engine.Prefab before the pool stores it.
    /// </summary>
    static PoolManager.Pool Pool(string name, GameObject prefab) { return new PoolManager.Pool { m_Name = name, m_Prefab = Engine.Prefab(prefab) }; }

    static GameObject PoolObject(string name, string tag)
    {
        GameObject go = Go(name);
        go.tag = tag;
        return go;
    }

    static GameObject SquarePrefab()
    {
        GameObject go = PoolObject("Square", "Obstacle");
        // Squares are triggers with seven possible colors.
        Add<BoxCollider2D>(go).isTrigger = true;
        Square sq = Add<Square>(go);
        sq.m_Renderer = Rend<MeshRenderer>("Block", go.transform, Vector3.zero, "Square");
        sq.m_CountText = Add<TextMesh>("Count", go.transform);
        sq.m_Colors = new List<Color>
        {
            new Color(0.2f, 0.8f, 0.4f), new Color(0.2f, 0.6f, 1f), new Color(0.6f, 0.3f, 1f), new Color(1f, 0.6f, 0.1f),
            new Color(1f, 0.25f, 0.25f), new Color(1f, 0.2f, 0.7f), new Color(0.9f, 0.9f, 0.2f)
        };
        return go;
    }

    static GameObject GemPrefab()
    {
        // Tagged Obstacle like squares, with a trigger circle of radius 0.25.
        GameObject go = PoolObject("Gem", "Obstacle");
        CircleCollider2D c = Add<CircleCollider2D>(go);
        c.isTrigger = true;
        c.radius = 0.25f;
        Gem gem = Add<Gem>(go);
        gem.m_SpriteTransform = Go("Sprite", go.transform).transform;
        gem.m_Sound = Clip("Gem", 0.3f);
        return go;
    }

    static GameObject FollowerPrefab()
    {
        // Followers get their own tag, a solid collider rather than a trigger, and no gravity.
        GameObject go = PoolObject("Follower", "Follower");
        Add<Rigidbody2D>(go).gravityScale = 0;
        Add<CircleCollider2D>(go).radius = 0.12f;
        Add<Follower>(go).m_SprotchSound = Clip("Sprotch", 0.3f);
        return go;
    }

    static GameObject EffectPrefab(string name, string pool)
    {
        GameObject go = PoolObject(name, "Untagged");
        Add<ParticleSystem>(go);
        Add<Effect>(go).m_PoolName = pool;
        return go;
    }
}
