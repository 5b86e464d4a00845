// The host's part, and no more: builds the scene that the engine's scene file would hold, and plays
// what the camera sees of the cards, read line by line from standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;

// Commands are read until standard input ends; nothing plays between lines, so game time only
// moves on a wait command.
var scene = new Scene();
string line;
while ((line = Console.ReadLine()) != null)
    scene.Read(line);

public class Scene
{
    /// <summary>
    /// Seconds per played frame; a wait of 1 second plays Math.Round(1 / 0.02) = 50 frames.
    /// </summary>
    public const float Frame = 0.02f;

    /// <summary>
    /// Keyed by the card name that input lines use; NewCard fills it for the four character cards
    /// and the prefab card.
    /// </summary>
    public readonly Dictionary<string, TrackableBehaviour> cards = new Dictionary<string, TrackableBehaviour>();
    public readonly Dictionary<string, Transform> characters = new Dictionary<string, Transform>();
    public readonly GameManager manager;
    public readonly PrefabInstancetiater spawner;
    public readonly PlanePosition plane;

    /// <summary>
    /// Each component's Awake runs as it is added, so an Awake sees none of the fields assigned
    /// after its AddComponent call; those are in place by Start, which runs in the frame played at
    /// the end.
    /// </summary>
    public Scene()
    {
        Engine.Clear();
        // It is the only Camera made, so Camera.main is this object when a character turns toward
        // the camera.
        var camera = new GameObject("ARCamera");
        camera.transform.localPosition = new Vector3(0f, 1f, -1.5f);
        camera.AddComponent<Camera>();
        camera.AddComponent<VuforiaBehaviour>();

        // Adding the manager runs its Awake, which sets GameManager.Instance before any card
        // script is built.
        manager = new GameObject("GameManager").AddComponent<GameManager>();
        manager.infoPanel = new GameObject("InfoPanel");
        manager.infoPanel.SetActive(false);
        manager.winPanel = new GameObject("WinPanel");
        manager.winPanel.SetActive(false);
        manager.cardInfoText = manager.infoPanel.AddComponent<Text>();
        manager.cardInfoTexts = new[] { "Show a card to the camera", "Bring an enemy card to fight" };
        manager.ShowCardInfoText(0);
        manager.scoreText = manager.winPanel.AddComponent<Text>();
        manager.music = manager.gameObject.AddComponent<AudioSource>();
        manager.music.clip = Clip("music");
        manager.music.Play();
        manager.winClip = Clip("win");
        manager.cameraParticle = camera.AddComponent<ParticleSystem>();

        // Cards sit 0.6 from the centre: player left, enemy right, friend further from the camera,
        // props nearer to it.
        PlayerControl player = AddCard<PlayerControl>("player", Card.Player, new Vector3(-0.6f, 0f, 0f));
        player.player = Player.BoldShiva;
        player.attackDelay = 3f;
        player.delay = 0.2f;
        player.attackClips = new[] { Clip("punch"), Clip("shout") };
        player.canFight = true;
        player.trailDelay = 0.3f;
        player.trail = new[] { player.gameObject.AddComponent<MeleeWeaponTrail>() };
        player.hasParticle = true;
        player.particleDelay = 0.5f;
        player.particles = new[] { player.gameObject.AddComponent<ParticleSystem>() };
        player.chokiParticle = player.gameObject.AddComponent<ParticleSystem>();
        player.points = 100;
        player.pointsTitle = "Score";
        AddCard<EnemyControl>("enemy", Card.Enemy, new Vector3(0.6f, 0f, 0f)).attackClip = Clip("roar");
        FriendControl friend = AddCard<FriendControl>("friend", Card.Friend, new Vector3(0f, 0f, 0.6f));
        friend.attackDelay = 2.5f;
        friend.attackClip = Clip("kick");
        AddCard<PropsControl>("props", Card.Props, new Vector3(0f, 0f, -0.6f));

        var planeObject = new GameObject("Plane");
        planeObject.transform.parent = player.transform;
        plane = planeObject.AddComponent<PlanePosition>();
        plane.delta = 0.05f;

        // Kept inactive, so the model shows nothing, runs no script and is skipped by tag lookups;
        // it is handed to the spawner as its prefab.
        var model = new GameObject("Model");
        model.AddComponent<Renderer>();
        model.AddComponent<Collider>();
        model.SetActive(false);
        spawner = NewCard("prefab", new Vector3(1.2f, 0f, 0f)).AddComponent<PrefabInstancetiater>();
        spawner.prefab = model.transform;
        spawner.position = new Vector3(0f, 0.05f, 0f);
        spawner.scale = new Vector3(0.2f, 0.2f, 0.2f);
        spawner.isPlayer = true;

        // This frame runs every enabled script's Start before the first command; the four controls
        // are off, so they get no Start yet.
        Engine.PlayFrame(Frame);
    }

