/*
 * Keeps the match's shared state: flags and references to the player, enemy and friend controls,
 * plus the panels, texts, score, music and camera particle. Instance is set in Awake, so the
 * manager woken last is the one every caller reaches. Each Get…Instance call looks up the active
 * object with that tag, keeps its control and sets its Created flag; GetEnemyInstance then lets an
 * already created player and friend search the new enemy. The Tell… calls act only on controls
 * whose Get…Instance call has run.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The one manager in the scene: counts the characters on the cards, keeps their controls so that
/// they find and drop each other, and drives the panels, texts, score, music and camera particle.
/// </summary>
public class GameManager : MonoBehaviour
{
    public static GameManager Instance;

    public int noOfCharacters;
    public int noOfPlayer;
    public int noOfEnemy;
    public int noOfFriend;
    public bool infoPanelShowed;
    public bool disableCheck;
    public bool PlayerCreated, EnemyCreated, FriendCreated;
    public bool PlayerFound, EnemyFound, FriendFound;

    public GameObject infoPanel;
    public GameObject winPanel;
    public Text cardInfoText;
    public string[] cardInfoTexts;
    public Text scoreText;
    public AudioSource music;
    public AudioClip winClip;
    public ParticleSystem cameraParticle;

    PlayerControl player;
    EnemyControl enemy;
    FriendControl friend;
    int score;

    void Awake()
    {
        Instance = this;
    }

    public void GetPlayerInstance()
    {
        // With no active object tagged Player the lookup gives null and this line throws, leaving
        // PlayerCreated unchanged.
        player = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerControl>();
        PlayerCreated = true;
    }

    public void GetEnemyInstance()
    {
        enemy = GameObject.FindGameObjectWithTag("Enemy").GetComponent<EnemyControl>();
        EnemyCreated = true;

        // Whoever already stands on its card searches the new enemy, so the fight starts whichever
        // card comes first.
        if (PlayerCreated)
            player.SearchEnemy();
        if (FriendCreated)
            friend.SearchEnemy();
    }

    public void GetFriendInstance()
    {
        friend = GameObject.FindGameObjectWithTag("Friend").GetComponent<FriendControl>();
        FriendCreated = true;
    }

    public void TellEnemyToStopSearchingPlayer()
    {
        // Without the EnemyCreated guard the enemy reference would still be null here.
        if (EnemyCreated)
            enemy.StopAttacking();
    }

    public void TellPlayerToStopSearchingEnemy()
    {
        if (PlayerCreated)
            player.StopAttacking();
    }

    public void TellFriendToStopSearchingEnemy()
    {
        if (FriendCreated)
            friend.StopAttacking();
    }

    public void TellEnemyToStopSearchingFriend()
    {
        // Only clears the enemy's friend reference, without turning it or stopping an attack.
        if (EnemyCreated)
            enemy.friend = null;
    }

    public void ShowInfoPanel()
    {
        infoPanel.SetActive(true);
        infoPanelShowed = true;
    }

    /// <summary>
    /// The info panel's close button.
    /// </summary>
    public void HideInfoPanel()
    {
        infoPanel.SetActive(false);
        infoPanelShowed = false;
    }

    public void ShowWinPanel()
    {
        winPanel.SetActive(true);
    }

    public void HideWinPanel()
    {
        winPanel.SetActive(false);
    }

    public void ShowCardInfoText(int index)
    {
        // An index outside cardInfoTexts throws IndexOutOfRangeException.
        cardInfoText.text = cardInfoTexts[index];
    }

    public void SetPoints(int points, string title)
    {
        // Points add up: SetPoints(100, "Score") twice shows "Score: 200", and a negative value
        // subtracts.
        score += points;
        scoreText.text = title + ": " + score;
    }

    public void PlayWinSound()
    {
        music.PlayOneShot(winClip);
    }

    public void AudioStop()
    {
        music.Stop();
    }

    public void AudioResume()
    {
        music.Play();
    }

    public void PlayCameraParticle()
    {
        cameraParticle.Play();
    }

    public void StopCameraParticle()
    {
        cameraParticle.Stop();
    }
}
