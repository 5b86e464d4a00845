/*
 * Tests drive a Scene by passing it text lines such as "player TRACKED" or "wait 1.5", then check
 * the scene's characters, its manager's counters, panels and texts, and the console log those
 * lines produced. Play is the only way a test feeds input; it returns just the output of the lines
 * it was given. Count, Shows and Faces turn that log and the characters' transforms into simple
 * facts to assert on.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// Each test builds the example's scene and plays the lines a user would type; the engine's state is
// shared, so the tests stay in this one class, which runs them one at a time.
public class GameTests
{
    /// <summary>
    /// xUnit makes a new instance of the class for each test, so each test starts from a freshly
    /// built Scene.
    /// </summary>
    readonly Scene scene = new Scene();

    string Play(params string[] lines)
    {
        // Console output is redirected to a new writer on each call, so the returned log holds
        // only what these lines printed and not what earlier calls printed.
        var output = new StringWriter();
        Console.SetOut(output);
        foreach (string line in lines)
            scene.Read(line);
        return output.ToString();
    }

    /// <summary>
    /// Splitting on the text gives one more piece than it has matches: "a X b X" split on "X" is
    /// three pieces, so two. A log without the text gives one piece, so zero.
    /// </summary>
    static int Count(string log, string text) => log.Split(text).Length - 1;

    bool Shows(string name) => scene.characters[name].GetComponent<Renderer>().enabled;

    bool Faces(string name, string other)
    {
        // The other character's position in this character's local space: x is how far it lies to
        // the side, and z is how far ahead of or behind it.
        Vector3 relative = scene.characters[name].InverseTransformPoint(scene.characters[other].position);
        // Within 0.01 sideways and in front means straight ahead along the local forward axis.
        // Height is ignored.
        return Math.Abs(relative.x) < 0.01f && relative.z > 0f;
    }

    [Fact]
    public void PlayerCardShowsAfterTwoSecondsRisesAndAttacksTheAir()
    {
        // After 1.5 seconds of tracking, the card is still hidden and no music plays. After 3
        // seconds in all, it shows.
        Play("player TRACKED", "wait 1.5");
        Assert.False(Shows("player"));
        Assert.False(scene.manager.music.isPlaying);

        Play("wait 1.5");
        Assert.True(Shows("player"));
        Assert.True(scene.characters["player"].localPosition.y >= 0.1f);
        Assert.Equal("Bring an enemy card to fight", scene.manager.cardInfoText.text);
        Assert.False(scene.manager.cameraParticle.isPlaying);

        string log = Play("wait 6");
        // Over the next six seconds the log should hold two sound checks and a shout.
        Assert.Equal(2, Count(log, "Can play Sound True"));
        Assert.Contains("sound: shout", log);

        // Told twice to attack with no enemy there, it starts no fight and counts no hit.
        PlayerControl control = scene.characters["player"].GetComponent<PlayerControl>();
        // Both calls come with no enemy card in view.
        control.AttackEnemy();
        control.AttackEnemy();
        Assert.DoesNotContain("Start attacking enemy", Play("wait 4"));
    }

    [Theory]
    [InlineData("player", "enemy")]
    [InlineData("enemy", "player")]
    public void FightRunsHitReplyHitAndTheSecondHitWins(string first, string second)
    {
        // Whichever card comes first, the player strikes twice, the enemy roars once between the
        // strikes, and the enemy is hidden with 100 points scored.
        string log = Play(first + " TRACKED", "wait 5", second + " TRACKED", "wait 20");
        Assert.Equal(2, Count(log, "Start attacking enemy"));
        Assert.Equal(1, Count(log, "sound: roar"));
        Assert.False(Shows("enemy"));
        Assert.Equal("Score: 100", scene.manager.scoreText.text);
        Assert.Contains("sound: win", log);
        Assert.True(scene.manager.winPanel.activeSelf);

        // The win panel should close once the enemy card is gone and the friend card is found.
        Play("enemy NO_POSE", "friend TRACKED", "wait 3");
        Assert.False(scene.manager.winPanel.activeSelf);
    }

    [Fact]
    public void LosingTheEnemyMidFightSendsThePlayerBackToAttackTheAir()
    {
        Play("player TRACKED", "wait 5", "enemy TRACKED", "wait 5", "enemy NO_POSE", "wait 0.1");
        // Precision 3 compares to three decimals, so small float drift still passes.
        Assert.Equal(0.15f, scene.characters["player"].localPosition.y, 3);
        Assert.Equal(0, scene.manager.noOfEnemy);
        Assert.Equal(1, scene.manager.noOfCharacters);

        string log = Play("wait 4");
        Assert.Contains("sound: punch", log);
        Assert.DoesNotContain("Start attacking enemy", log);
    }

    [Fact]
    public void LosingThePlayerWhileTheEnemyStrikesBackStopsTheEnemy()
    {
        string log = Play("player TRACKED", "wait 5", "enemy TRACKED", "wait 5.5");
        Assert.Contains("sound: roar", log);

        // The enemy is expected to drop its reference to the player, stop attacking and sit at
        // height 0.15.
        log = Play("player NO_POSE", "wait 5");
        Assert.DoesNotContain("Start attacking enemy", log);
        Assert.Null(scene.characters["enemy"].GetComponent<EnemyControl>().player);
        Assert.Equal(0.15f, scene.characters["enemy"].localPosition.y, 3);
    }

    [Fact]
    public void FriendAttacksTheEnemyUntilItGoes()
    {
        // Eight seconds of the friend facing the enemy should give exactly three kicks.
        string log = Play("friend TRACKED", "wait 5", "enemy TRACKED", "wait 8");
        Assert.Equal(3, Count(log, "sound: kick"));
        Assert.True(scene.manager.FriendFound);
        Assert.True(Faces("friend", "enemy"));
        Assert.True(Faces("enemy", "friend"));

        log = Play("enemy NO_POSE", "wait 4");
        Assert.DoesNotContain("sound: kick", log);
        Assert.Equal(0.15f, scene.characters["friend"].localPosition.y, 3);
    }

    [Fact]
    public void PropRisesAnimatesAndStopsWhenLost()
    {
        Animator anim = scene.characters["props"].GetComponent<Animator>();
        // After four seconds the prop should be shown, raised and in its "Play" animator state.
        // Once lost, it goes back to "Idle".
        Play("props TRACKED", "wait 4");
        Assert.True(Shows("props"));
        Assert.True(scene.characters["props"].localPosition.y >= 0.1f);
        Assert.True(anim.GetCurrentAnimatorStateInfo(0).IsName("Play"));

        Play("props NO_POSE");
        Assert.False(Shows("props"));
        Assert.True(anim.GetCurrentAnimatorStateInfo(0).IsName("Idle"));
    }

    [Fact]
    public void CardLostDropsCountsAndOnlyAFoundCardCounts()
    {
        // With the enemy card extended-tracked and the friend card detected, one character is
        // counted and the friend stays hidden.
        Play("enemy EXTENDED_TRACKED", "friend DETECTED", "wait 3");
        Assert.Equal(1, scene.manager.noOfCharacters);
        Assert.False(Shows("friend"));

        Play("friend NO_POSE", "player TRACKED", "wait 3");
        Assert.Equal(1, scene.manager.noOfPlayer);
        Assert.False(scene.manager.music.isPlaying);

        // Losing the last card zeroes the counts, resets the player's tag to "Untagged" and starts
        // the music again.
        Play("player NO_POSE", "wait 1");
        Assert.False(Shows("player"));
        Assert.Equal(0, scene.manager.noOfCharacters);
        Assert.Equal(0, scene.manager.noOfPlayer);
        Assert.False(scene.manager.PlayerCreated);
        Assert.Equal("Untagged", scene.characters["player"].tag);
        Assert.True(scene.manager.music.isPlaying);

        // A sighting counts once whatever its found statuses, and once lost whatever its lost ones.
        Play("player DETECTED", "player TRACKED", "wait 3");
        Assert.Equal(1, scene.manager.noOfCharacters);
        Play("player EXTENDED_TRACKED", "player NO_POSE", "wait 1");
        Assert.Equal(0, scene.manager.noOfCharacters);

        // Lost and found again during the two-second wait, the card shows once.
        Play("player TRACKED", "wait 1", "player NO_POSE", "wait 0.5", "player TRACKED", "wait 3");
        Assert.Equal(1, scene.manager.noOfPlayer);
    }

    [Fact]
    public void ThreeCardsShowTheInfoPanelUntilOneGoesAndItIsClosed()
    {
        // Three cards found together open the info panel and keep all three hidden, even after one
        // leaves, until "close" is read.
        Play("player TRACKED", "enemy TRACKED", "friend TRACKED", "wait 3");
        Assert.True(scene.manager.infoPanel.activeSelf);
        Assert.False(Shows("player") || Shows("enemy") || Shows("friend"));

        Play("friend NO_POSE", "wait 1");
        Assert.False(Shows("player") || Shows("enemy"));

        Play("close", "wait 1");
        Assert.True(Shows("player") && Shows("enemy"));

        // Both came at once, so the player searched the enemy twice; one fight still runs.
        string log = Play("wait 10");
        Assert.Equal(1, Count(log, "sound: roar"));
        Assert.Equal("Score: 100", scene.manager.scoreText.text);

        // When a third card returns, the player is hidden again.
        Play("friend TRACKED", "wait 1");
        Assert.False(Shows("player"));
    }

    [Fact]
    public void SpawnedModelShowsAndGoesWithItsCard()
    {
        // One second after its card is found, one model should sit under the spawner at height
        // 0.05 and scale 0.2, and "tag Target" should tag it.
        Play("prefab TRACKED", "wait 1", "tag Target");
        Renderer model = Assert.Single(scene.spawner.GetComponentsInChildren<Renderer>(true));
        Assert.True(model.enabled && model.GetComponent<Collider>().enabled && model.gameObject.activeSelf);
        Assert.Equal(0.05f, model.transform.localPosition.y, 3);
        Assert.Equal(0.2f, model.transform.localScale.x, 3);
        Assert.Equal("Target", model.tag);

        Play("prefab NO_POSE", "wait 1");
        // Unity's overloaded == reports a destroyed object as null even though the C# reference is
        // still set, so Assert.Null would not detect the removal.
        Assert.True(model == null);

        Play("prefab EXTENDED_TRACKED", "wait 1");
        Assert.Single(scene.spawner.GetComponentsInChildren<Renderer>(true));

        // Found again under another status, the card keeps its one model, and loses it on loss.
        Play("prefab TRACKED", "prefab NO_POSE", "wait 1");
        Assert.Empty(scene.spawner.GetComponentsInChildren<Renderer>(true));
    }

    [Fact]
    public void CardWithoutTrackableLogsSoAndSpawnsNothing()
    {
        // The object has no TrackableBehaviour, so the component should log that and spawn
        // nothing.
        new GameObject("lone card").AddComponent<PrefabInstancetiater>();
        Assert.Contains("No trackable behaviour found on lone card", Play("wait 0.02"));
    }

    [Fact]
    public void PlaneSitsDeltaAboveItsParentWithItsRotation()
    {
        Play("player TRACKED", "wait 4");
        Transform plane = scene.plane.transform;
        // World-space offset from the parent: 0.05 straight up, nothing sideways.
        Vector3 offset = plane.position - plane.parent.position;
        Assert.Equal(0.05f, offset.y, 3);
        Assert.Equal(0f, offset.x, 3);
        Assert.Equal(0f, offset.z, 3);
        // Only the horizontal parts of the two forward vectors are compared.
        Vector3 forward = plane.rotation * Vector3.forward, parentForward = plane.parent.rotation * Vector3.forward;
        Assert.Equal(parentForward.x, forward.x, 3);
        Assert.Equal(parentForward.z, forward.z, 3);
    }
}
