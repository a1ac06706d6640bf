// Does Unity's part: builds the editor's scene in code and plays it one command at a time.
using System;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Game
{
    /// <summary>
    /// Set by Build during the constructor's LoadScene call; Run calls its methods and reads its
    /// slider fields.
    /// </summary>
    private RoundManager manager;
    private Transform normalCamera;

    /// <summary>
    /// timeScale is static, so a game left paused would otherwise start at 0. The builder must be
    /// set before LoadScene, which clears the roots and calls it. One frame then gives the active
    /// components their Awake and Start.
    /// </summary>
    public Game()
    {
        Time.timeScale = 1;
        SceneManager.builder = Build;
        SceneManager.LoadScene(0);
        Engine.Frame(0.02f);
    }

    /// <summary>
    /// A command that is understood runs one 0.02 s frame, or as many as a wait asks for, and then
    /// returns the screen. An unknown command returns without running a frame.
    /// </summary>
    public string Run(string line)
    {
        string[] words = line.Trim().Split(' ');
        MethodInfo method = typeof(RoundManager).GetMethod(words[0], BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
        float x = 0, y = 0;
        int frames = 1;
        // The ToString check rejects numeric words that Enum.TryParse also accepts, since "3"
        // parses to W. A word that names no public RoundManager method leaves method null, so the
        // second test is false. IsSpecialName excludes property accessors.
        if (words is [var name] && Enum.TryParse(name, out KeyCode key) && key.ToString() == name)
            Input.keys.Add(key);
        else if (words is [_] && method?.IsSpecialName == false)
            method.Invoke(manager, null);
        else if (words is ["IsTuning", var on] && bool.TryParse(on, out bool tuning))
            manager.IsTuning = tuning;
        else if (words is [var field, var value] && typeof(RoundManager).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(manager) is Slider slider && float.TryParse(value, out x))
            slider.value = x;
        else if (words is ["mouse", var mouseX, var mouseY] && float.TryParse(mouseX, out x) && float.TryParse(mouseY, out y))
            (Input.mouseX, Input.mouseY) = (x, y);
        else if (words is ["wait", var seconds] && float.TryParse(seconds, out x))
            frames = (int)MathF.Round(x / 0.02f);
        else
            return "unknown command: " + line;

        // wait 0 runs no frame, and wait 1 runs 50. Keys and mouse moves count only in the first
        // frame, because Engine.Frame clears them.
        for (int i = 0; i < frames; i++)
            Engine.Frame(0.02f);
        // Active objects are walked in hierarchy order, so hidden panels print nothing. Other
        // components map to null and OfType drops them, as it drops the paused line while time
        // runs.
        return string.Join("\n", Engine.Components().Select(component => component switch
        {
            TMP_Text text => $"{component.gameObject.name}: {text.text}",
            Image image => $"{component.gameObject.name}: {image.sprite?.name}",
            Transform chicken when chicken.CompareTag("Chicken") => $"{chicken.gameObject.name} at {chicken.position}",
            _ => null
        }).OfType<string>().Append($"aim: {normalCamera.rotation.eulerAngles}").Append(Cursor.visible ? "cursor shown" : "cursor hidden").Append(Time.timeScale == 0 ? "paused" : null).OfType<string>());
    }

    /// <summary>
    /// The Weapon's mask 1 &lt;&lt; 8 selects layer 8, the layer that Chicken gives each chicken
    /// template.
    /// </summary>
    private void Build()
    {
        Transform player = Child(null, "Player", new Vector3(0, 0, 20));
        player.localEulerAngles = new Vector3(0, 180, 0);
        normalCamera = Child(Child(player, "Cameras"), "Normal Camera");
        Set(player.gameObject.AddComponent<Weapon>(), ("weaponParent", Child(normalCamera, "Weapon")), ("loadout", new[] { Gun("Pistol", 1, 0.5f), Gun("Rifle", 2, 1) }), ("canBeShot", new LayerMask { value = 1 << 8 }));
        Set(player.gameObject.AddComponent<Look>(), ("sensitivity", 2f));

        // With a chicken's radius of 1.5, this trigger of radius 3 fires once the centres come
        // within 4.5.
        Collider freedomLine = Child(null, "Freedom Line", new Vector3(0, 0, 12)).gameObject.AddComponent<Collider>();
        (freedomLine.gameObject.tag, freedomLine.radius, freedomLine.isTrigger) = ("FreedomLine", 3, true);

        manager = Child(null, "Round Manager").gameObject.AddComponent<RoundManager>();
        Transform canvas = Child(null, "Canvas");
        Transform menu = Child(canvas, "Menu");
        Transform result = Child(canvas, "Result");
        Transform training = Child(canvas, "Training");
        // The components of inactive panels get no messages and print nothing until the panels are
        // activated.
        foreach (Transform panel in new[] { menu, result, training })
            panel.gameObject.SetActive(false);
        TextMeshProUGUI display = Text(training, "Display");
        Set(display.gameObject.AddComponent<Display>(), ("_textMesh", display));
        // Each slider and its label are menu children named after the field. The label goes into
        // the field of the same name with a Text suffix.
        foreach (var (field, value) in new[] { ("aimSensetivitySlider", 1f), ("chickesSpeedSlider", 1f), ("spawnTimeSlider", 2f), ("timePerRoundSlider", 30f), ("lifeStocksSlider", 3f) })
        {
            Slider slider = Child(menu, field).gameObject.AddComponent<Slider>();
            slider.value = value;
            Set(manager, (field, slider), (field + "Text", Text(menu, field)));
        }
        Set(manager,
            ("chickensPrefabs", new[] { Chicken("Chicken", 1, 2, false), Chicken("Runner Chicken", 3, 1, true) }),
            ("spawnPoints", new[] { Child(null, "Spawn Point", new Vector3(-1, 0, 0)), Child(null, "Spawn Point", new Vector3(1, 0, 0)) }),
            ("menu", menu.gameObject),
            ("scoreText", Text(result, "Result")),
            ("scorePanel", result.gameObject),
            ("trainningUI", training.gameObject),
            ("scoreIcon", Child(canvas, "Score Icon").gameObject.AddComponent<Image>()),
            ("scoreIconSprites", new[] { new Sprite { name = "Heart" }, new Sprite { name = "Clock" } }),
            ("currentScoreText", Text(canvas, "Score")),
            ("gameModeText", Text(canvas, "Mode")));
    }

    /// <summary>
    /// A template gun outside the scene, with an Anchor child and a States child whose ADS sits 0.2
    /// above Hip.
    /// </summary>
    private static Gun Gun(string name, float damage, float fireRate)
    {
        GameObject prefab = Asset(name);
        Child(prefab.transform, "Anchor");
        Transform states = Child(prefab.transform, "States");
        Child(states, "ADS", new Vector3(0, 0.2f, 0));
        Child(states, "Hip");
        return new Gun { name = name, damage = damage, fireRate = fireRate, recoil = 5, kickBack = 0.1f, aimSpeed = 8, prefab = prefab };
    }

    private static GameObject Chicken(string name, float moveSpeed, float hitPoints, bool isRunner)
    {
        GameObject prefab = Asset(name);
        (prefab.tag, prefab.layer) = ("Chicken", 8);
        prefab.AddComponent<Animator>();
        prefab.AddComponent<Collider>().radius = 1.5f;
        Set(prefab.AddComponent<ChickenBehaviour>(), ("chicken", new Chicken { moveSpeed = moveSpeed, hitPoints = hitPoints }), ("explosionPrefab", Asset("Explosion")), ("isRunner", isRunner));
        return prefab;
    }

    private static GameObject Asset(string name)
    {
        // The GameObject constructor adds each object to the roots. Removing it keeps the template
        // out of the scene and the output until Instantiate copies it.
        GameObject asset = new GameObject(name);
        Engine.roots.Remove(asset.transform);
        return asset;
    }

    private static Transform Child(Transform parent, string name, Vector3 localPosition = default)
    {
        // Setting parent moves the transform from the roots into the parent's children. A null
        // parent keeps it a root, moved to the end of the list.
        Transform child = new GameObject(name).transform;
        child.parent = parent;
        child.localPosition = localPosition;
        return child;
    }

    private static TextMeshProUGUI Text(Transform parent, string name) => Child(parent, name).gameObject.AddComponent<TextMeshProUGUI>();

    private static void Set(object target, params (string field, object value)[] fields)
    {
        // A name that is not a private instance field of the target's runtime type makes GetField
        // return null, and the call then throws.
        foreach (var (field, value) in fields)
            target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
    }
}
