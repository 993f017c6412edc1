using UnityEngine;
using System.Collections.Generic;

public class World : MonoBehaviour {
	public static World Instance { get; internal set; }

	public float tileLength = 20.0f;
	public int tilesAhead = 3;
	public int tilesBehind = 2;
	// The first tile is plain ground, laid where the player starts.
	public GameObject[] tilePrefabs;
	public GameObject milestonePrefab;
	public float milestoneDistance = 100.0f;

	private Dictionary<int, GameObject> tiles = new Dictionary<int, GameObject>();

	void Awake () {
		Instance = this;
	}

	// Update is called once per frame
	void Update () {
		UpdateTiles();
	}

	int TileIndex (float x) {
		return Mathf.FloorToInt(x / tileLength);
	}

	public void CreateTiles (Vector3 position) {
		int index = TileIndex(position.x);
		for (int i = index - tilesBehind; i <= index + tilesAhead; i++)
			CreateTile(i, i <= index ? tilePrefabs[0] : tilePrefabs[Random.Range(0, tilePrefabs.Length)]);
	}

	public void UpdateTiles () {
		if (!PlayerHuman.Instance)
			return;

		int index = TileIndex(PlayerHuman.Instance.transform.position.x);
		for (int i = index; i <= index + tilesAhead; i++)
			CreateTile(i, tilePrefabs[Random.Range(0, tilePrefabs.Length)]);

		foreach (int i in new List<int>(tiles.Keys)) {
			if (i < index - tilesBehind) {
				Destroy(tiles[i]);
				tiles.Remove(i);
			}
		}
	}

	void CreateTile (int index, GameObject prefab) {
		if (tiles.ContainsKey(index))
			return;

		GameObject tile = Instantiate(prefab, new Vector3(index * tileLength, 0, 0), Quaternion.identity) as GameObject;
		tiles[index] = tile;

		// Units walk off their tile: only the dead are left on it (Health parents them there).
		foreach (Unit unit in tile.GetComponentsInChildren<Unit>())
			unit.transform.SetParent(null);

		// A milestone every hundred, on the tile it falls on.
		float milestoneX = Mathf.Ceil(index * tileLength / milestoneDistance) * milestoneDistance;
		if (milestonePrefab && milestoneX > 0 && milestoneX < (index + 1) * tileLength) {
			GameObject milestone = Instantiate(milestonePrefab, new Vector3(milestoneX, 0, 0), Quaternion.identity) as GameObject;
			milestone.transform.SetParent(tile.transform);
		}
	}

	public GameObject GetTileAtPosition (Vector3 position) {
		GameObject tile;
		if (tiles.TryGetValue(TileIndex(position.x), out tile) && tile)
			return tile;
		return null;
	}
}