    static AudioClip Clip(string name) => new AudioClip { name = name };

    GameObject NewCard(string name, Vector3 at)
    {
        var card = new GameObject(name + " card");
        card.transform.localPosition = at;
        // A repeated name replaces the earlier entry, so input can only reach the last card made
        // with it.
        cards[name] = card.AddComponent<TrackableBehaviour>();
        cards[name].TrackableName = name;
        return card;
    }

    // A card with its character, hidden until the card is found.
    T AddCard<T>(string name, Card type, Vector3 at) where T : MonoBehaviour, new()
    {
        GameObject card = NewCard(name, at);
        var character = new GameObject(name);
        character.transform.parent = card.transform;
        character.AddComponent<Animator>();
        character.AddComponent<Renderer>().enabled = false;
        characters[name] = character.transform;
        // Trackable's Awake runs on this line, before childObject, position, scale and cardType
        // are set below.
        Trackable trackable = card.AddComponent<Trackable>();
        trackable.childObject = character.transform;
        trackable.position = new Vector3(0f, -0.3f, 0f);
        trackable.scale = new Vector3(0.5f, 0.5f, 0.5f);
        trackable.cardType = type;
        T control = character.AddComponent<T>();
        // Turning the control off while its object is active sends it OnDisable now, and an off
        // script gets no Start, Update or coroutine steps until turned on.
        control.enabled = false;
        return control;
    }

    public void Read(string line)
    {
        // A null separator splits on any whitespace and drops empty entries: "  wait   1.5 " gives
        // "wait" and "1.5".
        string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return;
        // The number is read in the invariant culture with no thousands separator, so "1.5" works
        // everywhere and "1,5" falls through to "cannot read".
        if (words.Length == 2 && words[0] == "wait" &&
            float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
        {
            // Math.Round rounds halves to even: 1.5 s plays 75 frames, 0.01 s is half a frame and
            // plays none, and a negative wait plays none; the state is printed either way.
            for (int i = 0; i < Math.Round(seconds / Frame); i++)
                Engine.PlayFrame(Frame);
            Print();
        }
        else if (words.Length == 1 && words[0] == "close")
            manager.HideInfoPanel();
        else if (words.Length == 2 && words[0] == "tag")
            spawner.SetModelTransformTag(words[1]);
        else if (words.Length == 2 && cards.ContainsKey(words[0]) && Enum.IsDefined(typeof(TrackableBehaviour.Status), words[1]))
            cards[words[0]].SetStatus(Enum.Parse<TrackableBehaviour.Status>(words[1]));
        else
            Console.WriteLine("cannot read: " + line);
    }

    // What a person would see.
    void Print()
    {
        // Time is the sum of all frames played, the constructor's one included, so after a first
        // "wait 1" it reads 1.02.
        Console.WriteLine("--- at " + Time.time.ToString("F2", CultureInfo.InvariantCulture) + " s");
        foreach (KeyValuePair<string, Transform> c in characters)
            Console.WriteLine(c.Key + ": " + (c.Value.GetComponent<Renderer>().enabled ? "shows" : "hidden") +
                " at " + c.Value.localPosition + ", facing " + c.Value.rotation * Vector3.forward + ", " +
                c.Value.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0) + ", tag " + c.Value.tag);
        // includeInactive is true so a model whose object is off is still listed; only the first
        // renderer found under the spawner, the spawner itself first, is reported.
        Renderer[] models = spawner.GetComponentsInChildren<Renderer>(true);
        Console.WriteLine(models.Length == 0 ? "model: none" : "model: " + (models[0].enabled ? "shows" : "hidden") +
            " at " + models[0].transform.localPosition + ", scale " + models[0].transform.localScale + ", tag " + models[0].tag);
        Console.WriteLine("plane: at " + plane.transform.position + ", player at " + plane.transform.parent.position);
        // Until SetPoints is called the score text is null and prints as nothing after "score: ".
        Console.WriteLine("score: " + manager.scoreText.text + "; card info: " + manager.cardInfoText.text +
            "; info panel " + (manager.infoPanel.activeSelf ? "up" : "down") +
            "; win panel " + (manager.winPanel.activeSelf ? "up" : "down") +
            "; music " + (manager.music.isPlaying ? "plays" : "stopped"));
    }
}
