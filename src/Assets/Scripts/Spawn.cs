/*
 * Instantiates prefabs at this transform, with optional random jitter, only while IsReady holds,
 * then calls DoCooldown. Attach stores the owner and spawns each spawnOnAttach prefab.
 */
using UnityEngine;

public class Spawn : Cooldown {
    public GameObject[] spawnOnAttach;
	public Vector3 randomOffset = Vector3.zero;
	
    Player player;

	public override void Start() {
        base.Start();
	}
	
	public override void Update() {
        base.Update();
	}

    public GameObject DoSpawn(GameObject prefab)
    {
        if (!prefab || !IsReady) 
            return null;

        Vector3 spawnPosition = transform.position;
        if (randomOffset != Vector3.zero) {
            // Each axis shifts by up to plus or minus its offset, e.g. z of 2 gives -2 to 2.
            spawnPosition += new Vector3(randomOffset.x * Random.Range(-1.0f, 1.0f), randomOffset.y * Random.Range(-1.0f, 1.0f), randomOffset.z * Random.Range(-1.0f, 1.0f));
        }

        GameObject newObject = Instantiate(prefab, spawnPosition, transform.rotation) as GameObject;

        DoCooldown();

        return newObject;
    }
	
	public void Attach(Player owner)
	{
        player = owner;

        if (player) {
            foreach (GameObject prefab in spawnOnAttach)
                DoSpawn(prefab);
        }
	}
}
