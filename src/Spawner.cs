using UnityEngine;

/// <summary>
/// Releases its lemmings from its position, the first after firstSpawnDelay and then one every
/// spawnInterval seconds of game time, and reports each to the game. A paused spawner waits.
/// </summary>
public class Spawner : MonoBehaviour
{
    public int lemmingsToSpawn;
    public bool paused = false;
    public GameObject prefabLemming;
    public float spawnInterval = 2f;
    public float firstSpawnDelay = 1f;
    public SpawnDirection spawnDirection = SpawnDirection.Right;

    private Game game;
    private float timeToSpawn;
    private int spawned;

    void Awake()
    {
        game = GameObject.Find("Game").GetComponent<Game>();
        timeToSpawn = firstSpawnDelay;
    }

    void Update()
    {
        if(paused || lemmingsToSpawn <= 0)
            return;

        timeToSpawn -= Time.deltaTime;
        if(timeToSpawn > 0)
            return;

        timeToSpawn += spawnInterval;
        lemmingsToSpawn--;

        Lemming lemming = (Instantiate(prefabLemming, transform.position, Quaternion.identity) as GameObject).GetComponent<Lemming>();
        // Alternate starts to the right.
        bool right = spawnDirection == SpawnDirection.Right || (spawnDirection == SpawnDirection.Alternate && spawned % 2 == 0);
        lemming.SetDirection(right ? 1 : -1);
        spawned++;

        game.OnLemmingSpawned(lemming);
    }
}
