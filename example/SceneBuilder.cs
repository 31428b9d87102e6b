/*
 * The engine's part for the example and the tests: builds the level scene in code, as the engine
 * would load it, with every public field of GameScript wired. Plain placeholder values, nothing
 * drawn. Engine.Boot hands Build to SceneManager.LoadScene, so a reload builds the scene again.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class SceneBuilder
{
    /// <summary>Local height of each rod when the scene loads, 2.5 below the top at 4.21.</summary>
    public const float RodStartHeight = 1.71f;

    /// <summary>
    /// Called by SceneManager.LoadScene after it has destroyed every root object not kept on load;
    /// buildIndex is ignored, so each index builds this same scene. On a reload after a restart,
    /// the kept GameManager survives and the new one's Awake destroys its own object at the end of
    /// the frame; after Engine.Boot the old one is gone and compares equal to null, so the new one
    /// takes over.
    /// </summary>
    public static void Build(int buildIndex)
    {
        // Added before GameScript because AddComponent calls Awake at once, so
        // GameManager.Instance is already set when GameScript's own Awake runs.
        new GameObject("GameManager").AddComponent<GameManager>();
        GameScript script = new GameObject("GameScript").AddComponent<GameScript>();

        // The fire button starts shown but locked: its Button is not interactable and its Image
        // takes no raycasts, which Program's status line prints as FireBtn(locked).
        script.FireBtn = Ui("FireBtn", true);
        script.FireBtn.AddComponent<Image>().raycastTarget = false;
        script.FireBtn.AddComponent<Button>().interactable = false;
        script.restartBtn = Ui("restartBtn", false);
        script.blackOverlay = Ui("blackOverlay", true);
        script.guideText = Ui("guideText", true);
        script.LevelCountText = Label("LevelCountText", true);
        script.LevelNumberText = Label("LevelNumberText", true);
        script.MainLevelText = Ui("MainLevelText", true);
        script.BestScoreText = Ui("BestScoreText", true);
        script.BestCountText = Label("BestCountText", true);
        script.LevelPassText = Ui("LevelPassText", false);
        script.LevelFailText = Ui("LevelFailText", false);
        script.NextLevelBtn = Ui("NextLevelBtn", false);
        script.PercentageText = Label("PercentageText", false);
        script.MainScoreText = Label("MainScoreText", true);
        script.continueBtn = Ui("continueBtn", false);
        script.cancelBtn = Ui("cancelBtn", false);
        script.RateMenu = Ui("RateMenu", false);
        script.bg = Ui("bg", true).AddComponent<Image>();
        script.ChanceTime = Ui("ChanceTime", true).AddComponent<Image>();
        // Wired to no field of GameScript; as an active root it can only be reached by name,
        // through GameObject.Find.
        Ui("meter", true).AddComponent<Image>();

        GameObject gun = new GameObject("gun");
        gun.AddComponent<Animator>();
        script.Gun = gun.transform;
        // Likewise reachable only by name.
        new GameObject("underFire_p").AddComponent<ParticleSystem>();
        script.bottleBreakParticles = new GameObject("bottleBreakParticles");
        script.bottleBreakParticles.AddComponent<ParticleSystem>();

        // A null parent makes a root object, since Child's SetParent(null, false) leaves it
        // unparented.
        script.BossPin = Rendered("BossPin", null);
        script.BossPin1 = Rendered("BossPin1", null);
        script.Launcher = Rendered("Launcher", null);
        script.mainPlatformMat = new Material { name = "mainPlatform" };
        script.PlatformMat = new Material { name = "platform" };
        script.PoleMat = new Material { name = "pole" };
        script.PinMaterials = Materials("pin", 16);
        script.particleMats = Materials("particle", 2);
        script.LauncherMaterials = Materials("launcher", 3);
        script.PinColors = Colors(16);
        script.backgroundColors = Colors(10);
        script.mainPlatformColors = Colors(10);
        script.platformColors = Colors(10);
        script.poleColors = Colors(10);

        // Stages holds the front stage and, half a turn away, the second one, each with its rod,
        // bottles and obstacle groups.
        script.Stages = new GameObject("Stages");
        script.rod = new GameObject[2];
        for (int stage = 0; stage < 2; stage++)
        {
            GameObject side = Child(script.Stages.transform, "Stage" + (stage + 1));
            // The stages sit 4 apart on z, so half a turn of Stages about y moves the one at z 2
            // to z -2 and swaps which one is in front.
            side.transform.localPosition = new Vector3(0, 0, stage == 0 ? -2f : 2f);
            GameObject rod = Child(side.transform, "rod");
            // Each load rebuilds the scene, so a reload puts both rods back at this height.
            rod.transform.localPosition = new Vector3(0, RodStartHeight, 0);
            script.rod[stage] = rod;
            // 48 bottles per rod, all at the rod's origin; the tag lets
            // FindGameObjectsWithTag("bottle") collect those whose stage and rod are active.
            for (int i = 0; i < 48; i++)
            {
                Rendered("bottle", rod.transform).tag = "bottle";
            }
            // Gives the names that Program's status line looks up: SingleObstacles and
            // DoubleObstacles for the first stage, the same ending in 1 for the second.
            string suffix = stage == 0 ? "" : "1";
            GameObject[] singles = Layouts(side.transform, "SingleObstacles" + suffix, 15, 0);
            GameObject[] doubles = Layouts(side.transform, "DoubleObstacles" + suffix, 5, 2);
            if (stage == 0)
            {
                script.SingleObstacles = singles;
                script.DoubleObstacles = doubles;
            }
            else
            {
                script.SingleObstacles1 = singles;
                script.DoubleObstacles1 = doubles;
            }
        }
    }

    /// <summary>An obstacle group below the play height with inactive layouts; a single layout is
    /// one obstacle, a double one has two halves.</summary>
    static GameObject[] Layouts(Transform parent, string name, int count, int halves)
    {
        GameObject group = Child(parent, name);
        // At local y -3 with Stages at the origin, so before anything moves a group the status
        // line shows it at y=-3.00.
        group.transform.localPosition = new Vector3(0, -3f, 0);
        return Enumerable.Range(0, count).Select(i =>
        {
            GameObject layout = Child(group.transform, name + "Layout" + i);
            // Inactive layouts keep their obstacles out of GameObject.Find and
            // FindGameObjectsWithTag until a layout is switched on.
            layout.SetActive(false);
            // For a double layout the tag and collider go on the halves, not on the layout:
            // DoubleObstaclesLayout0 holds half0 and half1, each tagged Obstacle.
            GameObject[] obstacles = halves == 0
                ? new[] { layout }
                : Enumerable.Range(0, halves).Select(h => Child(layout.transform, "half" + h)).ToArray();
            foreach (GameObject obstacle in obstacles)
            {
                obstacle.tag = "Obstacle";
                obstacle.AddComponent<Collider>();
            }
            return layout;
        }).ToArray();
    }

    static GameObject Child(Transform parent, string name)
    {
        var child = new GameObject(name);
        // Passing false keeps the new object's local values; a null parent leaves it a root.
        child.transform.SetParent(parent, false);
        return child;
    }

    static GameObject Ui(string name, bool active)
    {
        var ui = new GameObject(name);
        // UI objects are roots with no canvas above them, so this flag alone decides
        // activeInHierarchy and whether the status line lists them.
        ui.SetActive(active);
        return ui;
    }

    static GameObject Label(string name, bool active)
    {
        GameObject label = Ui(name, active);
        label.AddComponent<Text>();
        return label;
    }

    static GameObject Rendered(string name, Transform parent)
    {
        GameObject rendered = Child(parent, name);
        rendered.AddComponent<MeshRenderer>();
        return rendered;
    }

    static Material[] Materials(string name, int count) =>
        Enumerable.Range(0, count).Select(i => new Material { name = name + i }).ToArray();

    /// <summary>
    /// Red rises and blue falls in equal steps with alpha 1: for count 10, entry 0 is (0, 0.5, 1)
    /// and entry 5 is (0.5, 0.5, 0.5).
    /// </summary>
    static Color[] Colors(int count) =>
        Enumerable.Range(0, count).Select(i => new Color(i / (float)count, 0.5f, 1f - i / (float)count)).ToArray();
}
